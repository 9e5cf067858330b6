using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DebugHelper.Tests.Helpers;

namespace DebugHelper.Tests.GateWay
{
    /// <summary>The gateway serial frame as the device writes and reads it: 55 AA, version, command, length (2), data, sum.</summary>
    internal static class GateWayFrames
    {
        public static byte[] Frame(byte version, byte cmd, byte[] data = null) => Frames.Frame(version, cmd, data ?? new byte[0]);

        public static byte[] Frame(byte version, byte cmd, string json) => Frame(version, cmd, Encoding.UTF8.GetBytes(json));

        /// <summary>The next frame the program wrote: its command and its data.</summary>
        public static (byte Cmd, byte[] Data) Read(NullModem modem, int timeoutMs = 3000) => Frames.Read(modem, timeoutMs);

        public static string Text(byte[] data) => Encoding.UTF8.GetString(data);

        public static bool Wait(Func<bool> condition, int timeoutMs = 3000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }
    }
}
