using System.Collections.Generic;
using System.Linq;

namespace DebugHelper.Tests.Helpers
{
    /// <summary>The serial frame the devices write: 55 AA, version, command, two-byte length, data, the sum of all before it.</summary>
    public static class Frames
    {
        public static byte[] Frame(byte version, byte cmd, params byte[] data)
        {
            var bytes = new List<byte> { 0x55, 0xAA, version, cmd, (byte)(data.Length >> 8), (byte)data.Length };
            bytes.AddRange(data);
            bytes.Add((byte)bytes.Sum(b => b));
            return bytes.ToArray();
        }

        /// <summary>The next frame the program wrote: its command and data (data null when none came).</summary>
        public static (byte Cmd, byte[] Data) Read(NullModem modem, int timeoutMs = 3000)
        {
            byte[] head = modem.Receive(6, timeoutMs);
            if (head.Length < 6)
                return (0xFF, null);
            byte[] rest = modem.Receive((head[4] << 8 | head[5]) + 1, timeoutMs);
            return (head[3], rest.Take(rest.Length - 1).ToArray());
        }
    }
}
