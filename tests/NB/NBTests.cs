/*
 * Drives the NB BLLs over a null modem that each test opens for itself. NBMcuBLL plays the MCU,
 * with the test acting as module, and NBCloudBLL plays the module, with the test acting as MCU.
 * Both go through Open, which registers messenger handlers that feed blocking collections and then
 * connects and starts a shared server field. Each test calls Close in a finally block, so handlers
 * are unregistered and the server stopped before the using block disposes the modem. Expected
 * frames are built with NBFrame, the same encoder the BLLs use, so whole frames can be compared
 * byte for byte.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Model.Protocol;
using DebugHelper.NB.BLL;
using DebugHelper.NB.Model;
using DebugHelper.Tests.Helpers;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Util;
using Xunit;

namespace DebugHelper.Tests.NB
{
    /// <summary>
    /// The NB page's two sides over the null modem, each BLL and server joined as its view model
    /// joins them; the test plays the module (for the MCU side) or the MCU (for the module side).
    /// </summary>
    public class NBTests
    {
        /// <summary>
        /// The same token is used to register the handler and as the server's SendMessageId and the
        /// BLL's ShowMessageId; if they differed, nothing would reach the shown collection.
        /// </summary>
        private const string ShowId = "NBTestShowMsg";

        /// <summary>
        /// DP 1 is a bool named "switch" and DP 2 a value named "temp"; the tests expect "name:
        /// switch" and flag a one-byte value sent for DP 2.
        /// </summary>
        private static readonly DpModel Schema = new DpModel
        {
            Pro_Key = "nbpid123",
            Dp_Data = new List<DpDataItem>
            {
                new DpDataItem { Id = 1, Name = "switch", Type = "obj", Mode = "rw", Property = new Property { Type = "bool" } },
                new DpDataItem { Id = 2, Name = "temp", Type = "obj", Mode = "ro", Property = new Property { Type = "value" } },
            }
        };

        /// <summary>DP 1 (bool) = on.</summary>
        private static readonly byte[] SwitchOn = { 0x01, 0x01, 0x00, 0x01, 0x01 };

        /// <summary>
        /// A blocking collection lets Shown wait, with a timeout, for messages the handlers add
        /// from other threads.
        /// </summary>
        private readonly BlockingCollection<NBFrameMsg> shown = new BlockingCollection<NBFrameMsg>();
        /// <summary>
        /// Collects the common message strings, which the heartbeat test reads to see a refusal.
        /// </summary>
        private readonly BlockingCollection<string> notices = new BlockingCollection<string>();
        /// <summary>
        /// Kept so Close can stop it; the null check covers a test that fails before Open runs.
        /// </summary>
        private NBSever server;

        public NBTests()
        {
            // The language table is static, held by the singleton, and reloaded for each test
            // instance.
            SingletonInfo.GetInstance().globalresdic = Language.Load("zh-cn");
        }

        /// <summary>A frame as the BLLs build them: 55 AA, version 0, command, length, data, sum.</summary>
        private static byte[] Frame(byte cmd, params byte[] data)
        {
            // With no data the frame is 7 bytes (2 header, version, command, 2 length, sum), so
            // Frame(0x01) is read with Receive(7) and Frame(0x09, SwitchOn) is 12 bytes.
            return new NBFrame
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = CommunicationHelper.CalculateLength(data.Length, 2),
                Data = data
            }.ConvertFrameToBytes().ToArray();
        }

        /// <summary>
        /// Each TryTake waits up to 3000 ms; messages that don't match are removed and lost to
        /// later calls, and a null return makes the caller's next dereference fail the test.
        /// </summary>
        private NBFrameMsg Shown(Func<NBFrameMsg, bool> match)
        {
            while (shown.TryTake(out NBFrameMsg msg, 3000))
                if (match(msg))
                    return msg;
            return null;
        }

        private NBSever Open(NullModem modem, bool mcu)
        {
            // The handlers are registered before the server connects and starts, so messages from
            // its start are collected too.
            Messenger.Default.Register<NBFrameMsg>(this, ShowId, m => shown.Add(m));
            Messenger.Default.Register<string>(this, MessengerCmd.SendCommonMessageShow, m => notices.Add(m));
            server = Function.Connect<NBSever>(modem.PortName, 9600);
            Assert.True(server.Start());
            // IsMcuDebug is true for the MCU side and false for the module side; both are set
            // after Start.
            server.SendMessageId = ShowId;
            server.IsMcuDebug = mcu;
            return server;
        }

        private void Close()
        {
            Messenger.Default.Unregister(this);
            server?.Stop();
        }

        private NBMcuBLL StartMcu(NullModem modem, NBMcuModel model)
        {
            // DataPointInfo is the schema the BLL names received DPs by.
            var bll = new NBMcuBLL { DataModel = model, ShowMessageId = ShowId, SerialPortName = modem.PortName, DataPointInfo = Schema };
            bll.PortSever = Open(modem, true);
            bll.SetFramePattern("0");
            bll.Start();
            return bll;
        }

        private NBCloudBLL StartCloud(NullModem modem)
        {
            var model = new NBCloudModel
            {
                DevNetStatus = new ComboBoxInfoModel<int> { Key = 4 },
                BindingStatus = new ComboBoxInfoModel<int> { Key = 1 },
            };
            var bll = new NBCloudBLL { DataModel = model, ShowMessageId = ShowId, SerialPortName = modem.PortName, DataPointInfo = Schema };
            bll.PortSever = Open(modem, false);
            bll.SetFramePattern(model.Version);
            bll.Start();
            // the module asks the MCU for its product information as soon as it starts
            Assert.Equal(Frame(0x01), modem.Receive(7));
            return bll;
        }

        [Fact]
        public void McuSideAnswersProductQueryReportsAndShowsDataPoints()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    // Pid and ProVer become the "p" and "v" fields of the product-info answer.
                    StartMcu(modem, new NBMcuModel { Pid = Schema.Pro_Key, ProVer = "1.0.0" });

                    modem.Send(Frame(0x01));
                    byte[] info = Frame(0x01, Encoding.UTF8.GetBytes("{\"p\":\"nbpid123\",\"v\":\"1.0.0\"}"));
                    Assert.Equal(info, modem.Receive(info.Length));

                    // the module sends a DP: it is shown by the schema's name and acknowledged
                    modem.Send(Frame(0x09, SwitchOn));
                    // Data is null for a frame that was not parsed, hence the null-conditional
                    // access.
                    NBFrameMsg msg = Shown(m => m.Data?.CMD[0] == 0x09);
                    Assert.Contains("name: switch", msg.msg);
                    Assert.Equal(MsgType.Default, msg.msgType);
                    // The acknowledgement is command 0x09 with empty data, which is 7 bytes.
                    Assert.Equal(Frame(0x09), modem.Receive(7));
                }
                finally
                {
                    Close();
                }
            }
        }

        [Fact]
        public void McuSideReportsRealTimeAndRecordDataPointsWithTheirCommands()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    NBMcuBLL bll = StartMcu(modem, new NBMcuModel { Pid = Schema.Pro_Key, ProVer = "1.0.0" });

                    bll.ReportCmd(SwitchOn, DpDataType.Normal, 0, "");
                    // A normal report goes out as 0x05 with the DP bytes unchanged, 12 bytes in
                    // all.
                    Assert.Equal(Frame(0x05, SwitchOn), modem.Receive(12));

                    // a record report goes as 0x08, the DP after seven zero bytes
                    bll.ReportCmd(SwitchOn, DpDataType.Record, 0, "");
                    // 7 zero bytes plus the 5 DP bytes give 12 data bytes, so the frame is 19
                    // bytes.
                    byte[] record = Frame(0x08, new byte[7].Concat(SwitchOn).ToArray());
                    Assert.Equal(record, modem.Receive(record.Length));
                }
                finally
                {
                    Close();
                }
            }
        }

        [Fact]
        public void McuSideRefusesHeartbeatIntervalThatIsNoNumber()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    // "6o" ends in the letter o, not zero, so it does not parse as a number.
                    var model = new NBMcuModel { Pid = Schema.Pro_Key, ProVer = "1.0.0", HeartbeatInterval = "6o" };
                    NBMcuBLL bll = StartMcu(modem, model);

                    bll.SetHeartbeatInterval();
                    // A refusal shows a notice within a second and writes nothing to the port
                    // within 300 ms.
                    Assert.True(notices.TryTake(out _, 1000));
                    Assert.Empty(modem.Receive(1, 300));

                    model.HeartbeatInterval = "60";
                    bll.SetHeartbeatInterval();
                    // A valid interval is sent as command 0xB3 with 60 as bytes from Int32toByte.
                    byte[] frame = Frame(0xB3, Function.Int32toByte(60));
                    Assert.Equal(frame, modem.Receive(frame.Length));
                }
                finally
                {
                    Close();
                }
            }
        }

        [Fact]
        public void McuSideFlagsDataPointWhoseValueDoesNotFitItsTypeAndUnknownCommands()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    StartMcu(modem, new NBMcuModel { Pid = Schema.Pro_Key, ProVer = "1.0.0" });

                    // DP 2 is a value: one byte where four belong
                    modem.Send(Frame(0x09, 0x02, 0x02, 0x00, 0x01, 0x05));
                    // The frame carries DP 2 with type 2, length 1 and value 5, which does not fit
                    // a value type.
                    NBFrameMsg msg = Shown(m => m.Data?.CMD[0] == 0x09);
                    Assert.Equal(MsgType.Error, msg.msgType);
                    // the module still gets its acknowledgement
                    Assert.Equal(Frame(0x09), modem.Receive(7));

                    modem.Send(Frame(0x77, 0x01));
                    msg = Shown(m => m.Data?.CMD[0] == 0x77);
                    Assert.Equal(MsgType.Error, msg.msgType);
                    // The unknown command 0x77 is shown as an error and gets no reply within 700
                    // ms.
                    Assert.Empty(modem.Receive(1, 700));
                }
                finally
                {
                    Close();
                }
            }
        }

        [Fact]
        public void ModuleSideAnswersProductInformationWithNetStatusAndAcknowledgesReports()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    NBCloudBLL bll = StartCloud(modem);

                    // The test answers the module's product query as the MCU would, and the module
                    // shows the PID and version it read.
                    modem.Send(Frame(0x01, Encoding.UTF8.GetBytes("{\"p\":\"nbpid123\",\"v\":\"1.0.0\"}")));
                    NBFrameMsg msg = Shown(m => m.state == DataState.Receive && m.Data?.CMD[0] == 0x01);
                    Assert.Contains("PID:nbpid123,Version:1.0.0", msg.msg);
                    // then the net status chosen on the page
                    Assert.Equal(Frame(0x02, 0x04), modem.Receive(8));
                    // IsCanFunc is true once the product info has been answered and the net status
                    // sent.
                    Assert.True(bll.DataModel.IsCanFunc);

                    modem.Send(Frame(0x05, SwitchOn));
                    msg = Shown(m => m.state == DataState.Receive && m.Data?.CMD[0] == 0x05);
                    Assert.Contains("name: switch", msg.msg);
                    // The module acknowledges the MCU's report with command 0x05 and the single
                    // byte 0x00.
                    Assert.Equal(Frame(0x05, 0x00), modem.Receive(8));

                    // the module sends a DP to the MCU
                    bll.SendDpInfo(SwitchOn, "");
                    // With an empty sub id, the DP goes to the MCU as 0x09 with its bytes
                    // unchanged.
                    Assert.Equal(Frame(0x09, SwitchOn), modem.Receive(12));
                }
                finally
                {
                    Close();
                }
            }
        }

        [Fact]
        public void ModuleSideWarnsOfBadChecksumAndRefusesBadHeartbeatInterval()
        {
            using (var modem = new NullModem())
            {
                try
                {
                    StartCloud(modem);

                    byte[] bad = Frame(0x05, SwitchOn);
                    // Changing the last byte, the sum, makes the checksum fail even when it wraps
                    // from 0xFF to 0x00.
                    bad[bad.Length - 1]++;
                    modem.Send(bad);
                    // A frame that failed its checksum is shown with neither Data nor bareData.
                    NBFrameMsg msg = Shown(m => m.Data == null && m.bareData == null);
                    Assert.Equal(MsgType.Waring, msg.msgType);
                    Assert.Contains("Checksum", msg.msg);
                    // a frame that fails its checksum is not acknowledged
                    Assert.Empty(modem.Receive(1, 700));

                    // Three data bytes (00 00 3C) get a warning and the answer 0x00.
                    modem.Send(Frame(0xB3, 0x00, 0x00, 0x3C));
                    msg = Shown(m => m.state == DataState.Receive && m.Data?.CMD[0] == 0xB3);
                    Assert.Equal(MsgType.Waring, msg.msgType);
                    Assert.Equal(Frame(0xB3, 0x00), modem.Receive(8));

                    modem.Send(Frame(0xB3, 0x00, 0x00, 0x00, 0x3C));
                    // Four data bytes, 00 00 00 3C (3C is 60), get the answer 0x01.
                    Assert.Equal(Frame(0xB3, 0x01), modem.Receive(8));
                }
                finally
                {
                    Close();
                }
            }
        }
    }
}
