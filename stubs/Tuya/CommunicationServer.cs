// Stands in for the outside serial-frame library (not in the repository, not served): a server on
// a serial port that sends frames and hands the frames it receives to their handlers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Tuya.Model;
using Tuya.Util;

namespace Tuya.Module
{
    public enum OperateType
    {
        Send,
        Receive
    }

    /// <summary>The port a server talks on: set PortName and BaudRate, then Start the server.</summary>
    public class ConnectEntity
    {
        internal SerialPort Port;

        public string PortName { get; set; }

        public int BaudRate { get; set; }

        public bool IsOpen => Port != null && Port.IsOpen;
    }

    public class CommunicationServer
    {
        private BlockingCollection<Action> events;
        private Thread reader;

        public CommunicationServer()
        {
            DataHandler = new DataHandler(this);
            FrameHandler = new FrameHandler(this);
        }

        public ConnectEntity ConnectEntity { get; } = new ConnectEntity();

        public DataHandler DataHandler { get; }

        public FrameHandler FrameHandler { get; }

        /// <summary>Each write, and each received frame or run of bytes that is no frame.</summary>
        public event EventHandler<ComLogInfo> ServerLogEvent;

        /// <summary>
        /// Opens the port (8N1) and reads it on a thread of its own; handlers and receive logs run in
        /// order on a second thread. Gives false when the port cannot be opened.
        /// </summary>
        public bool Start()
        {
            if (ConnectEntity.IsOpen)
                return true;
            var port = new SerialPort(ConnectEntity.PortName, ConnectEntity.BaudRate) { ReadTimeout = 50 };
            try
            {
                port.Open();
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                port.Dispose();
                return false;
            }
            ConnectEntity.Port = port;
            var queue = events = new BlockingCollection<Action>();
            new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true }.Start();
            reader = new Thread(() => Read(port)) { IsBackground = true };
            reader.Start();
            return true;
        }

        /// <summary>Closes the port and waits for its reading thread, which would otherwise read a port opened next.</summary>
        public void Stop()
        {
            ConnectEntity.Port?.Close();
            ConnectEntity.Port = null;
            reader?.Join();
            reader = null;
            events?.CompleteAdding();
        }

        private void Read(SerialPort port)
        {
            var buffer = new byte[1024];
            while (port.IsOpen)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                FrameHandler.Receive(buffer.Take(count));
            }
        }

        internal void Post(Action action)
        {
            try
            {
                events?.Add(action);
            }
            catch (InvalidOperationException)
            {
            }
        }

        internal void Log(OperateType type, byte[] bytes)
        {
            ServerLogEvent?.Invoke(this, new ComLogInfo { OpType = type, Data = bytes });
        }
    }

    public class DataHandler
    {
        private readonly CommunicationServer server;

        internal DataHandler(CommunicationServer server)
        {
            this.server = server;
        }

        /// <summary>Writes the bytes sendTimes times; false when the port is not open.</summary>
        public bool SendNoWait(byte[] bytes, int sendTimes)
        {
            SerialPort port = server.ConnectEntity.Port;
            if (port == null || bytes == null)
                return false;
            try
            {
                for (int i = 0; i < sendTimes; i++)
                {
                    lock (port)
                        port.Write(bytes, 0, bytes.Length);
                    server.Log(OperateType.Send, bytes);
                }
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException || e is TimeoutException)
            {
                return false;
            }
            return true;
        }
    }

    public class FrameHandler
    {
        private class Listener
        {
            public object Pattern;
            public Delegate Handler;
            public object Frame;
            public readonly ManualResetEvent Arrived = new ManualResetEvent(false);
        }

        private readonly CommunicationServer server;
        private readonly List<Listener> listeners = new List<Listener>();
        private readonly List<byte> received = new List<byte>();
        private readonly List<byte> skipped = new List<byte>();

        internal FrameHandler(CommunicationServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Hands each received frame that matches the pattern (every field set on it equal) to the
        /// handler. Registering the same handler again replaces its pattern.
        /// </summary>
        public void RegisterFrameReceivedHandler<T>(T pattern, EventHandler<T> handler)
        {
            lock (listeners)
            {
                listeners.RemoveAll(l => Equals(l.Handler, handler));
                listeners.Add(new Listener { Pattern = pattern, Handler = handler });
            }
        }

        /// <summary>
        /// Sends the request up to sendTimes times, each time waiting receiveRetryTimes times
        /// retryInterval ms for a frame that matches responsePattern. Gives false, and a null
        /// response, when none came.
        /// </summary>
        public bool SendWaitFrame<TReq, TRsp>(TReq request, TRsp responsePattern, out TRsp response, int sendTimes, int receiveRetryTimes, int retryInterval)
        {
            var waiter = new Listener { Pattern = responsePattern };
            lock (listeners)
                listeners.Add(waiter);
            byte[] bytes = request.ConvertFrameToBytes().ToArray();
            for (int i = 0; i < sendTimes && server.DataHandler.SendNoWait(bytes, 1); i++)
            {
                if (waiter.Arrived.WaitOne(receiveRetryTimes * retryInterval))
                    break;
            }
            lock (listeners)
                listeners.Remove(waiter);
            waiter.Arrived.Close();
            response = (TRsp)waiter.Frame;
            return waiter.Frame != null;
        }

        /// <summary>
        /// Cuts the frames from the bytes read, by the layouts of the patterns listened for: a frame
        /// goes to every listener whose pattern it matches; bytes that begin no frame are skipped.
        /// </summary>
        internal void Receive(IEnumerable<byte> bytes)
        {
            received.AddRange(bytes);
            while (received.Count > 0)
            {
                Listener[] current;
                lock (listeners)
                    current = listeners.ToArray();
                object frame = null;
                int length = 0;
                bool more = false;
                foreach (var listener in current)
                {
                    int read = FrameFormatAttribute.Read(listener.Pattern, received, out object candidate);
                    more |= read == 0;
                    if (read > 0 && frame == null)
                    {
                        frame = candidate;
                        length = read;
                    }
                }
                if (frame == null && more)
                    break;
                if (length == 0)
                {
                    skipped.Add(received[0]);
                    received.RemoveAt(0);
                    continue;
                }
                Flush();
                byte[] cut = received.Take(length).ToArray();
                received.RemoveRange(0, length);
                server.Post(() => server.Log(OperateType.Receive, cut));
                if (frame != null)
                    Hand(current, frame);
            }
            Flush();
        }

        private void Hand(Listener[] current, object frame)
        {
            foreach (var listener in current.Where(l => FrameFormatAttribute.Matches(l.Pattern, frame)))
            {
                if (listener.Handler != null)
                {
                    server.Post(() => listener.Handler.DynamicInvoke(server, frame));
                    continue;
                }
                lock (listeners)
                {
                    if (listeners.Contains(listener) && listener.Frame == null)
                    {
                        listener.Frame = frame;
                        listener.Arrived.Set();
                    }
                }
            }
        }

        private void Flush()
        {
            if (skipped.Count == 0)
                return;
            byte[] bytes = skipped.ToArray();
            skipped.Clear();
            server.Post(() => server.Log(OperateType.Receive, bytes));
        }
    }
}
