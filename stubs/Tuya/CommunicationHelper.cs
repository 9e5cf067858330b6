// Stands in for the outside serial-frame library (not in the repository, not served): byte helpers
// for frames.
using System.Collections.Generic;
using Tuya.Module;

namespace Tuya.Util
{
    public static class CommunicationHelper
    {
        /// <summary>The length as a big-endian number of size bytes: (3, 2) gives 00 03.</summary>
        public static byte[] CalculateLength(int length, int size)
        {
            var bytes = new byte[size];
            for (int i = size - 1; i >= 0; i--, length >>= 8)
                bytes[i] = (byte)length;
            return bytes;
        }

        /// <summary>The sum of the first length bytes, modulo 256.</summary>
        public static byte Sumcheck(byte[] bytes, int length)
        {
            int sum = 0;
            for (int i = 0; i < length; i++)
                sum += bytes[i];
            return (byte)sum;
        }

        /// <summary>
        /// The frame's bytes, field by field: the ordinary fields and those of the kinds named. A
        /// fixed field left null is written as zeros.
        /// </summary>
        public static List<byte> ConvertFrameToBytes(this object frame, FrameFieldType types = FrameFieldType.All)
        {
            var bytes = new List<byte>();
            foreach (var (property, format) in FrameFormatAttribute.Fields(frame.GetType()))
            {
                if (format.FieldType == FrameFieldType.Func || (format.FieldType & types) != 0)
                    bytes.AddRange((byte[])property.GetValue(frame) ?? new byte[format.LengthBy == null ? format.Length : 0]);
            }
            return bytes;
        }
    }
}
