// Stands in for the outside production-test serial library (not in the repository, not served): byte
// helpers for frames.
using System.Text;

namespace TuyaSmart.PMS.Utils
{
    public static class CommunicationHelper
    {
        /// <summary>The length as a big-endian number of size bytes: (300, 2) gives 01 2C.</summary>
        public static byte[] CalculateLength(int length, int size)
        {
            var bytes = new byte[size];
            for (int i = size - 1; i >= 0; i--, length >>= 8)
                bytes[i] = (byte)length;
            return bytes;
        }

        /// <summary>The bytes read as UTF-8 text (the modules answer in JSON).</summary>
        public static string ConvertByteToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
