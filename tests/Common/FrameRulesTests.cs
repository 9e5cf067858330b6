/*
 * Pins the helper rules that frames are built from in Function and BaseDataBLL: checksums of the
 * usual check input, time stamps and device dates, signed zone offsets, and the one-byte version
 * code. Each check uses fixed inputs with their expected bytes, so a change in byte order or
 * offsets shows at once.
 */
using System;
using System.IO;
using System.Text;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using Xunit;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// The byte, checksum and time rules that frames are built with.
    /// </summary>
    public class FrameRulesTests
    {
        [Fact]
        public void ChecksumsMatchTheirStandardCheckValues()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x29B1, Function.GetCrc16Value(check));

            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, check);
                // The same nine bytes written as a file give the standard CRC-32 check value and
                // their MD5 digest.
                Assert.Equal(0xCBF43926u, Function.GetFileCrc32Value(file));
                // the CRC of a part already sent: the first 4 bytes only
                Assert.Equal(0x9BE3E0A3u, Function.GetFileCrc32Value(file, 4));
                Assert.Equal("25f9e794323b453885f5181f1b624d0b", Function.GetFileMd5(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void TimesGoOutAsUnixSecondsAndDeviceDates()
        {
            var time = new DateTime(2024, 3, 10, 9, 7, 2);
            byte[] utc = Function.CalculateUTC(time);
            // The wall time is counted as UTC: 1710061622 seconds since 1970, which is 65 ED 78 36
            // high byte first.
            Assert.Equal(new byte[] { 0x65, 0xED, 0x78, 0x36 }, utc);
            Assert.Equal("2024-03-10 09:07:02", Function.ByteToDateTimeStr(utc));

            string sunday = TestLanguage.Load()["Sunday"].ToString();
            var bll = new BaseDataBLL();
            // years count from 2000; Sunday is day 7
            byte[] date = bll.GetDateByte(time);
            Assert.Equal(new byte[] { 24, 3, 10, 9, 7, 2, 7 }, date);
            Assert.Equal("2024-03-10 09:07:02  " + sunday, bll.GetDateStr(date));

            // a zone west of Greenwich (-5:00 is -500) reads back negative
            Assert.Equal(-500, Function.Byte2int(Function.Int2ByteArray(-500)));
        }

        [Fact]
        public void VersionsFitOneByte()
        {
            // The byte packs the major part in the top two bits, the minor part in the next two
            // and the patch in the low four: 1.0.0 is 01 00 0000 = 0x40, and 0xBF is 10 11 1111 =
            // 2.3.15.
            Assert.Equal(0x40, Function.GetVersionByStr("1.0.0"));
            Assert.Equal("2.3.15", Function.GetVersionByByte(0xBF));
            // Since the parts are packed from high bits to low, a later version gives a larger
            // byte.
            Assert.True(Function.GetVersionByStr("1.0.1") > Function.GetVersionByStr("1.0.0"));
        }
    }
}
