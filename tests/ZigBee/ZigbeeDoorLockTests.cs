/*
 * Drives the ZigBee door-lock BLLs over a null modem, with the test playing the other party frame
 * by frame through the ZigbeeWire helpers. Module-side tests start through OpenCloud. Commands the
 * module sends down after a wake-up can be read only once AnswerWake has replied to the 0x00 wake
 * frame with the expected sequence. ShownMessages and Handed listeners catch the texts shown and
 * the data handed to the view. The ZigBee collection makes these tests run one at a time with any
 * other class in that collection.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Tests.Helpers;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;
using Xunit;
using static DebugHelper.Tests.ZigBee.ZigbeeWire;

namespace DebugHelper.Tests.ZigBee
{
    /// <summary>
    /// The ZigBee door-lock page: its module side (ZigbeeCloudDoorClockBLL and server) against a
    /// lock played by the test, and its MCU side (ZigbeeMcuDoorClockBLL and server) against a module.
    /// </summary>
    [Collection("ZigBee")]
    public class ZigbeeDoorLockTests : IDisposable
    {
        /// <summary>
        /// The sequence the module's wake frame must carry and the lock's reply echoes.
        /// </summary>
        private static readonly byte[] WakeSeq = { 0x55, 0xAA };
        private readonly NullModem modem = new NullModem();
        /// <summary>
        /// Gathers messages shown under the module side's token, and is disposed with the test.
        /// </summary>
        private readonly ShownMessages cloudShown = new ShownMessages(MessengerCmd.ZigBeeCloudShowMsg);
        private ZigbeeCloudDoorClockBLL cloud;
        private ZigbeeMcuDoorClockBLL mcu;

        public ZigbeeDoorLockTests()
        {
            LoadLanguage();
        }

        /// <summary>The module side as ZigbeeCloudDoorClockViewModel joins it on opening the port and browsing the DP file.</summary>
        private void OpenCloud()
        {
            cloud = new ZigbeeCloudDoorClockBLL { ShowMessageId = MessengerCmd.ZigBeeCloudShowMsg, SerialPortName = modem.PortName };
            // The server is started before the schema is set and the BLL started, the same order
            // the view model uses.
            cloud.zigbeeCloudSever = Function.Connect<ZigbeeCloudDoorClockSever>(modem.PortName, 9600);
            Assert.True(cloud.zigbeeCloudSever.Start());
            cloud.DataPointInfo = Schema;
            cloud.Start();
        }

        /// <summary>Answers the module's wake-up as a lock does.</summary>
        private void AnswerWake()
        {
            // Waits for a frame with command 0x00 from the module.
            byte[] wake = ReadCmd(modem, 0x00);
            Assert.Equal(WakeSeq, Seq(wake));
            // The reply uses version 0x03, the same command and the module's sequence, with no
            // data.
            modem.Send(Frame(0x03, 0x00, WakeSeq));
        }

        [Fact]
        public void ModuleSideSendsTemporaryPasswordAndHandsTheLocksReportToTheView()
        {
            OpenCloud();
            using (var reports = new Handed<TmpPassword>("ZigbeeCloudDoorClockTmpPasswordReportCmd"))
            {
                var start = new DateTime(2024, 1, 2, 3, 4, 5);
                // Number 5, lock-factory number 7, a one-day validity from start, single use, and
                // a six-digit code.
                var pwd = new TmpPassword { ID = "0", calrebexNO = "5", ServerNO = "1", ClockfactoryNO = "7", Startingtime = start, Terminaltime = start.AddDays(1), Isdisposable = true, Passcode = "123456" };
                // Runs on a worker task because the call first wakes the lock and then waits for
                // the answers the test sends.
                Task create = Task.Run(() => cloud.CreateTmpPassword(pwd));

                AnswerWake();
                byte[] down = ReadCmd(modem, 0x04);
                // Layout: DP 0x18, two zero bytes, then length 0x15 (21 = 25 bytes − 4 header
                // bytes). Number 5 is at offsets 4–5, factory number 7 at 8–9, start time at
                // 10–13, single-use flag 0x01 at 18 and the code at 19–24.
                byte[] dp = Data(down);
                // read as ZigbeeMcuDoorClockBLL reads DP 0x18
                Assert.Equal(new byte[] { 0x18, 0x00, 0x00, 0x15 }, dp.Take(4));
                Assert.Equal(5, Function.Byte2int(dp.Skip(4).Take(2).ToArray()));
                Assert.Equal(7, Function.Byte2int(dp.Skip(8).Take(2).ToArray()));
                Assert.Equal(start, Function.ByteToDateTime(dp.Skip(10).Take(4).ToArray()));
                Assert.Equal(0x01, dp[18]);
                Assert.Equal("123456", Encoding.ASCII.GetString(dp, 19, 6));
                // Acknowledged with the same sequence and result 0x00, which lets
                // CreateTmpPassword return.
                modem.Send(Frame(0x03, 0x04, Seq(down), 0x00));
                Assert.True(create.Wait(3000));

                // the lock's result report: the first ten bytes, length 7, status 1
                byte[] result = dp.Take(10).Concat(new byte[] { 0x01 }).ToArray();
                // Byte 3 is the DP length: the first ten bytes minus the four header bytes, plus
                // the status byte, gives 7.
                result[3] = 0x07;
                modem.Send(Frame(0x03, 0x08, new byte[] { 0x00, 0x09 }, result));
                byte[] ack = ReadCmd(modem, 0x08);
                Assert.Equal(new byte[] { 0x00, 0x09 }, Seq(ack));
                // The module acknowledges the report under the same sequence 0x0009, with data
                // 0x10.
                Assert.Equal(new byte[] { 0x10 }, Data(ack));

                TmpPassword report = reports.Next();
                // Status 1 in the result is handed on as Add.
                Assert.Equal(TmpPasswordStatus.Add, report.Passcodestatus);
                Assert.Equal("5", report.calrebexNO);
                Assert.Equal("7", report.ClockfactoryNO);
                Assert.Equal("123456", report.Passcode);
            }
        }

        [Fact]
        public void ModuleSideJudgesTheLocksDynamicPasswordByTheGeneratedOne()
        {
            OpenCloud();
            // The module judges the lock's entry against this generated password. The value is
            // cleared at the end because the singleton outlives the test.
            SingletonInfo.GetInstance().CloudDynamicPassword = "12345678";
            // A matching entry gets verdict 0x00 and a different one gets 0x02.
            foreach (var (entered, verdict) in new[] { ("12345678", (byte)0x00), ("87654321", (byte)0x02) })
            {
                // The request holds the current UTC time as CalculateUTC encodes it, the eight
                // entered digits, the bytes 01 03, and the text 999.
                byte[] request = Function.CalculateUTC(DateTime.UtcNow).Concat(Encoding.ASCII.GetBytes(entered)).Concat(new byte[] { 0x01, 0x03 }).Concat(Encoding.ASCII.GetBytes("999")).ToArray();
                modem.Send(Frame(0x03, 0x07, new byte[] { 0x01, 0x02 }, request));
                byte[] reply = ReadCmd(modem, 0x07);
                Assert.Equal(new byte[] { 0x01, 0x02 }, Seq(reply));
                Assert.Equal(new[] { verdict }, Data(reply));
            }
            SingletonInfo.GetInstance().CloudDynamicPassword = null;
        }

        [Fact]
        public void ModuleSideServesOtaImageOnlyWithinTheFile()
        {
            OpenCloud();
            // A 1000-byte image whose byte i is i mod 256.
            cloud.OtaBinByte = Enumerable.Range(0, 1000).Select(i => (byte)i).ToArray();
            Task notify = Task.Run(() => cloud.OTAUpdatenotification("lockpid1", "1.0.1"));
            AnswerWake();
            byte[] notice = ReadCmd(modem, 0x0B);
            byte[] data = Data(notice);
            // The notice holds eight PID bytes, one version byte, the size 1000 in four bytes, and
            // the image's byte sum modulo 34 in four bytes.
            Assert.Equal("lockpid1", Encoding.ASCII.GetString(data, 0, 8));
            Assert.Equal("1.0.1", Function.GetVersionByByte(data[8]));
            Assert.Equal(1000, Function.BytetoIn32(data.Skip(9).Take(4).ToArray()));
            Assert.Equal(cloud.OtaBinByte.Sum(b => b) % 34, Function.BytetoIn32(data.Skip(13).Take(4).ToArray()));
            modem.Send(Frame(0x03, 0x0B, Seq(notice), 0x00));
            Assert.True(notify.Wait(3000));

            byte[] head = Encoding.ASCII.GetBytes("lockpid1").Concat(new[] { data[8] }).ToArray();
            // Block request for PID, version byte, offset 984 and length 16. Since 984 + 16 =
            // 1000, it ends exactly at the end of the file.
            modem.Send(Frame(0x03, 0x0C, new byte[2], head.Concat(Function.Int32toByte(984)).Concat(new byte[] { 16 }).ToArray()));
            byte[] last = Data(ReadCmd(modem, 0x0C));
            // Status 0, with the image bytes from 984 after a 14-byte header.
            Assert.Equal(0x00, last[0]);
            Assert.Equal(cloud.OtaBinByte.Skip(984), last.Skip(14));

            // Offset 990 plus 16 runs 6 bytes past the end, so the answer is status 1 with only
            // the 14-byte header and no image bytes.
            modem.Send(Frame(0x03, 0x0C, new byte[2], head.Concat(Function.Int32toByte(990)).Concat(new byte[] { 16 }).ToArray()));
            byte[] past = Data(ReadCmd(modem, 0x0C));
            Assert.Equal(0x01, past[0]);
            Assert.Equal(14, past.Length);
        }

        [Fact]
        public void ModuleSideShowsBadFramesUnknownCommandsAndUnfittingDpsAsErrors()
        {
            OpenCloud();
            // A status report of DP 0x26 whose final byte is raised so the checksum fails.
            byte[] bad = Frame(0x03, 0x05, new byte[] { 0x00, 0x01 }, 0x26, 0x01, 0x00, 0x01, 0x01);
            bad[bad.Length - 1]++;
            modem.Send(bad);
            Assert.NotNull(cloudShown.Next(m => m.msgType == MsgType.Error && m.msg.StartsWith("Invalid data reported by MCU") && m.msg.Contains("Checksum")));
            // A frame with a bad checksum gets no reply within 700 ms.
            Assert.Null(Read(modem, 700));

            // Command 0x30 is not handled by the module side.
            modem.Send(Frame(0x03, 0x30, new byte[] { 0x00, 0x02 }));
            Assert.NotNull(cloudShown.Next(m => m.msgType == MsgType.Error && m.Data?.CMD[0] == 0x30));

            // a DP of type 0x09, which no DP has
            modem.Send(Frame(0x03, 0x05, new byte[] { 0x00, 0x03 }, 0x26, 0x09, 0x00, 0x01, 0x01));
            Assert.NotNull(cloudShown.Next(m => m.msgType == MsgType.Error && m.Data?.CMD[0] == 0x05));
            // The unfitting DP is shown as an error and still acknowledged with 0x10.
            Assert.Equal(new byte[] { 0x10 }, Data(ReadCmd(modem, 0x05)));
        }

        [Fact]
        public void McuSideAnswersProductQueryAndReportsTheModulesTemporaryPassword()
        {
            // as ZigbeeMcuDoorClockViewModel joins it on opening the port and browsing the DP file
            mcu = new ZigbeeMcuDoorClockBLL { ShowMessageId = MessengerCmd.ZigBeeMCUShowMsg, SerialPortName = modem.PortName, Pid = "lockpid1", ProVer = "1.0.0" };
            // The server is started before the schema is set and the BLL started.
            mcu.zigbeeMcuSever = Function.Connect<ZigbeeMcuDoorClockSever>(modem.PortName, 9600);
            Assert.True(mcu.zigbeeMcuSever.Start());
            mcu.DataPointInfo = Schema;
            mcu.Start();

            modem.Send(Frame(0x03, 0x01, new byte[] { 0x00, 0x11 }));
            byte[] info = Data(ReadCmd(modem, 0x01));
            // The answer is the PID and version JSON followed by a single byte 0x01.
            Assert.Equal("{\"p\":\"lockpid1\",\"v\":\"1.0.0\"}", Encoding.UTF8.GetString(info, 0, info.Length - 1));
            Assert.Equal(0x01, info[info.Length - 1]);

            using (var reports = new Handed<TmpPassword>("ZigbeeMcuDoorClockTmpPasswordReportCmd"))
            {
                // DP 0x19 with length 6 and six data bytes.
                byte[] dp = { 0x19, 0x00, 0x00, 0x06, 0x00, 0x05, 0x00, 0x01, 0x00, 0x07 };
                modem.Send(Frame(0x03, 0x04, new byte[] { 0x00, 0x12 }, dp));
                // The command is acknowledged first with 0x00, then the result follows under 0x08.
                Assert.Equal(new byte[] { 0x00 }, Data(ReadCmd(modem, 0x04)));
                byte[] result = Data(ReadCmd(modem, 0x08));
                // The result repeats the DP with a status byte 0x01 added, so the length becomes 6
                // + 1 = 7.
                Assert.Equal(new byte[] { 0x19, 0x00, 0x00, 0x07, 0x00, 0x05, 0x00, 0x01, 0x00, 0x07, 0x01 }, result);
                TmpPassword report = reports.Next();
                // A DP 0x19 result is handed on as Del.
                Assert.Equal(TmpPasswordStatus.Del, report.Passcodestatus);
                Assert.Equal("5", report.calrebexNO);
            }
        }

        public void Dispose()
        {
            // Each BLL is checked for null because a test starts only one side.
            cloud?.zigbeeCloudSever.Stop();
            mcu?.zigbeeMcuSever.Stop();
            cloudShown.Dispose();
            modem.Dispose();
        }
    }
}
