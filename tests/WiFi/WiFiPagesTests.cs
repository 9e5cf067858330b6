/*
 * Drives the WiFi module and MCU pages end to end over a null modem. Each test wires a BLL to a
 * communication server opened on the modem's port, sends frames as the other party, and reads back
 * the exact bytes the page must answer. Messages the BLL publishes through the MvvmLight messenger
 * under a token are gathered in a shared list under a lock, because they can arrive from other
 * threads, and WaitShown polls that list. The constructor loads the English dictionary and points
 * the debug path at a per-instance temp folder. Dispose stops the server, unregisters the
 * recipients, closes the modem and deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Tests.Helpers;
using static DebugHelper.Tests.Helpers.Frames;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using DebugHelper.WiFi.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DebugHelper.Tests.WiFi
{
    /// <summary>
    /// The three WiFi pages, each side through its BLL and server joined as its view model joins
    /// them, over the null modem; the test plays the module (for the MCU sides) or the MCU.
    /// </summary>
    public class WiFiPagesTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so tests do not share files written under the debug
        /// path.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "wifi-" + Guid.NewGuid().ToString("N"));
        private readonly NullModem modem = new NullModem();
        private readonly List<WiFiFrameMsg> shown = new List<WiFiFrameMsg>();
        /// <summary>
        /// Holds the last server opened, so Dispose can stop it.
        /// </summary>
        private Tuya.Module.CommunicationServer server;
        /// <summary>
        /// Set only by StartModuleSide, and unregistered from the messenger in Dispose.
        /// </summary>
        private WiFiCloudViewModel cloud;

        public WiFiPagesTests()
        {
            // Loaded before any BLL runs, because both the shown texts and the texts the tests
            // expect are read from this dictionary.
            SingletonInfo.GetInstance().globalresdic = Language.Load("en-us");
            CommonPara.CalrebexDebugPath = home;
        }

        public void Dispose()
        {
            server?.Stop();
            // Drops the handlers that add to this instance's list, so messages from a later test
            // do not land here.
            Messenger.Default.Unregister(this);
            Messenger.Default.Unregister(cloud);
            modem.Dispose();
            Directory.Delete(home, true);
        }

        private static DpModel Schema()
        {
            // Three DPs, one of each type the tests use: bool DP 1, value DP 2 from 0 to 1000, and
            // bitmap DP 3 with ten labels f0 to f9. Pro_Key is the PID the product-info answers
            // carry.
            return new DpModel
            {
                Pro_Key = "wifipid",
                Dp_Data = new List<DpDataItem>
                {
                    new DpDataItem { Id = 1, Name = "Switch", Mode = "rw", Type = "obj", Property = new Property { Type = "bool" } },
                    new DpDataItem { Id = 2, Name = "Temperature", Mode = "rw", Type = "obj", Property = new Property { Type = "value", Min = 0, Max = 1000 } },
                    new DpDataItem { Id = 3, Name = "Fault", Mode = "rw", Type = "obj", Property = new Property { Type = "bitmap", Label = Enumerable.Range(0, 10).Select(b => "f" + b).ToList() } }
                }
            };
        }

        // bool DP 1 = on
        private static readonly byte[] SwitchOn = { 1, 1, 0, 1, 1 };

        /// <summary>Opens the page's port the way its view model does and shows what the BLL shows under token.</summary>
        private T Open<T>(string token) where T : Tuya.Module.CommunicationServer, new()
        {
            // Connects on the modem's port at 9600 baud. Start must succeed before any frame is
            // sent.
            T opened = Function.Connect<T>(modem.PortName, 9600);
            Assert.True(opened.Start());
            server = opened;
            // Adds under the same lock that WaitShown takes.
            Messenger.Default.Register<WiFiFrameMsg>(this, token, m => { lock (shown) shown.Add(m); });
            return opened;
        }

        private WiFiFrameMsg WaitShown(Func<WiFiFrameMsg, bool> match)
        {
            // Polls up to 60 times, 50 ms apart, about three seconds in all, then fails and lists
            // every message shown so far.
            for (int i = 0; i < 60; i++)
            {
                lock (shown)
                {
                    // Messages with no text are skipped, so match can read m.msg without a null
                    // check.
                    var found = shown.FirstOrDefault(m => m.msg != null && match(m));
                    if (found != null)
                        return found;
                }
                Thread.Sleep(50);
            }
            lock (shown)
                throw new Xunit.Sdk.XunitException("not shown; shown: " + string.Join(" | ", shown.Select(m => m.msg)));
        }

        private void Expect(byte[] frame)
        {
            // Reads from the modem as many bytes as the expected frame holds and compares them
            // with it.
            Assert.Equal(frame, modem.Receive(frame.Length));
        }

        private static byte[] Json(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>The general module side as WiFiCloudUC joins it: names, Register, the port opened by the serial-port message, Start.</summary>
        private Task StartModuleSide()
        {
            // The tokens are set before Register, in the order the control joins them.
            cloud = new ViewModelLocator().Cloud;
            cloud.SerialPortName = "WiFiCloudSerialPortUC";
            cloud.ToMainShowMsgUCId = "WiFiCloudShowMsg";
            cloud.DataPointName = "WiFiCloudDataPointUC";
            cloud.Register();
            Messenger.Default.Register<WiFiFrameMsg>(this, "WiFiCloudShowMsg", m => { lock (shown) shown.Add(m); });
            Messenger.Default.Send(new SerialPortModel { ComPortName = new ComboboxInfoModel { Text = modem.PortName }, BaudRate = "9600", comPortstate = true }, "WiFiCloudSerialPortUC");
            // Connected on the modem's port and kept in the field so Dispose stops it.
            server = Function.Connect<WiFiSever>(modem.PortName, 9600);
            // The command runs on a worker task so the test can read the frame it sends meanwhile.
            // The returned task lets callers wait for the command to finish.
            var start = Task.Run(() => cloud.StartCommand.Execute(null));
            // Command 0x00 with no data is the first thing the start sends.
            Expect(Frame(0, 0x00));
            return start;
        }

        [Fact]
        public void GeneralModuleSideBeatsQueriesTheMcuAndAnswersItsProductInfoWithTheNetStatus()
        {
            var start = StartModuleSide();
            // The beat reply carries 0x00, which is what the MCU side sends on its first beat in
            // the MCU test below.
            modem.Send(Frame(3, 0x00, 0x00));
            WaitShown(m => m.msg == SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString());
            // the first beat after start asks for the MCU's status, then the product info
            Assert.Equal(Frame(0, 0x08).Concat(Frame(0, 0x01)), modem.Receive(14));

            modem.Send(Frame(3, 0x01, Json("{\"p\":\"wifipid\",\"v\":\"1.0.0\",\"m\":0}")));
            // The shown text puts V in front of the version.
            Assert.Contains("PID: wifipid, Version: V1.0.0", WaitShown(m => m.msg.Contains("PID:")).msg);
            // After the product info, the module reports its net status, here ConnectedCloud.
            Expect(Frame(0, 0x03, (byte)DevNetStatus.ConnectedCloud));
            // Receiving product info turns on the page's functions.
            Assert.True(cloud.DataModel.IsCanFunc);
            // The start task has finished by now, and Wait rethrows anything the command threw.
            start.Wait();
        }

        [Fact]
        public void GeneralModuleSideAnswersTheWeatherRequestWithTheFieldsOfConfDataWeatherJson()
        {
            // Waits for the start command to finish before the MCU speaks. The product query it
            // sent is read next.
            StartModuleSide().Wait();
            Expect(Frame(0, 0x01));

            // the MCU opens the weather service for temp (a number in Weather.json) and condition (a text)
            modem.Send(Frame(3, 0x20, Json("\u0006w.temp\u000bw.condition")));
            // The opening is acknowledged with Success and a trailing 0.
            Expect(Frame(0, 0x20, (byte)ResultType.Success, 0));
            // After a leading 1, each field is sent as name length, name, type byte, value length
            // and value. So w.temp gets type 0 and four zero bytes, and w.condition gets type 1
            // and three bytes of UTF-8 text.
            Expect(Frame(0, 0x21, new byte[] { 1, 6 }.Concat(Json("w.temp")).Concat(new byte[] { 0, 4, 0, 0, 0, 0, 11 })
                .Concat(Json("w.condition")).Concat(new byte[] { 1, 3, 0xE6, 0x99, 0xB4 }).ToArray()));
        }

        [Fact]
        public void GeneralMcuSideAnswersBeatAndProductQueryAndEchoesAndReportsDps()
        {
            // The BLL takes the schema and MCU version from these properties. The server is
            // attached before Start.
            var bll = new WiFiMcuBLL { DataModel = new WiFiMcuModel(), WiFiDataPoint = Schema(), CurrentMcuVer = "1.0.0", SerialPortName = modem.PortName };
            bll.WiFiMcuSever = Open<WiFiMCUSever>(MessengerCmd.WiFiMCUShowMsg);
            bll.Start();

            // The first beat is answered with 0x00 and the next with 0x01.
            modem.Send(Frame(0, 0x00));
            Expect(Frame(3, 0x00, 0x00));
            modem.Send(Frame(0, 0x00));
            Expect(Frame(3, 0x00, 0x01));
            modem.Send(Frame(0, 0x01));
            // The general MCU answers with the schema's PID, the MCU version and an m field.
            Expect(Frame(3, 0x01, Json("{\"p\":\"wifipid\",\"v\":\"1.0.0\",\"m\":0}")));

            // the module switches DP 1 on: the MCU shows it and reports the new state back
            modem.Send(Frame(0, 0x06, SwitchOn));
            // The report, command 0x07, repeats the DP bytes of the command exactly.
            Expect(Frame(3, 0x07, SwitchOn));
            WaitShown(m => m.msg.Contains("Switch"));

            // a two-byte bitmap before DP 1: each DP is read from its own offset and answered
            byte[] faultAndSwitch = new byte[] { 3, 5, 0, 2, 0x01, 0x02 }.Concat(SwitchOn).ToArray();
            // DP 3 with type byte 5, length 0x0002 and value 01 02, then SwitchOn: eleven bytes in
            // all. DP 1 is found only by skipping 4 + 2 bytes.
            modem.Send(Frame(0, 0x06, faultAndSwitch));
            Expect(Frame(3, 0x07, faultAndSwitch));
            // There are two answers, one per DP, and each repeats the whole payload it received.
            Expect(Frame(3, 0x07, faultAndSwitch));

            // the user reports DP 2 = 300
            byte[] temperature = { 2, 2, 0, 4, 0, 0, 1, 0x2C };
            // ReportCmd runs on a worker task so its frame can be read here. The value bytes 0, 0,
            // 1, 0x2C read big-endian give 1 × 256 + 44 = 300.
            Task.Run(() => bll.ReportCmd(temperature, 0x07));
            Expect(Frame(3, 0x07, temperature));
        }

        [Fact]
        public void DoorLockMcuSideAnswersProductQueryAndReadsTheModulesTempPasswords()
        {
            var model = new DoorLockMcuModel { ProVer = "1.0.0", Version = "0" };
            var bll = new DoorLockMcuBLL { DataModel = model, SendTempPwdMessageId = "TempPwd", ShowMessageId = MessengerCmd.WiFiMCUShowMsg, SerialPortName = modem.PortName };
            bll.McuSever = Open<WiFiMCUSever>(MessengerCmd.WiFiMCUShowMsg);
            // The frame pattern is chosen from the model's Version before Start.
            bll.SetFramePattern(model.Version);
            bll.Pid = "lockpid";
            bll.Start();
            List<TempPwdModel> passwords = null;
            // Catches the list the BLL sends under the TempPwd token.
            Messenger.Default.Register<List<TempPwdModel>>(this, "TempPwd", p => passwords = p);

            modem.Send(Frame(0, 0x01));
            // The door-lock MCU answers with PID and version only, with no m field as in the
            // general MCU's answer.
            Expect(Frame(0, 0x01, Json("{\"p\":\"lockpid\",\"v\":\"1.0.0\"}")));

            // ReqTempPwd runs on a worker task, and its query, command 0x13, is read next.
            Task.Run(() => bll.ReqTempPwd(TempPwdGroupType.Multi));
            Expect(Frame(0, 0x13));
            // one password: no. 5, unlimited, valid, 2024-3-10 9:07:02 to 2024-3-11 9:07:02, "12"
            modem.Send(Frame(0, 0x13, 1, 1, 2, 5, 0, 0, 24, 3, 10, 9, 7, 2, 24, 3, 11, 9, 7, 2, (byte)'1', (byte)'2'));
            // Waits up to about three seconds for the list to arrive.
            for (int i = 0; i < 60 && passwords == null; i++)
                Thread.Sleep(50);

            TempPwdModel password = Assert.Single(passwords);
            Assert.Equal(TempPwdGroupType.Multi, password.TempPwdType);
            Assert.Equal("905", password.PasswordNo);
            // The date parts are shown without leading zeros, and year byte 24 becomes 2024: bytes
            // 24, 3, 10, 9, 7, 2 give 2024-3-10 9:7:2.
            Assert.Equal("2024-3-10 9:7:2", password.StartDate);
            Assert.Equal("12", password.Password);

            // the module sends a DP command: the MCU acknowledges it
            modem.Send(Frame(0, 0x09, SwitchOn));
            // The acknowledgement carries no data.
            Expect(Frame(0, 0x09));
        }

        [Fact]
        public void DoorLockModuleSideQueriesProductInfoAndAcknowledgesReportedDps()
        {
            // Net-status key 4 is what the module sends after product info.
            var model = new DoorLockCloudModel { Version = "0", DevNetStatus = new ComboBoxInfoModel<int> { Key = 4 } };
            var bll = new DoorLockCloudBLL { CloudModel = model, DataPoint = Schema(), ShowMessageId = "WiFiDoorLockCloudShowMsg", SerialPortName = modem.PortName };
            bll.CloudSever = Open<WiFiSever>("WiFiDoorLockCloudShowMsg");
            bll.SetFramePattern(model.Version);
            bll.CloudSever.IsMcuDebug = false;
            // Start runs on a worker task because it sends the product query that the test reads
            // next.
            Task.Run(() => bll.Start());

            Expect(Frame(0, 0x01));
            modem.Send(Frame(0, 0x01, Json("{\"p\":\"lockpid\",\"v\":\"1.0.0\"}")));
            // The net status is taken from the model's DevNetStatus key.
            Expect(Frame(0, 0x02, 4));
            Assert.True(model.IsCanFunc);

            modem.Send(Frame(0, 0x05, SwitchOn));
            // A reported DP is acknowledged with result 0x00 and shown as a normal message that
            // names the DP.
            Expect(Frame(0, 0x05, 0x00));
            Assert.Equal(MsgType.Default, WaitShown(m => m.msg.Contains("name: Switch")).msgType);
        }

        [Fact]
        public void LowPowerMcuSideAnswersProductQueryAndReportsTheDpTheModuleSets()
        {
            var model = new LowPowerMcuModel { ProVer = "1.0.0", Version = "0" };
            var bll = new LowPowerMcuBLL { DataModel = model, ShowMessageId = "WiFiLowPowerMCUShowMsg", SerialPortName = modem.PortName };
            bll.PortSever = Open<WiFiSever>("WiFiLowPowerMCUShowMsg");
            bll.SetFramePattern(model.Version);
            bll.Pid = "lowpid";
            bll.PortSever.SendMessageId = "WiFiLowPowerMCUShowMsg";
            bll.Start();

            modem.Send(Frame(0, 0x01));
            Expect(Frame(0, 0x01, Json("{\"p\":\"lowpid\",\"v\":\"1.0.0\"}")));

            // the module sets DP 1: the MCU acknowledges, then reports the state it now has
            modem.Send(Frame(0, 0x09, SwitchOn));
            Expect(Frame(0, 0x09));
            // The report uses command 0x05 with the same DP bytes that were set.
            Expect(Frame(0, 0x05, SwitchOn));
        }

        [Fact]
        public void LowPowerModuleSideAnswersProductInfoAndShowsAndAcknowledgesRecordedDps()
        {
            // Key 3 is the net status expected in the 0x02 frame below.
            var model = new LowPowerCloudModel { Version = "0", DevNetStatus = new ComboBoxInfoModel<int> { Key = 3 } };
            var bll = new LowPowerCloudBLL { DataModel = model, DataPoint = Schema(), ShowMessageId = "WiFiLowPowerCloudShowMsg", SerialPortName = modem.PortName };
            bll.PortSever = Open<WiFiSever>("WiFiLowPowerCloudShowMsg");
            bll.SetFramePattern(model.Version);
            bll.PortSever.IsMcuDebug = false;
            Task.Run(() => bll.Start());

            Expect(Frame(0, 0x01));
            modem.Send(Frame(0, 0x01, Json("{\"p\":\"lowpid\",\"v\":\"1.0.0\"}")));
            Expect(Frame(0, 0x02, 3));

            // recorded at local time 2024-3-10 9:07:02
            modem.Send(Frame(0, 0x08, new byte[] { 1, 24, 3, 10, 9, 7, 2 }.Concat(SwitchOn).ToArray()));
            // The record is a leading 1, then year 24, month, day, hour, minute and second, then
            // the DP. It is acknowledged with 0x00.
            Expect(Frame(0, 0x08, 0x00));
            WiFiFrameMsg msg = WaitShown(m => m.msg.Contains("name: Switch"));
            // The shown text gives the year in full.
            Assert.Contains("2024", msg.msg);
            Assert.Equal(MsgType.Default, msg.msgType);
        }

        [Fact]
        public void ModuleSideFlagsBadChecksumsUnfitDpsAndUnknownCommands()
        {
            var model = new LowPowerCloudModel { Version = "0" };
            var bll = new LowPowerCloudBLL { DataModel = model, DataPoint = Schema(), ShowMessageId = "WiFiLowPowerCloudShowMsg", SerialPortName = modem.PortName };
            bll.PortSever = Open<WiFiSever>("WiFiLowPowerCloudShowMsg");
            bll.SetFramePattern(model.Version);
            Task.Run(() => bll.Start());
            Expect(Frame(0, 0x01));
            // Every error shown for a bad MCU frame starts with this dictionary text.
            string mcuError = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();

            byte[] bad = Frame(0, 0x05, SwitchOn);
            // Raising the final byte breaks the checksum while the rest of the frame stays intact.
            bad[bad.Length - 1]++;
            modem.Send(bad);
            Assert.Equal(MsgType.Error, WaitShown(m => m.msg.StartsWith(mcuError) && m.msg.Contains("Checksum")).msgType);

            // a value DP carries 4 bytes; this one has 1
            modem.Send(Frame(0, 0x05, 2, 2, 0, 1, 5));
            // DP 2 with length 1, where the schema's value DP needs 4. It is still acknowledged
            // and then shown as an error.
            Expect(Frame(0, 0x05, 0x00));
            Assert.Equal(MsgType.Error, WaitShown(m => m.Data?.CMD[0] == 0x05).msgType);

            // 0x7E is a command the page does not handle.
            modem.Send(Frame(0, 0x7E));
            Assert.Equal(MsgType.Error, WaitShown(m => m.Data?.CMD[0] == 0x7E).msgType);
        }

        [Fact]
        public void DoorLockMcuSideShowsUnknownCommandsAsErrorsAndAnswersNothing()
        {
            var model = new DoorLockMcuModel { ProVer = "1.0.0", Version = "0" };
            var bll = new DoorLockMcuBLL { DataModel = model, SerialPortName = modem.PortName };
            bll.McuSever = Open<WiFiMCUSever>(MessengerCmd.WiFiMCUShowMsg);
            bll.SetFramePattern(model.Version);
            bll.Start();

            modem.Send(Frame(0, 0x7E));
            Assert.Equal(MsgType.Error, WaitShown(m => m.Data?.CMD[0] == 0x7E).msgType);
            // Nothing may arrive within 300 ms.
            Assert.Empty(modem.Receive(1, 300));
        }
    }
}
