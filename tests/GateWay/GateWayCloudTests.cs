/*
 * Runs GateWayCloudBLL on a GateWaySever over the null modem, while the test writes and reads
 * gateway frames on the far end. The constructor builds the data model, gives each message kind
 * its own id under a per-instance token, opens and starts the server, sets the frame pattern for
 * version 0 and starts the BLL, which sends the product query 0x01 first. Each test then sends MCU
 * frames, waits for what the BLL posts to the messenger, and reads the frames it writes back.
 * Dispose unregisters the test and stops the server, releasing the port.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
    /// The gateway's module side: the tool plays the module, the test plays the gateway MCU on the
    /// null modem. The BLL and its server are joined as GateWayCloudViewModel and GateWayCloudUC do.
    /// </summary>
    public class GateWayCloudTests : IDisposable
    {
        private readonly NullModem modem = new NullModem();
        private readonly GateWayCloudBLL bll = new GateWayCloudBLL();
        /// <summary>
        /// A Guid in the token keeps this instance's messages apart from any other instance
        /// registered at the same time.
        /// </summary>
        private readonly string token = "GateWayCloudShowMsg" + Guid.NewGuid();
        private readonly List<GateWayFrameMsg> shown = new List<GateWayFrameMsg>();
        private readonly IDictionary text = TestLanguage.Load();

        public GateWayCloudTests()
        {
            // ConnectedCloud is the status reported in 0x03 once the product info arrives; the
            // lists start empty for the sub-device tests.
            bll.DataModel = new GateWayCloudModel
            {
                Version = "0",
                ProVer = "1.0.0",
                SubDevInfoList = new ObservableCollection<UiSubDevInfo>(),
                SubDevIdList = new ObservableCollection<ComboBoxInfoModel<string>>(),
                DevNetStatus = new ComboBoxInfoModel<DevNetStatus> { Key = DevNetStatus.ConnectedCloud },
                NeedPidType = new ComboBoxInfoModel<int> { Key = 0 },
            };
            // The message ids GateWayCloudUC hands to the view model.
            bll.ShowMessageId = token;
            bll.AddSubDevMsgId = token + "Add";
            bll.DelSubDevMsgId = token + "Del";
            bll.AddGroupSubDevMsgId = token + "AddGroup";
            bll.UpdateHeartbeatMsgId = token + "Heartbeat";
            bll.QuerySubDevListMsgId = token + "List";
            Messenger.Default.Register<GateWayFrameMsg>(this, token, msg => { lock (shown) shown.Add(msg); });

            // As OpenPortSever and Start of GateWayCloudViewModel.
            bll.SerialPortName = modem.PortName;
            bll.PortSever = Function.Connect<GateWaySever>(modem.PortName, 9600);
            Assert.True(bll.PortSever.Start());
            // The pattern takes the data model's version, 0, the same version byte the test's
            // frames carry.
            bll.SetFramePattern(bll.DataModel.Version);
            bll.PortSever.SendMessageId = token;
            bll.PortSever.IsMcuDebug = false;
            bll.Start();
            // Start sends the product query before anything else, so each test begins after it has
            // been read off.
            Assert.Equal(0x01, Read(modem).Cmd);
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            bll.PortSever.Stop();
            modem.Dispose();
        }

        /// <summary>
        /// Polls through Wait for a received message containing the text and returns it, or null
        /// when none arrives.
        /// </summary>
        private GateWayFrameMsg Shown(string part) => Wait(() => Find(part) != null) ? Find(part) : null;

        private GateWayFrameMsg Find(string part)
        {
            // Only received messages count, so text the BLL itself sends is not matched.
            lock (shown)
                return shown.FirstOrDefault(p => p.state == DataState.Receive && p.msg != null && p.msg.Contains(part));
        }

        [Fact]
        public void ProductInfoAnswerIsShownAndTheNetStatusReported()
        {
            // Product info is JSON; tp 1 is shown as the ZigBee sub-device type.
            modem.Send(Frame(0, 0x01, "{\"v\":\"1.0.0\",\"m\":0,\"cap\":0,\"tp\":1}"));

            var status = Read(modem);
            // The BLL answers the product info with 0x03 carrying the net status from the data
            // model.
            Assert.Equal(0x03, status.Cmd);
            Assert.Equal(new byte[] { (byte)DevNetStatus.ConnectedCloud }, status.Data);
            Assert.NotNull(Shown("MCU_Version: V1.0.0"));
            Assert.NotNull(Shown("Sub_Dev_Type: " + text["Dict_ZigBee"]));
            Assert.True(bll.DataModel.IsCanFunc);
        }

        [Fact]
        public void AddedSubDeviceReachesTheViewAndItsResultIsSent()
        {
            AddSubDevInfo added = null;
            Messenger.Default.Register<AddSubDevInfo>(this, token + "Add", msg => added = msg);

            modem.Send(Frame(0, 0x08, "{\"pk_type\":0,\"sub_id\":\"s1\",\"pid\":\"p1\",\"ver\":\"1.0.0\"}"));
            Assert.True(Wait(() => added != null));
            Assert.Equal("p1", added.Pid);

            // The result goes out as 0x08 with 0 for success; after the MCU acknowledges with an
            // empty 0x08, the tool follows with 0x13 listing the sub ids and their results.
            bll.SenAddSubDevResult(added.SubId, true);
            var result = Read(modem);
            Assert.Equal(0x08, result.Cmd);
            Assert.Equal(new byte[] { 0x00 }, result.Data);
            modem.Send(Frame(0, 0x08));
            var list = Read(modem);
            Assert.Equal(0x13, list.Cmd);
            Assert.Equal("{\"cids\":[\"s1\"],\"rets\":[0]}", Text(list.Data));
        }

        [Fact]
        public void DeletedSubDeviceIsReportedWhenTheMcuAnswers()
        {
            List<string> deleted = null;
            Messenger.Default.Register<List<string>>(this, token + "Del", msg => deleted = new List<string>(msg));

            // Deleting sends 0x09 with the sub id and devkey; the view is told of the deletion
            // once the MCU answers with 0x09.
            bll.DelSubDev(new List<UiSubDevInfo> { new UiSubDevInfo { SubId = "s1", DevKey = "k1" } });
            var request = Read(modem);
            Assert.Equal(0x09, request.Cmd);
            Assert.Equal("{\"sub_id\":\"s1\",\"devkey\":\"k1\"}", Text(request.Data));

            modem.Send(Frame(0, 0x09));
            Assert.True(Wait(() => deleted != null));
            Assert.Equal(new[] { "s1" }, deleted);
        }

        [Fact]
        public void SubDeviceListIsSentWhenTheMcuAsks()
        {
            bll.DataModel.SubDevInfoList.Add(new UiSubDevInfo { SubId = "a1" });
            bll.DataModel.SubDevInfoList.Add(new UiSubDevInfo { SubId = "b2" });
            // GateWayCloudUC answers the request through the view model.
            Messenger.Default.Register<string>(this, token + "List", msg => bll.QuerySubDevList());

            modem.Send(Frame(0, 0x1C));

            var list = Read(modem);
            Assert.Equal(0x1C, list.Cmd);
            // The data is a leading 0, the count 2, then each sub id after its length byte.
            Assert.Equal(new byte[] { 0, 2, 2, (byte)'a', (byte)'1', 2, (byte)'b', (byte)'2' }, list.Data);
        }

        [Fact]
        public void GroupRequestAndItsAnswerAreCheckedPairwise()
        {
            DevGroupInfo grouped = null;
            Messenger.Default.Register<DevGroupInfo>(this, token + "AddGroup", msg => grouped = msg);

            bll.AddGroupDev("g1", new List<UiSubDevInfo> { new UiSubDevInfo { SubId = "s1" }, new UiSubDevInfo { SubId = "s2" } });
            var request = Read(modem);
            Assert.Equal(0x0E, request.Cmd);
            Assert.Equal("{\"gid\":\"g1\",\"cids\":[\"s1\",\"s2\"]}", Text(request.Data));

            // An answer whose results do not pair with its ids is refused.
            modem.Send(Frame(0, 0x0E, "{\"gid\":\"g1\",\"cids\":[\"s1\",\"s2\"],\"rets\":[0]}"));
            // Two ids with one result do not pair, so the answer is shown as an error and nothing
            // goes to the view.
            Assert.Equal(MsgType.Error, Shown((string)text["Tip_AddGroupDataErr"]).msgType);
            Assert.Null(grouped);

            modem.Send(Frame(0, 0x0E, "{\"gid\":\"g1\",\"cids\":[\"s1\",\"s2\"],\"rets\":[0,1]}"));
            Assert.True(Wait(() => grouped != null));
            Assert.Equal(new[] { 0, 1 }, grouped.RetList);
            // Result 1 for s2 is shown with the over-group-limit text.
            Assert.NotNull(Shown("Sub_ID: s2\r\nResult: " + text["Dict_OverGroupLimit"]));
        }

        [Fact]
        public void SubDeviceHeartbeatIsAskedAndItsAnswerForwarded()
        {
            HeartbeatInfo beat = null;
            Messenger.Default.Register<HeartbeatInfo>(this, token + "Heartbeat", msg => beat = msg);

            bll.CheckHeartbeat(new List<UiSubDevInfo> { new UiSubDevInfo { SubId = "s1" } });
            var request = Read(modem);
            Assert.Equal((0x0A, "{\"sub_id\":\"s1\"}"), (request.Cmd, Text(request.Data)));

            // A heartbeat without its sub-device is an error.
            modem.Send(Frame(0, 0x0A, "{\"hb_time\":60}"));
            // A missing sub_id makes the answer an error with the McuReportErr text; the view gets
            // nothing until a complete answer arrives.
            Assert.Equal(MsgType.Error, Shown((string)text["McuReportErr"]).msgType);

            modem.Send(Frame(0, 0x0A, "{\"sub_id\":\"s1\",\"hb_time\":60}"));
            Assert.True(Wait(() => beat != null));
            Assert.Equal(("s1", 60), (beat.SubId, beat.HeartbeatTime));
        }

        [Fact]
        public void DpIsShownByTheSchemaAndSentToTheSubDevice()
        {
            bll.DataPointInfo = new DpModel
            {
                Pro_Key = "pk",
                Dp_Data = new List<DpDataItem> { new DpDataItem { Id = 1, Name = "switch", Property = new Property { Type = "bool" } } }
            };

            // The data starts with the sub id's length, 4, and its characters, then the DP bytes,
            // which are shown against the schema set above.
            modem.Send(Frame(0, 0x0D, new byte[] { 4, (byte)'0', (byte)'0', (byte)'0', (byte)'0', 1, 1, 0, 1, 1 }));
            Assert.NotNull(Shown("Sub_ID: 0000\r\ndpid: 1\r\nname: switch\r\ntype: bool"));

            // A value DP of one byte does not fit its type.
            modem.Send(Frame(0, 0x0D, new byte[] { 4, (byte)'0', (byte)'0', (byte)'0', (byte)'0', 2, 2, 0, 1, 1 }));
            Assert.NotNull(Shown((string)text["DpDataAnalysisException"]));

            bll.SendDpInfo(new byte[] { 1, 1, 0, 1, 0 }, "s1");
            var sent = Read(modem);
            Assert.Equal(0x0C, sent.Cmd);
            // SendDpInfo puts the sub id, prefixed by its length, before the DP bytes in a 0x0C
            // frame.
            Assert.Equal(new byte[] { 2, (byte)'s', (byte)'1', 1, 1, 0, 1, 0 }, sent.Data);
        }

        [Fact]
        public void BadChecksumAndUnknownCommandAreShownAsErrors()
        {
            byte[] bad = Frame(0, 0x0B);
            // Raising the last byte breaks the checksum, and the error text names it.
            bad[bad.Length - 1]++;
            modem.Send(bad);
            var error = Shown((string)text["McuReportErr"]);
            Assert.Equal(MsgType.Error, error.msgType);
            Assert.Contains("Checksum", error.msg);

            modem.Send(Frame(0, 0x70));
            Assert.Equal(MsgType.Error, Shown((string)text["RIFMEx"]).msgType);
            // Neither bad frame gets a reply: nothing arrives within 300 ms.
            Assert.Empty(modem.Receive(1, 300));
        }
    }
}
