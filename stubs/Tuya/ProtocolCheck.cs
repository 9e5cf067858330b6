// Stands in for the outside serial-frame library (not in the repository, not served): checks the
// bytes of a received frame against the serial protocol.
using System.Collections.Generic;
using System.Linq;

namespace Tuya.Util
{
    /// <summary>
    /// A frame is 55 AA, version, a two-byte serial number where the protocol has one, command, a
    /// two-byte big-endian data length, the data, and the sum of all bytes before it.
    /// </summary>
    public class ProtocolCheck
    {
        /// <summary>What is wrong with the frame's bytes; an empty list when nothing is.</summary>
        public List<string> GetErrorData(byte[] data, byte version, bool hasSerialNumber = false)
        {
            return GetErrorDataEx(data, version, hasSerialNumber, null);
        }

        /// <summary>As GetErrorData; a frame whose version and command are an allowed pair {command, version} also passes.</summary>
        public List<string> GetErrorDataEx(byte[] data, byte version, bool hasSerialNumber, List<byte[]> allowed)
        {
            var errors = new List<string>();
            int command = hasSerialNumber ? 5 : 3;
            if (data == null || data.Length < command + 4)
            {
                errors.Add("Frame too short: " + Hex(data));
                return errors;
            }
            if (data[0] != 0x55 || data[1] != 0xAA)
                errors.Add("Frame header is not 55 AA: " + Hex(data));
            if (data[2] != version && (allowed == null || !allowed.Any(a => a[0] == data[command] && a[1] == data[2])))
                errors.Add($"Version {data[2]:X2}, expected {version:X2}: " + Hex(data));
            int length = data[command + 1] << 8 | data[command + 2];
            if (length != data.Length - command - 4)
                errors.Add($"Data length field {length}, data holds {data.Length - command - 4}: " + Hex(data));
            byte sum = CommunicationHelper.Sumcheck(data, data.Length - 1);
            if (data[data.Length - 1] != sum)
                errors.Add($"Checksum {data[data.Length - 1]:X2}, expected {sum:X2}: " + Hex(data));
            return errors;
        }

        private static string Hex(byte[] data)
        {
            return data == null ? "" : string.Join(" ", data.Select(b => b.ToString("X2")));
        }
    }
}
