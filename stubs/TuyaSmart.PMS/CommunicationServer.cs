// Stands in for the outside production-test serial library (not in the repository, not served): a
// server on a serial port that sends a frame and waits for the frames that answer it. The port (set
// ConnectEntity, then Start), its reading thread, the cutting of frames and their matching to a
// template are those of the serial-frame stand-in (stubs/Tuya).
using System;
using System.Collections.Concurrent;
using System.Linq;
using Tuya.Util;

namespace TuyaSmart.PMS.Modules
{
    /// <summary>What a handler of received frames tells the wait: keep waiting, or stop.</summary>
    public enum ReceiveControl
    {
        Continue,
        Break
    }

    public class CommunicationServer : Tuya.Module.CommunicationServer
    {
        public CommunicationServer()
        {
            FrameHandler = new FrameHandler(this);
        }

        public new FrameHandler FrameHandler { get; }
    }

    public class FrameHandler
    {
        private readonly Tuya.Module.CommunicationServer server;
        private BlockingCollection<object> frames;

        internal FrameHandler(Tuya.Module.CommunicationServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Sends the frame, then waits receiveRetryTimes times retryInterval ms for a frame that
        /// matches frameWaited (every field set on it equal). Gives false, and a null frame, when
        /// none came.
        /// </summary>
        public bool SendWaitFrame<T>(T sendFrame, int receiveRetryTimes, int retryInterval, T frameWaited, out T frameReceive)
        {
            return server.FrameHandler.SendWaitFrame(sendFrame, frameWaited, out frameReceive, 1, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// Sends the frame, then hands the handler each frame that matches frameWaited, or null after
        /// each retryInterval ms with none, until it gives Break or receiveRetryTimes waits were empty.
        /// </summary>
        public void SendWaitMultiFrame<T>(T sendFrame, int receiveRetryTimes, int retryInterval, T frameWaited, Func<T, ReceiveControl> handler)
        {
            var arrived = frames = new BlockingCollection<object>();
            // Registering the same handler again replaces its template; frames that match an old one
            // after its wait are dropped.
            server.FrameHandler.RegisterFrameReceivedHandler(frameWaited, new EventHandler<T>(Arrived));
            try
            {
                if (!server.DataHandler.SendNoWait(sendFrame.ConvertFrameToBytes().ToArray(), 1))
                    return;
                for (int empty = 0; empty < receiveRetryTimes;)
                {
                    arrived.TryTake(out object frame, retryInterval);
                    if (frame == null)
                        empty++;
                    if (handler((T)frame) == ReceiveControl.Break)
                        return;
                }
            }
            finally
            {
                frames = null;
            }
        }

        private void Arrived<T>(object sender, T frame)
        {
            frames?.Add(frame);
        }
    }
}
