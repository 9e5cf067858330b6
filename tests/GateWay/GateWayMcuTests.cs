/*
 * Runs the gateway BLL as the gateway MCU against a null modem, with each test writing module
 * frames to the device end and reading what the program answers. The constructor builds a model
 * with two sub-devices (s1 online and s2 offline, both at 120). It registers messenger handlers
 * that collect shown frames and strings, connects and starts the server, sets the version fields
 * and then calls Start. The string handler also sets the heartbeat value the BLL answers with.
 * Dispose unregisters the handlers, stops the server and closes the modem, in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.GateWay.BLL;
using DebugHelper.GateWay.Model;
using DebugHelper.Tests.Common;
using DebugHelper.Tests.Helpers;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using static DebugHelper.Tests.GateWay.GateWayFrames;

namespace DebugHelper.Tests.GateWay
{
    /// <summary>
    /// The gateway's MCU side: the tool plays the gateway MCU, the test plays the module on the null
    /// modem. The BLL and its server are joined as GateWayMcuViewModel does; the view model's
    /// answers to the BLL's "GateWayMcuShowString" messages are played here where a job needs them.
    /// </summary>
    public class GateWayMcuTests : IDisposable
    {
        /// <summary>
        /// The server opens the program's end of this cable; the test writes and reads on the
        /// device end.
        /// </summary>
        private readonly NullModem modem = new NullModem();
        private readonly GateWayMcuBLL bll;
        /// <summary>
        /// The handler adds to this list and Find reads it, both under a lock on the list itself.
        /// </summary>
        private readonly List<GateWayFrameMsg> shown = new List<GateWayFrameMsg>();
        private readonly List<string> strings = new List<string>();
        /// <summary>
        /// Holds the language entries whose text the tests expect to see shown, such as
        /// "ModuleReceived".
        /// </summary>
        private readonly IDictionary text = TestLanguage.Load();

        public GateWayMcuTests()
        {
            // Points the static debug path at a folder under the system temp directory before the
            // BLL is built.
            CommonPara.CalrebexDebugPath = Path.Combine(Path.GetTempPath(), "gateway-tests");
            bll = new GateWayMcuBLL();
            // The heartbeat test depends on these two sub-devices: s1 is online and gets an
            // answer, s2 is offline and does not.
            bll.DataModel = new GateWayMcuModel
            {
                SubDevType = new ComboBoxInfoModel<SubDevType> { Key = SubDevType.ZigBee },
                subdevicesDPList = new List<GateWaySubdevicesModel>
                {
                    new GateWaySubdevicesModel { subid = "s1", heartBeats = 120, Status = NetConnectStatus.Online },
                    new GateWaySubdevicesModel { subid = "s2", heartBeats = 120, Status = NetConnectStatus.Offline },
                },
                curGatewayProkey = "pk",
                cap_GatewayWithDP = true,
            };
            // The token must equal the ShowMessageId set below, or no shown frame reaches the
            // list.
            Messenger.Default.Register<GateWayFrameMsg>(this, "GateWayMCUShowMsg", msg => { lock (shown) shown.Add(msg); });
            // "returnHeartBeats," is 17 characters, so "returnHeartBeats,s1" gives Substring(17) =
            // "s1", and the handler sets returnHeartBeats to 120; an unknown id falls back to 60.
            Messenger.Default.Register<string>(this, "GateWayMcuShowString", msg =>
            {
                lock (strings) strings.Add(msg);
                // As GateWayMcuViewModel.ShowQueryResult: the heartbeat answer takes the sub-device's interval.
                if (msg.StartsWith("returnHeartBeats,"))
                    bll.returnHeartBeats = bll.DataModel.subdevicesDPList.Find(p => p.subid == msg.Substring(17))?.heartBeats ?? 60;
            });

            // As OpenMcuSever and Start of GateWayMcuViewModel.
            bll.ShowMessageId = "GateWayMCUShowMsg";
            bll.SerialPortName = modem.PortName;
            // Connects the server at 9600 baud; if Start fails, the assert throws in the
            // constructor and the test fails before it runs.
            bll.gatewayMcuSever = Function.Connect<GateWayMcuSever>(modem.PortName, 9600);
            Assert.True(bll.gatewayMcuSever.Start());
            bll.ProVer_Cur = "1.0.0";
            bll.Pid = "pk";
            bll.gatewayModuleWorkModel = ModuleWorkModel.MCUandModule;
            bll.gateWayNetConnectType = 0;
            // 0x25 is 37, the "cap" value in the product-info answers.
            bll.capset = 0x25;
            bll.Ver = new byte[] { 0 };
            // Start comes last, after every field it may read has been set.
            bll.Start();
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            // The server stops before the modem is disposed, so its port closes while socat still
            // runs.
            bll.gatewayMcuSever.Stop();
            modem.Dispose();
        }

        /// <summary>
        /// Wait polls every 10 ms for up to 3000 ms; on timeout this returns null, which the
        /// callers' Assert.NotNull or .msgType then fail on.
        /// </summary>
        private GateWayFrameMsg Shown(string part) => Wait(() => Find(part) != null) ? Find(part) : null;

        /// <summary>
        /// Matches only received messages that have text, and returns the first one containing the
        /// part.
        /// </summary>
        private GateWayFrameMsg Find(string part)
        {
            lock (shown)
                return shown.FirstOrDefault(p => p.state == DataState.Receive && p.msg != null && p.msg.Contains(part));
        }

        [Fact]
        public void ProductInfoQueryIsAnsweredByItsVersion()
        {
            // Frame(0, 0x01) is 55 AA 00 01 00 00 with sum byte 0x00, because 0x55+0xAA+0x01 =
            // 0x100 and only the low byte is kept.
            modem.Send(Frame(0, 0x01));
            var answer = Read(modem);
            Assert.Equal(0x01, answer.Cmd);
            // "v" comes from ProVer_Cur and "cap" from capset.
            Assert.Equal("{\"v\":\"1.0.0\",\"m\":0,\"cap\":37,\"tp\":1}", Text(answer.Data));

            // Version 1 adds the gateway's product id; its other commands are only shown.
            modem.Send(Frame(1, 0x01));
            Assert.Equal("{\"v\":\"1.0.0\",\"m\":0,\"cap\":37,\"tp\":1,\"p\":\"pk\"}", Text(Read(modem).Data));
            modem.Send(Frame(1, 0x0A, "{\"sub_id\":\"s1\"}"));
            Assert.NotNull(Shown((string)text["ModuleReceived"]));
            // A 300 ms read that returns nothing shows that the version-1 heartbeat got no reply.
            Assert.Empty(modem.Receive(1, 300));
        }

        [Fact]
        public void SubDeviceHeartbeatIsAnsweredForOnlineSubDevicesOnly()
        {
            modem.Send(Frame(0, 0x0A, "{\"sub_id\":\"s1\"}"));
            var answer = Read(modem);
            Assert.Equal(0x0A, answer.Cmd);
            // Value 120 is s1's heartBeats, set by the string handler before the BLL answers.
            Assert.Equal("{\"SubId\":\"s1\",\"Value\":120}", Text(answer.Data));

            // Offline or unknown sub-devices get no answer, nor does a heartbeat without a sub id.
            modem.Send(Frame(0, 0x0A, "{\"sub_id\":\"s2\"}"));
            modem.Send(Frame(0, 0x0A, "{\"sub_id\":\"s9\"}"));
            modem.Send(Frame(0, 0x0A, "{}"));
            // Only the empty-JSON frame's shown message contains "{}", and it must be marked as an
            // error.
            Assert.Equal(MsgType.Error, Shown("{}").msgType);
            // None of the three frames got a reply within 300 ms.
            Assert.Empty(modem.Receive(1, 300));
        }

        [Fact]
        public void AddedSubDeviceIsSentAndTheModuleAnswerShown()
        {
            bll.AddSubdevices(0, "s3", "p1", "1.0.0");
            var request = Read(modem);
            Assert.Equal(0x08, request.Cmd);
            Assert.Equal("{\"pk_type\":0,\"sub_id\":\"s3\",\"pid\":\"p1\",\"ver\":\"1.0.0\"}", Text(request.Data));

            // The module's reply carries the single byte 0x00, and the expected text is two
            // language entries joined by a space.
            modem.Send(Frame(0, 0x08, new byte[] { 0x00 }));
            Assert.NotNull(Shown(text["GateWay_AddDevices"] + " " + text["GateWay_AddDevicesOK"]));
        }

        [Fact]
        public void DeleteRequestIsAcknowledged()
        {
            modem.Send(Frame(0, 0x09, "{\"sub_id\":\"s1\"}"));

            var answer = Read(modem);
            Assert.Equal(0x09, answer.Cmd);
            Assert.Empty(answer.Data);
            // CanDeleteSubID is set after the answer is written, so the test polls it instead of
            // reading it once.
            Assert.True(Wait(() => bll.CanDeleteSubID == "s1"));
        }

        [Fact]
        public void SubDeviceListIsAskedAndItsIdsShown()
        {
            bll.GetSubDevicesList();
            Assert.Equal(0x1C, Read(modem).Cmd);

            // After the bytes 0x00 and 2, each id follows its one-byte length: 2 'a' '1' and then
            // 2 'b' '2'.
            modem.Send(Frame(0, 0x1C, new byte[] { 0x00, 2, 2, (byte)'a', (byte)'1', 2, (byte)'b', (byte)'2' }));
            Assert.NotNull(Shown("IsEnd: True, PackageNo: 0, SubDevNum: 2, SubId: a1, b2"));
            // The ids reach the string handler joined with semicolons.
            Assert.Contains("curSubList,a1;b2", strings);
        }

        [Fact]
        public void GroupRequestIsAnsweredWithAResultForEachSubDevice()
        {
            modem.Send(Frame(0, 0x0E, "{\"gid\":\"g1\",\"cids\":[\"s1\",\"s2\"]}"));

            var answer = Read(modem);
            Assert.Equal(0x0E, answer.Cmd);
            // "rets" has one 0 per id in "cids", in the same order.
            Assert.Equal("{\"gid\":\"g1\",\"cids\":[\"s1\",\"s2\"],\"rets\":[0,0]}", Text(answer.Data));
        }

        [Fact]
        public void IssuedDpIsEchoedAndReportsCarryTheSubIdAndTime()
        {
            // A one-byte length and sub id "s1", then DP 1 with type 1, two-byte length 1 and
            // value 1.
            byte[] dp = { 2, (byte)'s', (byte)'1', 1, 1, 0, 1, 1 };
            modem.Send(Frame(0, 0x0C, dp));
            var echo = Read(modem);
            Assert.Equal(0x0D, echo.Cmd);
            // The echo goes back as 0x0D, with data identical to what was sent.
            Assert.Equal(dp, echo.Data);

            bll.ReportCmd(new byte[] { 1, 1, 0, 1, 0 }, DpDataType.Normal, 0, "s1");
            // A normal report gets the length-prefixed sub id put before the DP bytes.
            Assert.Equal(new byte[] { 2, (byte)'s', (byte)'1', 1, 1, 0, 1, 0 }, Read(modem).Data);

            bll.ReportCmd(new byte[] { 1, 1, 0, 1, 0 }, DpDataType.Record, (int)GatewayDpTimeType.NoTime, "s1");
            var record = Read(modem);
            Assert.Equal(0x2C, record.Cmd);
            // With NoTime, all seven bytes before the sub id are zero.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 2, (byte)'s', (byte)'1', 1, 1, 0, 1, 0 }, record.Data);
        }

        [Fact]
        public void UpgradeStartIsAnsweredWithThePacketSizeCodeTheModuleSideReadsAndItsEndShown()
        {
            // GateWayCloudBLL reads the code as 0=256, 1=512, 2=1024, 3=128 bytes.
            bll.DataModel.MainUpgradeEveryLen = new ComboBoxInfoModel<GetPackageSize> { Key = GetPackageSize.Byte512 };
            modem.Send(Frame(0, 0x1D, new byte[] { 0, 0, 4, 0 }));

            var answer = Read(modem);
            Assert.Equal(0x1D, answer.Cmd);
            // Byte512 is answered with code 0x01.
            Assert.Equal(new byte[] { 0x01 }, answer.Data);

            // The packet at the announced size ends the upgrade; the message list shows only GateWayFrameMsg.
            modem.Send(Frame(0, 0x1E, new byte[] { 0, 0, 4, 0, 0xAB }));
            // The 0x1E packet repeats the four bytes of the start frame and adds one byte, 0xAB.
            Assert.Equal(0x1E, Read(modem).Cmd);
            Assert.NotNull(Shown((string)text["GateWay_MCUUpgradeFinish"]));
        }

        [Fact]
        public void UnknownCommandIsShownWithoutAnswer()
        {
            modem.Send(Frame(0, 0x70));
            Assert.NotNull(Shown((string)text["ModuleReceived"]));
            // Command 0x70 is still shown as received, but nothing is written back within 300 ms.
            Assert.Empty(modem.Receive(1, 300));
        }
    }
}
