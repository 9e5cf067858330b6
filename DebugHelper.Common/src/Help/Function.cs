/*
 * Static conversion and utility helpers shared by the debug tools: big-endian integer and bit
 * packing, hex text parsing and printing, one-byte version encoding, Unix-second timestamps and
 * time zone offsets, CRC16, CRC32 and MD5 checksums, XML and JSON loading, and resource dictionary
 * lookup. Nearly all methods are stateless. GetSeq advances a process-wide counter, and Connect
 * searches CommonPara's server list under its lock, so a page that reopens a port reuses the
 * server already registered for it. Connect only finds or creates a server; starting and
 * registering it is left to the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Xml.Serialization;
using Tuya.Module;

namespace DebugHelper.Common.Help
{
    /// <summary>
    /// 公共方法：字节、十六进制、时间、校验、文件与配置的转换。多字节数值一律高位在前（大端）。
    /// </summary>
    public class Function
    {
        private static int seq = 0;

        /// <summary>
        /// Kind is Unspecified, and subtracting DateTimes ignores Kind, so the conversions below
        /// work on raw clock values with no time zone adjustment.
        /// </summary>
        private static readonly DateTime UnixStart = new DateTime(1970, 1, 1);

        #region 字节与数值

        /// <summary>
        /// 4字节大端，如300得到00 00 01 2C
        /// </summary>
        public static byte[] Int32toByte(int value)
        {
            // The shifts keep the sign bits, so negative values work too: -1 gives FF FF FF FF.
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// 2字节大端（取低16位），如5得到00 05
        /// </summary>
        public static byte[] Int2ByteArray(int value)
        {
            // Higher bits are dropped: 70000 (0x11170) gives 11 70.
            return new byte[] { (byte)(value >> 8), (byte)value };
        }

        /// <summary>
        /// 2字节大端有符号数，如FE 0C得到-500
        /// </summary>
        public static int Byte2int(byte[] bytes)
        {
            // Reads only the first two bytes. The short cast supplies the sign; without it, FE 0C
            // would read as 65036.
            return (short)(bytes[0] << 8 | bytes[1]);
        }

        /// <summary>
        /// 4字节大端有符号数
        /// </summary>
        public static int BytetoIn32(byte[] bytes)
        {
            // The first byte carries the sign: 80 00 00 00 gives int.MinValue, which ByteToUint
            // reads back as 2147483648.
            return bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
        }

        public static byte[] UintToByte(uint value)
        {
            return Int32toByte((int)value);
        }

        public static uint ByteToUint(byte[] bytes)
        {
            return (uint)BytetoIn32(bytes);
        }

        /// <summary>
        /// 一个字节的8位，高位在前，如0x05得到0 0 0 0 0 1 0 1
        /// </summary>
        public static byte[] GetByteArray(byte value)
        {
            var bits = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                bits[i] = (byte)((value >> (7 - i)) & 1);
            }
            return bits;
        }

        /// <summary>
        /// 拼接两个数组，null按空数组处理
        /// </summary>
        public static byte[] MergerArray(byte[] first, byte[] second)
        {
            return (first ?? new byte[0]).Concat(second ?? new byte[0]).ToArray();
        }

        /// <summary>
        /// 帧序列号：2字节大端，每次加一
        /// </summary>
        public static byte[] GetSeq()
        {
            // The first call gives 00 01. Concurrent callers get distinct counter values, and
            // after 65535 the low 16 bits wrap to 00 00.
            return Int2ByteArray(Interlocked.Increment(ref seq));
        }

        #endregion

        #region 十六进制与字符串

        /// <summary>
        /// 每个字节两位大写十六进制加一个空格，如"55 AA 00 "
        /// </summary>
        public static string ByteToHexStr(IEnumerable<byte> bytes)
        {
            var sb = new StringBuilder();
            if (bytes != null)
            {
                foreach (var b in bytes)
                {
                    sb.Append(b.ToString("X2") + " ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 十六进制文本转字节，空白忽略，如"55AA 01"得到55 AA 01；奇数位时首位补0
        /// </summary>
        public static byte[] HexStringToBytes(string hex)
        {
            hex = Regex.Replace(hex ?? "", @"\s", "");
            if (hex.Length % 2 != 0)
            {
                // Whitespace is removed before padding, so "A BC" becomes "0ABC" and gives 0A BC;
                // any non-hex character throws FormatException.
                hex = "0" + hex;
            }
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// 以空白分隔的十六进制文本转字节，每段一个字节，如"55 A 1"得到55 0A 01
        /// </summary>
        public static byte[] HexStringToBytesEx(string hex)
        {
            // Each token is parsed on its own; a token above FF, such as "1FF", throws
            // OverflowException.
            return (hex ?? "").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Convert.ToByte(p, 16)).ToArray();
        }

        /// <summary>
        /// 取空格分隔的十六进制文本的前len个字节
        /// </summary>
        public static byte[] GetComByte(string hex, int len)
        {
            return HexStringToBytesEx(hex).Take(len).ToArray();
        }

        /// <summary>
        /// 子串在文本中出现的次数
        /// </summary>
        public static int SubstringCount(string str, string substring)
        {
            // Counts non-overlapping matches as Replace removes them. For example, in "55 AA 55"
            // the text "55" is found (8 - 4) / 2 = 2 times.
            return string.IsNullOrEmpty(str) ? 0 : (str.Length - str.Replace(substring, "").Length) / substring.Length;
        }

        /// <summary>
        /// 每个字节一个字符（ASCII），字符下标与字节下标一致
        /// </summary>
        public static string ByteToString(byte[] bytes)
        {
            // Bytes above 0x7F decode as '?', which keeps one character per byte.
            return Encoding.ASCII.GetString(bytes);
        }

        #endregion

        #region 版本

        /// <summary>
        /// 一字节版本：高2位主版本、中2位次版本、低4位修订号，如0x40得到"1.0.0"
        /// </summary>
        public static string GetVersionByByte(byte ver)
        {
            // Major and minor range from 0 to 3 and the revision from 0 to 15; for example, 0x5A
            // (0101 1010) gives "1.1.10".
            return $"{ver >> 6}.{(ver >> 4) & 0x03}.{ver & 0x0F}";
        }

        /// <summary>
        /// GetVersionByByte的逆运算，如"1.0.0"得到0x40
        /// </summary>
        public static byte GetVersionByStr(string ver)
        {
            var parts = ver.Split('.').Select(int.Parse).ToArray();
            // Needs three numeric parts. Larger numbers are masked, so "4.0.0" gives 0x00.
            return (byte)((parts[0] & 0x03) << 6 | (parts[1] & 0x03) << 4 | (parts[2] & 0x0F));
        }

        #endregion

        #region 时间

        /// <summary>
        /// 显示用的时间戳
        /// </summary>
        public static string Gettimestamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        /// <summary>
        /// 自1970-01-01起的秒数，4字节大端；按传入时间的数值计算（传UtcNow即UTC时间）
        /// </summary>
        public static byte[] CalculateUTC(DateTime time)
        {
            // Fractional seconds are truncated: 1970-01-01 00:05:00.9 gives 300, that is 00 00 01
            // 2C.
            return Int32toByte((int)(long)(time - UnixStart).TotalSeconds);
        }

        /// <summary>
        /// CalculateUTC的逆运算
        /// </summary>
        public static DateTime ByteToDateTime(byte[] bytes)
        {
            // The bytes are read as unsigned, so 80 00 00 00 gives 2038-01-19 03:14:08 rather than
            // a date before 1970.
            return UnixStart.AddSeconds(ByteToUint(bytes));
        }

        public static string ByteToDateTimeStr(byte[] bytes)
        {
            return ByteToDateTime(bytes).ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 本地时间转格林威治时间
        /// </summary>
        public static DateTime LocalToGreenwishTime(DateTime time)
        {
            return time.ToUniversalTime();
        }

        /// <summary>
        /// 当前时区：小时乘100加分钟，如东八区为800
        /// </summary>
        public static int GetCurrentTimeZone()
        {
            var offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);
            // Hours and minutes share the offset's sign: +05:45 gives 545 and -03:30 gives -330.
            return offset.Hours * 100 + offset.Minutes;
        }

        #endregion

        #region 校验

        /// <summary>
        /// CRC16（CCITT：多项式0x1021，初值0xFFFF）
        /// </summary>
        public static ushort GetCrc16Value(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (var b in data)
            {
                // Each byte is processed most significant bit first, and no final XOR is applied,
                // so empty input returns 0xFFFF.
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    // The shift is done in int, and the ushort cast drops the bit pushed out past
                    // bit 15.
                    crc = (crc & 0x8000) != 0 ? (ushort)(crc << 1 ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// 文件（或其前len个字节）的CRC32（多项式0xEDB88320）
        /// </summary>
        public static uint GetFileCrc32Value(string path, int len = -1)
        {
            var data = File.ReadAllBytes(path);
            uint crc = 0xFFFFFFFF;
            // A negative len means the whole file, and a len beyond the file length also takes all
            // of it; the file is read fully into memory in either case.
            foreach (var b in len < 0 ? data : data.Take(len))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? crc >> 1 ^ 0xEDB88320 : crc >> 1;
                }
            }
            // Because of the final inversion, an empty input (len 0) gives 0.
            return ~crc;
        }

        /// <summary>
        /// 文件MD5，32位小写十六进制
        /// </summary>
        public static string GetFileMd5(string path)
        {
            using (var md5 = MD5.Create())
            using (var fs = File.OpenRead(path))
            {
                return string.Concat(md5.ComputeHash(fs).Select(b => b.ToString("x2")));
            }
        }

        #endregion

        #region 序列化与配置

        public static string XmlSerialize<T>(T obj)
        {
            using (var sw = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(sw, obj);
                return sw.ToString();
            }
        }

        /// <summary>
        /// 读取XML配置文件，读取失败时返回default
        /// </summary>
        public static T ReadConfig<T>(string path)
        {
            try
            {
                using (var sr = new StreamReader(path))
                {
                    // The whole file must deserialize as T; a missing file or a wrong root element
                    // ends in the catch below.
                    return (T)new XmlSerializer(typeof(T)).Deserialize(sr);
                }
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error("读取配置文件" + path + "失败：" + ex);
                return default(T);
            }
        }

        /// <summary>
        /// 读取JSON文件（如导入的DP点文件），格式不对时抛出异常
        /// </summary>
        public static T JsonDiserialData<T>(string path)
        {
            // There is no catch here: read and parse errors reach the caller, and Browse in the
            // view models catches them.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }

        /// <summary>
        /// 深拷贝
        /// </summary>
        public static T Clone<T>(T obj)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj));
        }

        #endregion

        /// <summary>
        /// 串口上已登记的T型服务；没有时新建一个，由调用方Start打开串口并登记
        /// </summary>
        public static T Connect<T>(string portName, int baudRate) where T : CommunicationServer, new()
        {
            lock (CommonPara.CommunicationServers)
            {
                // Finds a server of type T, or a subclass of it, that is already registered with
                // the same port name; servers that were never registered are not found.
                T server = CommonPara.CommunicationServers.OfType<T>().FirstOrDefault(p => p.ConnectEntity.PortName == portName);
                if (server == null)
                {
                    server = new T();
                    // The port name is set only on a new server. The baud rate below is set in
                    // both cases, so a reused server takes the latest rate.
                    server.ConnectEntity.PortName = portName;
                }
                server.ConnectEntity.BaudRate = baudRate;
                return server;
            }
        }

        /// <summary>
        /// 含有该键的应用资源字典（当前语言字典）
        /// </summary>
        public static ResourceDictionary GetThemeDictionary(string key)
        {
            // WPF searches merged dictionaries from last to first, so the last one that contains
            // the key is the one resource lookup uses; with no match, the application resources
            // are returned.
            return Application.Current.Resources.MergedDictionaries.LastOrDefault(p => p.Contains(key)) ?? Application.Current.Resources;
        }
    }
}
