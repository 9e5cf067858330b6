// Stands in for the outside production-test serial library (not in the repository, not served): a
// server on a serial port that sends a frame and waits for the frames that answer it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using TuyaSmart.PMS.Models;

namespace TuyaSmart.PMS.Modules
{
    /// <summary>What a handler of received frames tells the wait: keep waiting, or stop.</summary>
    public enum ReceiveControl
    {
        Continue,
        Break
    }

    public class CommunicationServer
    {
        private SerialPort port;

        public CommunicationServer()
        {
            FrameHandler = new FrameHandler(this);
        }

        public FrameHandler FrameHandler { get; }

        /// <summary>
        /// Opens the port (8N1) and reads it on a thread of its own. Gives false when the port cannot
        /// be opened.
        /// </summary>
        public bool Start(string portName, int baudRate)
        {
            Stop();
            var opened = new SerialPort(portName, baudRate) { ReadTimeout = 50 };
            try
            {
                opened.Open();
            }
            catch (Exception e) when (e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                opened.Dispose();
                return false;
            }
            port = opened;
            new Thread(() => Read(opened)) { IsBackground = true }.Start();
            return true;
        }

        public void Stop()
        {
            port?.Close();
            port = null;
        }

        private void Read(SerialPort from)
        {
            var buffer = new byte[1024];
            while (from.IsOpen)
            {
                int count;
                try
                {
                    count = from.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    return;
                }
                FrameHandler.Receive(buffer, count);
            }
        }

        internal bool Write(byte[] bytes)
        {
            SerialPort to = port;
            if (to == null)
                return false;
            try
            {
                to.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception e) when (e is InvalidOperationException || e is System.IO.IOException || e is TimeoutException)
            {
                return false;
            }
        }
    }

    public class FrameHandler
    {
        private class Waiter
        {
            public BasicFrame Template;
            public readonly BlockingCollection<BasicFrame> Frames = new BlockingCollection<BasicFrame>();
        }

        private readonly CommunicationServer server;
        private readonly List<Waiter> waiters = new List<Waiter>();
        private readonly List<byte> received = new List<byte>();

        internal FrameHandler(CommunicationServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Sends the frame, then waits receiveRetryTimes times retryInterval ms for a frame that
        /// matches frameWaited. Gives false, and a null frame, when none came.
        /// </summary>
        public bool SendWaitFrame<T>(T sendFrame, int receiveRetryTimes, int retryInterval, T frameWaited, out T frameReceive) where T : BasicFrame
        {
            T got = null;
            SendWaitMultiFrame(sendFrame, receiveRetryTimes, retryInterval, frameWaited,
                frame => (got = frame) == null ? ReceiveControl.Continue : ReceiveControl.Break);
            frameReceive = got;
            return got != null;
        }

        /// <summary>
        /// Sends the frame, then hands the handler each frame that matches frameWaited, or null after
        /// each retryInterval ms with none, until it gives Break or receiveRetryTimes waits were empty.
        /// </summary>
        public void SendWaitMultiFrame<T>(T sendFrame, int receiveRetryTimes, int retryInterval, T frameWaited, Func<T, ReceiveControl> handler) where T : BasicFrame
        {
            var waiter = new Waiter { Template = frameWaited };
            lock (waiters)
                waiters.Add(waiter);
            try
            {
                if (!server.Write(sendFrame.ToBytes()))
                    return;
                for (int empty = 0; empty < receiveRetryTimes;)
                {
                    waiter.Frames.TryTake(out BasicFrame frame, retryInterval);
                    if (frame == null)
                        empty++;
                    if (handler((T)frame) == ReceiveControl.Break)
                        return;
                }
            }
            finally
            {
                lock (waiters)
                    waiters.Remove(waiter);
            }
        }

        /// <summary>
        /// Cuts whole frames (55 AA, length at bytes 4-5, right checksum) from the bytes read and hands
        /// each to the waits it matches; bytes that begin no frame are dropped.
        /// </summary>
        internal void Receive(byte[] buffer, int count)
        {
            lock (received)
            {
                for (int i = 0; i < count; i++)
                    received.Add(buffer[i]);
                while (received.Count >= 7)
                {
                    int length = 7 + (received[4] << 8 | received[5]);
                    if (received[0] != 0x55 || received[1] != 0xAA
                        || received.Count >= length && BasicFrame.Checksum(received, length - 1) != received[length - 1])
                    {
                        received.RemoveAt(0);
                        continue;
                    }
                    if (received.Count < length)
                        break;
                    byte[] frame = received.GetRange(0, length).ToArray();
                    received.RemoveRange(0, length);
                    lock (waiters)
                    {
                        foreach (Waiter waiter in waiters)
                        {
                            BasicFrame read = waiter.Template.Read(frame);
                            if (waiter.Template.Matches(read))
                                waiter.Frames.Add(read);
                        }
                    }
                }
            }
        }
    }
}
