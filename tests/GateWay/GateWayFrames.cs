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
        public static byte[] Frame(byte version, byte cmd, byte[] data = null)
        {
            data = data ?? new byte[0];
            var bytes = new List<byte> { 0x55, 0xAA, version, cmd, (byte)(data.Length >> 8), (byte)data.Length };
            bytes.AddRange(data);
            bytes.Add((byte)bytes.Sum(b => b));
            return bytes.ToArray();
        }

        public static byte[] Frame(byte version, byte cmd, string json) => Frame(version, cmd, Encoding.UTF8.GetBytes(json));

        /// <summary>The next frame the program wrote: its command and its data.</summary>
        public static (byte Cmd, byte[] Data) Read(NullModem modem, int timeoutMs = 3000)
        {
            byte[] head = modem.Receive(6, timeoutMs);
            if (head.Length < 6)
                return (0, null);
            byte[] rest = modem.Receive((head[4] << 8 | head[5]) + 1, timeoutMs);
            return (head[3], rest.Take(rest.Length - 1).ToArray());
        }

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
