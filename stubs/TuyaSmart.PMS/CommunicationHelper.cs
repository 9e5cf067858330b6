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
            return Tuya.Util.CommunicationHelper.CalculateLength(length, size);
        }

        /// <summary>The bytes read as UTF-8 text (the modules answer in JSON).</summary>
        public static string ConvertByteToString(this byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
