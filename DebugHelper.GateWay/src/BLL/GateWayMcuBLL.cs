/*
 * Runs the host side of a serial conversation with a gateway module. Frames that match
 * frame_pattern arrive through DataRecieved and are logged, then DataAnalysis dispatches each one
 * on its command byte to a handler. The handler shows a localized message and, for most commands,
 * writes a reply with the same command byte through gatewayMcuSever. Public methods start requests
 * from the UI, and results go back to the view through MvvmLight Messenger tokens such as
 * "GateWayMCUShowMsg" and comma-separated "key,value" strings on "GateWayMcuShowString". Shared
 * state includes DataModel, the one-byte Ver used as reply version, the upgrade caches and files,
 * IssuceStr and CanDeleteSubID; DataModel must be assigned before frames arrive, since many
 * handlers read it.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.GateWay.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.GateWay.BLL
{
    /// <summary>
    /// Keeps per-session settings in public properties that the UI sets and the handlers read: work
    /// mode, LED and reset-key pins, capability and connection-type values for the product-info
    /// reply, and the value returned to sub-device heartbeats.
    /// </summary>
    public class GateWayMcuBLL : BaseDataBLL
    {
        #region 变量
        //串口类
        public GateWayMcuSever gatewayMcuSever;
        //数据类
        public GateWayMcuModel DataModel;
        //串口数据包格式
        private readonly GateWayFrame frame_pattern = new GateWayFrame()
        {
            Header = new byte[] { 0x55, 0xaa }
        };

        public DpModel dpmodel;

        public string Pid { get; set; }
        public string ProVer_Cur { get; set; }
        public string ProVer_Upgrade { get; set; }
        /// <summary>
        /// LED_Port, LED_Pin, ResetKey_Port and ResetKey_Pin are read only in SetModuleWorkStatus,
        /// and only when the work mode takes its custom branch.
        /// </summary>
        public byte LED_Port { get; set; }
        public byte LED_Pin { get; set; }
        public byte ResetKey_Port { get; set; }
        public byte ResetKey_Pin { get; set; }
        /// <summary>
        /// Chooses between the two payloads of the 0x02 reply; any value other than MCUandModule
        /// takes the custom branch.
        /// </summary>
        public ModuleWorkModel gatewayModuleWorkModel { get; set; }
        /// <summary>
        /// capset and gateWayNetConnectType go into the product-info reply for command 0x01 as
        /// Capability and Mode.
        /// </summary>
        public int capset { get; set; }
        public int gateWayNetConnectType { get; set; }
        /// <summary>
        /// Value put in the heartbeat reply for command 0x0a, for every sub-device that is found
        /// and not offline.
        /// </summary>
        public int returnHeartBeats { get; set; }
        #endregion

        #region 构造函数
        public GateWayMcuBLL()
        {
            // Start hooks incoming frames only when this server's ConnectEntity reports open, so
            // the port is opened elsewhere before Start is called.
            gatewayMcuSever = new GateWayMcuSever();
            // rootDir holds the received upgrade images; both upgrade-start handlers build
            // timestamped .bin paths under it, so it has to exist before the first packet is
            // written.
            rootDir = Path.Combine(CommonPara.CalrebexDebugPath, "Wi-Fi", "Gateway");
            if (!Directory.Exists(rootDir)) Directory.CreateDirectory(rootDir);
        }
        #endregion

        #region 服务开关

        //开启服务
        public void Start()
        {
            // With no server or a closed port nothing is registered and no frame reaches
            // DataRecieved, so Start has to run again once the port is open.
            if (gatewayMcuSever != null && gatewayMcuSever.ConnectEntity.IsOpen)
            {
                // Every frame matched against frame_pattern goes to DataRecieved, which is the
                // only entry into the dispatch below.
                gatewayMcuSever.FrameHandler.RegisterFrameReceivedHandler(frame_pattern, DataRecieved);
            }
        }

        //关闭服务
        public void Stop()
        {
            // Only asks the port owner, through the messenger, to close SerialPortName; the frame
            // handler registered in Start is not removed here.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }
        #endregion

        #region data recieved
        private void DataRecieved(object sender, GateWayFrame frame)
        {
            try
            {
                // Header and data are joined for the log line only; the handlers read the frame
                // object itself.
                byte[] buffer = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Header | FrameFieldType.Data).ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(buffer));
                // An exception from any handler, such as a payload indexed past its end or
                // malformed JSON, lands in the catch below and ends processing of that frame.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                // The full exception is logged and only its message is shown to the user; it is
                // not rethrown.
                CommonPara.Log.Error(CommonPara.DebugMcuName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }
        #endregion

        #region 统一处理并发送数据
        /// <summary>
        /// Starts as one zero byte; it is passed as the version argument of almost every send in
        /// this class, while GetProductionMessage echoes the version of the frame it answers
        /// instead.
        /// </summary>
        public byte[] Ver = new byte[1];
        /// <summary>
        /// Private and never reassigned here, so frames with version byte 0x01 are dispatched only
        /// when their command is 0x01.
        /// </summary>
        private byte otherCmd = 0x01;
        public void DataAnalysis(GateWayFrame frame)
        {
            // Example: version 0x01 with command 0x0b is shown as a plain received frame and
            // returns with no reply; version 0x01 with command 0x01 falls through to
            // GetProductionMessage, whose reply then includes Pid.
            if (frame.Version[0] == otherCmd && frame.CMD[0] != 0x01)
            {
                var vm = new GateWayFrameMsg()
                {
                    Data = frame,
                    msg = SingletonInfo.GetInstance().globalresdic["ModuleReceived"].ToString(),
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp()
                };
                Messenger.Default.Send(vm, "GateWayMCUShowMsg");
                return;
            }
            // Commands 0x04 and 0x05 share one reply handler; codes not listed, such as 0x0d or
            // 0x24 to 0x28, go to DefaultFrame, which only shows the frame.
            switch (frame.CMD[0])
            {
                #region 网关功能
                case 0x01:
                    GetProductionMessage(frame);
                    break;
                #endregion

                #region 控制功能
                case 0x02:
                    SetModuleWorkStatus(frame);
                    break;
                case 0x03:
                    ReportDevicesNetStatus(frame);
                    break;
                case 0x04:
                    ResetWifiModule_Reply(frame);
                    break;
                case 0x05:
                    ResetWifiModule_Reply(frame);
                    break;
                #endregion

                #region 配网管理
                case 0x06:
                    AllowDevicesEnterNet(frame);
                    break;
                case 0x07:
                    CloseDevicesEnterNet(frame);
                    break;
                case 0x08:
                    AddSubdevices_Reply(frame);
                    break;
                case 0x09:
                    DeleteSubdevices(frame);
                    break;
                case 0x0a:
                    BeatsCheck(frame);
                    break;
                case 0x0b:
                    GetSubDevicesStatus(frame);
                    break;
                case 0x0c:
                    CmdIssued(frame);
                    break;
                case 0x0e:
                    GroupAddSubDevices(frame);
                    break;
                case 0x0f:
                    GroupDeleteSubDevices(frame);
                    break;
                case 0x10:
                    GetSystemTime_Reply(frame);
                    break;
                case 0x11:
                    GetLocalTime_Reply(frame);
                    break;
                case 0x12:
                    BatchAddSubDevices_Reply(frame);
                    break;
                case 0x13:
                    RetAddSubDevicesResult(frame);
                    break;
                case 0x14:
                    ControlGroupCmdIssuid(frame);
                    break;
                case 0x15:
                    WifiFunctionTest_Reply(frame);
                    break;
                case 0x16:
                    GetWIFIStatus_Reply(frame);
                    break;
                case 0x17:
                    RestoreModule_Reply(frame);
                    break;
                case 0x18:
                    ReportRemovalStatus(frame);
                    break;
                case 0x19:
                    LocalDeleteSubDevices_Reply(frame);
                    break;
                case 0x1a:
                    LocalAllowOrForbidAddSubDevices_Reply(frame);
                    break;
                case 0x1b:
                    GetModuleMemory_Reply(frame);
                    break;
                case 0x1c:
                    GetSubDevicesList_Reply(frame);
                    break;
                #endregion

                #region 升级功能
                case 0x1d:
                    MCUStartUpgrade(frame);
                    break;
                case 0x1e:
                    MCUSendUpgradePackets(frame);
                    break;
                case 0x1f:
                    SubDevicesStartUpgrade(frame);
                    break;
                case 0x20:
                    SubDevicesSendUpgradePackets(frame);
                    break;
                case 0x21:
                    GetSubDevicesVersion(frame);
                    break;
                #endregion

                #region 数据点同步
                case 0x22:
                    ControlGroupIssuanceWithSubid(frame);
                    break;
                #endregion

                #region 串口工厂测试
                case 0x23:
                    RecvPortConfNet(frame);
                    break;
                #endregion
                case 0x29:
                    RecvQueryDpStatus(frame);
                    break;
                case 0x2a:
                    RecvUpdateSubDevNetStatus(frame);
                    break;
                case 0x2b:
                    RecvGetMac(frame);
                    break;
                case 0x2c:
                    RecvRecordDpReport(frame);
                    break;
                case 0x80:
                    GetNetMessageReply_Sigmesh(frame);
                    break;
                case 0x81:
                    ApplicationNodeReply_Sigmesh(frame);
                    break;
                case 0x82:
                    SynchronizationNewSubDevices_Sigmesh(frame);
                    break;
                case 0x83:
                    AddSubdevicesReply_Sigmesh(frame);
                    break;
                case 0x84:
                    GetSourcesNodesReply_Sigmesh(frame);
                    break;
                case 0x85:
                    GetDevKeyReply_Sigmesh(frame);
                    break;
                default:
                    DefaultFrame(frame);
                    break;
            }
        }
        #endregion

        #region GateWayCmd
        #region 01
        /// <summary>
        /// Answers command 0x01 with JSON text built from this object's settings and DataModel.
        /// </summary>
        private void GetProductionMessage(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message4"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            // SubType reads DataModel.SubDevType.Key, so DataModel must be set before this command
            // arrives.
            GatewayPrdInfo prdInfo = new GatewayPrdInfo()
            {
                Ver = ProVer_Cur,
                Mode = gateWayNetConnectType,
                Capability = capset,
                SubType = (int)DataModel.SubDevType.Key,
            };
            string str = string.Empty;
            // Version 0x00 frames get the text from GetRemoveNullJosnStr with Pid never assigned;
            // every other version also carries Pid.
            if (frame.Version[0] == 0x00)
            {
                str = GetRemoveNullJosnStr(prdInfo);
            }
            else
            {
                // With cap_GatewayWithDP the selected gateway product key is sent, otherwise
                // NoDpPid; a null choice becomes an empty string so the field is serialised as ""
                // instead of null.
                prdInfo.Pid = DataModel.cap_GatewayWithDP ? DataModel.curGatewayProkey : DataModel.NoDpPid;
                if (prdInfo.Pid == null) prdInfo.Pid = "";
                str = JsonConvert.SerializeObject(prdInfo);
            }
            // Passes frame.Version instead of Ver, so the reply carries whatever version the query
            // came with.
            gatewayMcuSever.SendData((byte)0x01, str, out BaseRsp data, frame.Version);
        }
        #endregion

        #region 02
        /// <summary>
        /// Handles command 0x02 from the module by showing it and replying according to
        /// gatewayModuleWorkModel.
        /// </summary>
        private void SetModuleWorkStatus(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_SetModelWorkStatus"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            // MCUandModule replies with an empty payload; custom mode sends the LED and reset-key
            // port/pin as 4 bytes in that order.
            if (gatewayModuleWorkModel == ModuleWorkModel.MCUandModule)
            {
                //快速启动模式
                gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x02, null, out BaseRsp data1, Ver);
            }
            else
            {
                //自定义模式
                gatewayMcuSever.SendData((byte)0x02, new[] { LED_Port, LED_Pin, ResetKey_Port, ResetKey_Pin }, out BaseRsp data1, Ver);
            }
        }
        #endregion

        #region 03
        /// <summary>
        /// Status byte 0x00 to 0x05 selects one of six localized texts; any other value is shown as
        /// its decimal number, e.g. 0x07 gives "7".
        /// </summary>
        private void ReportDevicesNetStatus(GateWayFrame frame)
        {
            string str = frame.Data[0].ToString();
            if (frame.Data[0] == 0x00)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus1"].ToString();
            else if (frame.Data[0] == 0x01)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus2"].ToString();
            else if (frame.Data[0] == 0x02)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus3"].ToString();
            else if (frame.Data[0] == 0x03)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus4"].ToString();
            else if (frame.Data[0] == 0x04)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus5"].ToString();
            else if (frame.Data[0] == 0x05)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus6"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_ReportDevicesNetStatus"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            // The empty 0x03 acknowledgement goes out after the log message and before the UI
            // string update.
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x03, null, out BaseRsp data, Ver);
            // Receivers of "GateWayMcuShowString" get "moduleStatus," followed by the same status
            // text shown in the log.
            Messenger.Default.Send("moduleStatus," + str, "GateWayMcuShowString");
        }
        #endregion

        #region 04
        /// <summary>
        /// Starts a Wi-Fi reset with an empty payload; a 0x04 frame from the module is handled by
        /// ResetWifiModule_Reply.
        /// </summary>
        public void ResetWifiModule()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x04, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 05-01
        public void ResetWifiModule_SmartConfig()
        {
            // new byte[0x01] is a one-byte array holding 0x00, so the payload is a single zero
            // byte, against 0x01 in ResetWifiModule_APConfig.
            gatewayMcuSever.SendData((byte)0x05, new byte[0x01], out BaseRsp data, Ver);
        }
        #endregion

        #region 05-02
        public void ResetWifiModule_APConfig()
        {
            gatewayMcuSever.SendData((byte)0x05, new byte[] { 0x01 }, out BaseRsp data, Ver);
        }
        #endregion

        #region 04&05
        /// <summary>
        /// Shows the same message for commands 0x04 and 0x05 without reading the payload or
        /// replying.
        /// </summary>
        private void ResetWifiModule_Reply(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_ResetWifi"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 06
        /// <summary>
        /// Enables sub-device adding in the UI with "canAddsub,true" before showing and
        /// acknowledging with an empty 0x06 frame; CloseDevicesEnterNet mirrors this with false and
        /// 0x07.
        /// </summary>
        private void AllowDevicesEnterNet(GateWayFrame frame)
        {
            Messenger.Default.Send("canAddsub,true", "GateWayMcuShowString");
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesEnterNet"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x06, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 07
        private void CloseDevicesEnterNet(GateWayFrame frame)
        {
            Messenger.Default.Send("canAddsub,false", "GateWayMcuShowString");
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_CloseDevicesEnterNet"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x07, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 08
        /// <summary>
        /// Builds the add-sub-device request as JSON and ASCII-encodes it; Encoding.ASCII turns any
        /// non-ASCII character in the ids or version into '?'.
        /// </summary>
        public void AddSubdevices(int pktype, string subid, string productID, string subver)
        {
            var ct = new AddSubDevInfo()
            {
                PkType = pktype,
                SubId = subid,
                Pid = productID,
                Ver = subver
            };
            string str = JsonConvert.SerializeObject(ct);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(str);
            gatewayMcuSever.SendData((byte)0x08, sendbuffer, out BaseRsp data, Ver);
        }

        private void AddSubdevices_Reply(GateWayFrame frame)
        {
            // Status byte 0x00 means added and any other value is shown as the failure text; the
            // answer is only displayed, with no reply.
            string str = frame.Data[0] == 0x00 ? SingletonInfo.GetInstance().globalresdic["GateWay_AddDevicesOK"].ToString() : SingletonInfo.GetInstance().globalresdic["GateWay_AddDevicesNO"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_AddDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 09
        /// <summary>
        /// Handles the module's delete request: the payload is read as text, acknowledged with an
        /// empty 0x09 frame, then parsed for SubId.
        /// </summary>
        private void DeleteSubdevices(GateWayFrame frame)
        {
            string str = ConvertByteToString(frame.Data);
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_DeleteDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            // The acknowledgement goes out before parsing, so a payload that fails to parse has
            // already been acknowledged when the exception reaches DataRecieved.
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x09, null, out BaseRsp data, Ver);
            var ct = JsonConvert.DeserializeObject<DelSubDevInfo>(str);
            // Records the sub-device that may now be deleted; a payload of JSON null leaves
            // CanDeleteSubID null.
            CanDeleteSubID = ct?.SubId;
            Messenger.Default.Send("canDeleteSub,true", "GateWayMcuShowString");
        }
        #endregion

        #region 10
        /// <summary>
        /// Replies to a heartbeat only for a sub-device listed in DataModel.subdevicesDPList and
        /// not Offline; every other case is shown or logged with no reply.
        /// </summary>
        private void BeatsCheck(GateWayFrame frame)
        {
            string str = ConvertByteToString(frame.Data);
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_SubdevicesBeats"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Parsed from Encoding.Default text of the whole payload, while the displayed text
            // comes from ConvertByteToString's per-byte decoding.
            var ct = JsonConvert.DeserializeObject<HeartbeatInfo>(Encoding.Default.GetString(frame.Data));
            // A null result or an empty SubId marks the shown message as an error, and nothing is
            // sent.
            if (ct == null || string.IsNullOrEmpty(ct.SubId))
            {
                vm.msgType = MsgType.Error;
                Messenger.Default.Send(vm, "GateWayMCUShowMsg");
                return;
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            var t = DataModel.subdevicesDPList.FirstOrDefault(p => p.subid == ct.SubId);
            if (t == null || t.Status == NetConnectStatus.Offline)
            {
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-心跳检测时，子设备：" + ct.SubId + " 未找到或处于离线状态");
                return;
            }
            Messenger.Default.Send("returnHeartBeats," + ct.SubId, "GateWayMcuShowString");
            // Reply example: SubId "a1" with returnHeartBeats 60 is sent as the ASCII JSON
            // {"SubId":"a1","Value":60}.
            var cmd = new { SubId = ct.SubId, Value = returnHeartBeats };
            string json = JsonConvert.SerializeObject(cmd);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(json);
            gatewayMcuSever.SendData((byte)0x0a, sendbuffer, out BaseRsp data, Ver);
        }
        #endregion

        #region 0b
        /// <summary>
        /// No serial reply is sent here; the request is passed on as an empty string under the
        /// "GateWayMcuReportObjDP" token, and any report is left to its receivers.
        /// </summary>
        private void GetSubDevicesStatus(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_GetStatus"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("", "GateWayMcuReportObjDP");
        }
        #endregion

        #region 0c
        /// <summary>
        /// Holds the detail text of the current DP command; it is reset at the start of each
        /// CmdIssued and filled only through ShowIssuanceDetail.
        /// </summary>
        string IssuceStr = "";
        private void CmdIssued(GateWayFrame frame)
        {
            IssuceStr = "";
            // MvvmLight delivers Send to registered receivers before returning, so a
            // ShowIssuanceDetail call made while handling it is in IssuceStr when the message text
            // is built next; otherwise the detail stays empty.
            Messenger.Default.Send(frame.Data, "GateWayMcuDPUnpack");
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_DPCmdIssuid"].ToString() + "\r\n" + IssuceStr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            // The command is answered with command 0x0d carrying the unchanged payload, the same
            // command used for data-point reports elsewhere in this class.
            gatewayMcuSever.SendData((byte)0x0d, frame.Data, out BaseRsp data, Ver);
        }

        public void ShowIssuanceDetail(string str)
        {
            IssuceStr = str;
        }
        #endregion

        #region 0e/0f
        /// <summary>
        /// Both group handlers answer with the same GroupId and IdList and a RetList holding one 0
        /// per id; e.g. IdList ["a","b"] gives RetList [0,0]. They differ only in command byte and
        /// message key.
        /// </summary>
        private void GroupAddSubDevices(GateWayFrame frame)
        {
            string str = ConvertByteToString(frame.Data);
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GroupAddSubdevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            var ct = JsonConvert.DeserializeObject<DevGroupInfo>(str);
            var ret = new DevGroupInfo();
            ret.GroupId = ct.GroupId;
            ret.IdList = ct.IdList;
            ret.RetList = new List<int>();
            // A payload that parses to null or has no IdList makes this line throw, so no reply is
            // sent and DataRecieved shows the exception.
            ct.IdList.ForEach(p => ret.RetList.Add(0));
            gatewayMcuSever.SendData((byte)0x0e, ret, out BaseRsp data, Ver);
        }

        private void GroupDeleteSubDevices(GateWayFrame frame)
        {
            string str = ConvertByteToString(frame.Data);
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GroupDeleteSubdevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            var ct = JsonConvert.DeserializeObject<DevGroupInfo>(str);
            var ret = new DevGroupInfo();
            ret.GroupId = ct.GroupId;
            ret.IdList = ct.IdList;
            ret.RetList = new List<int>();
            ct.IdList.ForEach(p => ret.RetList.Add(0));
            gatewayMcuSever.SendData((byte)0x0f, ret, out BaseRsp data, Ver);
        }
        #endregion

        #region 10
        /// <summary>
        /// Requests the system time with an empty payload; the 0x10 answer is parsed by
        /// GetSystemTime_Reply.
        /// </summary>
        public void GetSystemTime()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x10, null, out BaseRsp data, Ver);
        }
        private void GetSystemTime_Reply(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Exactly seven bytes are required: a status byte and six time bytes handed to
            // GetTimeStr; any other length is shown as an error and not parsed.
            if (frame.Data.Length != 7)
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["WIFI_SysTimeLen"].ToString();
                vm.msgType = MsgType.Error;
                Messenger.Default.Send(vm, "GateWayMCUShowMsg");
                return;
            }
            string strRet = "", timeStr = "";
            // Status 0x00 is failure; the UI string is still sent, with nothing after "sysTime,".
            if (frame.Data[0] == 0x00)
            {
                //获取失败
                strRet = SingletonInfo.GetInstance().globalresdic["GateWay_GetTimeFail"].ToString();
                vm.msgType = MsgType.Error;
            }
            else
            {
                //获取成功
                strRet = SingletonInfo.GetInstance().globalresdic["GateWay_GetTimeSuccess"].ToString();
                timeStr = GetTimeStr(frame.Data.Skip(1).Take(6).ToArray());
            }
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetSystemTime"].ToString() + " " + strRet + " " + timeStr;
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("sysTime," + timeStr, "GateWayMcuShowString");
        }
        #endregion

        #region 11
        public void GetLocalTime()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x11, null, out BaseRsp data, Ver);
        }
        private void GetLocalTime_Reply(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The local-time answer is one byte longer: a status byte plus seven bytes for
            // GetDateStr, with the same failure handling as the system time.
            if (frame.Data.Length != 8)
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeLen"].ToString();
                vm.msgType = MsgType.Error;
                Messenger.Default.Send(vm, "GateWayMCUShowMsg");
                return;
            }
            string strRet = "", timeStr = "";
            if (frame.Data[0] == 0x00)
            {
                //获取失败
                strRet = SingletonInfo.GetInstance().globalresdic["GateWay_GetTimeFail"].ToString();
                vm.msgType = MsgType.Error;
            }
            else
            {
                //获取成功
                strRet = SingletonInfo.GetInstance().globalresdic["GateWay_GetTimeSuccess"].ToString();
                timeStr = GetDateStr(frame.Data.Skip(1).Take(7).ToArray());
            }
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetLocalTime"].ToString() + " " + strRet + " " + timeStr;
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("LocalTime," + timeStr, "GateWayMcuShowString");
        }
        #endregion

        #region 12
        /// <summary>
        /// Same ASCII JSON encoding as AddSubdevices; the 0x12 answer only says whether the list
        /// was accepted, and the per-id lists of command 0x13 are handled by
        /// RetAddSubDevicesResult.
        /// </summary>
        public void BatchAddSubDevices(string productionID, List<string> cidsList, string subver)
        {
            var ct = new BatchAddSubDevInfo()
            {
                Pid = productionID,
                IdList = cidsList,
                Version = subver
            };
            string str = JsonConvert.SerializeObject(ct);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(str);
            gatewayMcuSever.SendData((byte)0x12, sendbuffer, out BaseRsp data, Ver);
        }
        private void BatchAddSubDevices_Reply(GateWayFrame frame)
        {
            string str = frame.Data[0] == 0x00 ? SingletonInfo.GetInstance().globalresdic["GateWay_DataAcceptOK"].ToString() : SingletonInfo.GetInstance().globalresdic["GateWay_DataAcceptNO"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_BatchAddSubDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 13
        private void RetAddSubDevicesResult(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_AddDevicesResult"].ToString() + " " + ConvertByteToString(frame.Data),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            var ct = JsonConvert.DeserializeObject<DevGroupInfo>(Encoding.Default.GetString(frame.Data));
            // Rejects the result unless both lists exist, IdList is not empty and the counts
            // match; a rejected frame is shown as an error and not acknowledged.
            if (ct == null || ct.IdList == null || ct.RetList == null || ct.IdList.Count <= 0 || ct.IdList.Count != ct.RetList.Count)
            {
                vm.msgType = MsgType.Error;
                Messenger.Default.Send(vm, "GateWayMCUShowMsg");
                return;
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x13, null, out BaseRsp data, Ver);
            // The parsed result is forwarded on "AddSubDevResultMsg" only when at least one
            // RetList entry is 0; e.g. RetList [1,0] is forwarded, [1,1] is not.
            if (ct.RetList.FindIndex(p => p == 0) != -1)
            {
                Messenger.Default.Send(ct, "AddSubDevResultMsg");
            }
        }
        #endregion

        #region 14
        /// <summary>
        /// Shows the group control payload as text and acknowledges with an empty 0x14 frame; the
        /// data points are not applied here.
        /// </summary>
        private void ControlGroupCmdIssuid(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_ControlGroupIssuance"].ToString() + " " + ConvertByteToString(frame.Data),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x14, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 15
        public void WifiFunctionTest()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x15, null, out BaseRsp data, Ver);
        }
        private void WifiFunctionTest_Reply(GateWayFrame frame)
        {
            string str = "";
            // Data[0] 0x01 shows Data[1] as an unsigned decimal RSSI, e.g. 0xC8 gives "RSSI:200";
            // otherwise Data[1] 0x00 picks the first failure text and any other value the second.
            // At least two bytes are read either way.
            if (frame.Data[0] == 0x01)
            {
                str = "RSSI:" + frame.Data[1].ToString();
            }
            else
            {
                str = frame.Data[1] == 0x00 ? SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOSSID"].ToString() : SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOKEY"].ToString();
            }
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTest"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("WifiSSID," + str, "GateWayMcuShowString");
        }
        #endregion

        #region 16
        public void GetWIFIStatus()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x16, null, out BaseRsp data, Ver);
        }

        /// <summary>
        /// Uses the same texts as ReportDevicesNetStatus but maps only 0x00 to 0x04, so 0x05 and
        /// above are shown as their number; no reply is sent.
        /// </summary>
        private void GetWIFIStatus_Reply(GateWayFrame frame)
        {
            string str = frame.Data[0].ToString();
            if (frame.Data[0] == 0x00)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus1"].ToString();
            else if (frame.Data[0] == 0x01)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus2"].ToString();
            else if (frame.Data[0] == 0x02)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus3"].ToString();
            else if (frame.Data[0] == 0x03)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus4"].ToString();
            else if (frame.Data[0] == 0x04)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus5"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetWIFIStatus"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("WifiStatus," + str, "GateWayMcuShowString");
        }
        #endregion

        #region 17
        public void RestoreModule()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x17, null, out BaseRsp data, Ver);
        }
        private void RestoreModule_Reply(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_RestoreModule"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 18
        /// <summary>
        /// Status 0x00 to 0x03 pick localized texts; only 0x00 and 0x03 also tell the UI to clear
        /// its sub-device list.
        /// </summary>
        private void ReportRemovalStatus(GateWayFrame frame)
        {
            string str = frame.Data[0].ToString();
            if (frame.Data[0] == 0x00)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_ReportRemovalStatus1"].ToString();
            else if (frame.Data[0] == 0x01)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_ReportRemovalStatus2"].ToString();
            else if (frame.Data[0] == 0x02)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_ReportRemovalStatus3"].ToString();
            else if (frame.Data[0] == 0x03)
                str = SingletonInfo.GetInstance().globalresdic["GateWay_ReportRemovalStatus4"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_ReportRemovalStatus"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            if (frame.Data[0] == 0x00 || frame.Data[0] == 0x03)
            {
                Messenger.Default.Send("ClearAllSubDev,", "GateWayMcuShowString");
            }
        }
        #endregion

        #region 19
        /// <summary>
        /// Set both when the user requests a local delete and when the module sends command 0x09.
        /// </summary>
        public string CanDeleteSubID { get; set; }
        /// <summary>
        /// Records the id in CanDeleteSubID, then sends {"SubId":...} as ASCII JSON under 0x19.
        /// </summary>
        public void LocalDeleteSubDevices(string subid)
        {
            CanDeleteSubID = subid;
            var ce = new { SubId = subid };
            string str = JsonConvert.SerializeObject(ce);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(str);
            gatewayMcuSever.SendData((byte)0x19, sendbuffer, out BaseRsp data, Ver);
        }
        private void LocalDeleteSubDevices_Reply(GateWayFrame frame)
        {
            // ret starts as "false", so any status other than 0x00 leaves deleting disabled in the
            // UI; values above 0x01 are shown as their number.
            string str = frame.Data[0].ToString(), ret = "false";
            if (frame.Data[0] == 0x00)
            {
                str = SingletonInfo.GetInstance().globalresdic["GateWay_LocalDeleteDevicesOK"].ToString();
                ret = "true";
            }
            else if (frame.Data[0] == 0x01)
            {
                str = SingletonInfo.GetInstance().globalresdic["GateWay_LocalDeleteDevicesNO"].ToString();
                ret = "false";
            }
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_LocalDeleteDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("canDeleteSub," + ret, "GateWayMcuShowString");
        }
        #endregion

        #region 1a
        public void LocalAllowOrForbidAddSubDevices(bool iscan, int times)
        {
            // The payload is three bytes: the allow flag, then the low 16 bits of times, high byte
            // first.
            byte iscanbyte = iscan ? (byte)0x01 : (byte)0x00;
            // Example on a little-endian host: times 300 (0x012C) gives GetBytes [2C,01,00,00],
            // Take(2) [2C,01], reversed [01,2C]; values above 65535 lose their upper bits.
            byte[] timebytes = BitConverter.IsLittleEndian ? BitConverter.GetBytes(times).Take(2).Reverse().ToArray() : BitConverter.GetBytes(times).Take(2).ToArray();
            gatewayMcuSever.SendData((byte)0x1a, new[] { iscanbyte, timebytes[0], timebytes[1] }, out BaseRsp data, Ver);
        }
        /// <summary>
        /// Status 0x00 enables adding in the UI and 0x01 disables it; other statuses change nothing
        /// and are shown as numbers.
        /// </summary>
        private void LocalAllowOrForbidAddSubDevices_Reply(GateWayFrame frame)
        {
            string str = frame.Data[0].ToString();
            if (frame.Data[0] == 0x00)
            {
                str = SingletonInfo.GetInstance().globalresdic["GateWay_LocalDeleteDevicesOK"].ToString();
                Messenger.Default.Send("canAddsub,true", "GateWayMcuShowString");
            }
            else if (frame.Data[0] == 0x01)
            {
                str = SingletonInfo.GetInstance().globalresdic["GateWay_LocalDeleteDevicesNO"].ToString();
                Messenger.Default.Send("canAddsub,false", "GateWayMcuShowString");
            }
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_AllowOrCloseAddSubDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 1b
        public void GetModuleMemory()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x1b, null, out BaseRsp data, Ver);
        }
        private void GetModuleMemory_Reply(GateWayFrame frame)
        {
            int data = 0;
            // Reads the payload high byte first into an int; e.g. [00,01,00,00] gives 65536, and
            // an empty payload gives 0.
            for (int i = 0; i < frame.Data.Length; i++)
            {
                data |= (frame.Data[frame.Data.Length - i - 1] << (8 * i));
            }
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetModuleMemory"].ToString() + " " + data + "byte",
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            Messenger.Default.Send("FreeMemory," + data + "byte", "GateWayMcuShowString");
        }
        #endregion

        #region 1c
        // 获取当前配网表中子设备ID
        public void GetSubDevicesList()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x1c, null, out BaseRsp data, Ver);
        }
        private void GetSubDevicesList_Reply(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetSubDevicesList"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Bit 7 of Data[0] is set while more packets follow, shown as IsEnd: False; the low
            // seven bits are the packet number.
            vm.msg += "\r\n" + ((frame.Data[0] & 0x80) == 0x80 ? "IsEnd: False" : "IsEnd: True");
            // Shifting left into a byte drops bit 7 and shifting back restores the rest: 0x83
            // becomes 0x06, then 0x03.
            vm.msg += ", PackageNo: " + (((byte)(frame.Data[0] << 1)) >> 1);
            vm.msg += ", SubDevNum: " + frame.Data[1];
            List<string> strs = new List<string>();
            // Ids follow from index 2 as length-prefixed strings, with i jumping past each prefix
            // and its bytes; e.g. [00,02,02,'a','b',01,'c'] yields "ab" and "c".
            for (int i = 2, j = 0; j < frame.Data[1]; j++)
            {
                strs.Add(Encoding.Default.GetString(frame.Data.Skip(i + 1).Take(frame.Data[i]).ToArray()));
                i = i + 1 + frame.Data[i];
            }
            // The "curSubList," UI string joins ids with ';' and is sent only when at least one id
            // was read.
            if (strs.Count > 0)
            {
                Messenger.Default.Send("curSubList," + string.Join(";", strs), "GateWayMcuShowString");
                vm.msg = vm.msg + ", SubId: " + string.Join(", ", strs);
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 1d
        /// <summary>
        /// 升级开始
        /// </summary>
        private void MCUStartUpgrade(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUStartUpgrade"].ToString();
            // The first four payload bytes, converted by Function.BytetoIn32, are the image size;
            // it is stored as text in DataModel.MainFileSize and later compared with each packet's
            // offset.
            int findex = Function.BytetoIn32(frame.Data.Take(4).ToArray());
            vm.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["GateWay_UpgradeFileSize"].ToString() + ": " + findex;
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            DataModel.MainFileSize = findex.ToString();
            // Resets the cache count and picks a new timestamped file name; the file itself is
            // created by the first packet in MCUSendUpgradePackets.
            mainUpgradeIndex = 0;
            mainUpgradeFile = Path.Combine(rootDir, "MCU_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");
            // The reply carries the one-byte packet-size code for the size chosen in
            // DataModel.MainUpgradeEveryLen.
            gatewayMcuSever.SendData((byte)0x1d, GetTransLenType(DataModel.MainUpgradeEveryLen.Key), out BaseRsp data, Ver);
        }
        /// <summary>
        /// Maps the chosen packet size to the wire code the module side reads: 512 gives 0x01,
        /// 1024 gives 0x02, 128 gives 0x03. 256 sends 0x00.
        /// </summary>
        private byte GetTransLenType(GetPackageSize type)
        {
            switch (type)
            {
                case GetPackageSize.Byte1024:
                    return 0x02;
                case GetPackageSize.Byte512:
                    return 0x01;
                case GetPackageSize.Byte128:
                    return 0x03;
                default:
                    return 0x00;
            }
        }
        #endregion

        #region 1e
        /// <summary>
        /// Number of bytes held in mainFileByte or subFileByte that have not yet been appended to
        /// the file.
        /// </summary>
        int mainUpgradeIndex = 0, subUpgradeIndex = 0;
        /// <summary>
        /// rootDir is fixed in the constructor; the two file paths are replaced at each upgrade
        /// start.
        /// </summary>
        string rootDir, mainUpgradeFile, subUpgradeFile;
        /// <summary>
        /// Caches of FileCacheLen bytes, allocated when the first packet creates the file.
        /// </summary>
        byte[] mainFileByte, subFileByte;
        /// <summary>
        /// MCU升级数据包传输
        /// </summary>
        private void MCUSendUpgradePackets(GateWayFrame frame)
        {
            // Payload layout: four offset bytes, then image data, so the data length is
            // Data.Length - 4.
            int findex = Function.BytetoIn32(frame.Data.Take(4).ToArray());
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUUpgradePackSend"].ToString();
            vm.msg += "\r\nOffset: " + findex + ", DataLen: " + (frame.Data.Length - 4);
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            // The first packet of an upgrade finds no file yet, so it is written straight to a new
            // file and a fresh cache is allocated; later packets are cached and appended in
            // blocks.
            if (File.Exists(mainUpgradeFile))
            {
                // A block is appended when the cache plus this packet would reach FileCacheLen, or
                // when the frame's DataLength bytes read 00 04. Traced with a cache of 1024 bytes
                // and 256-byte packets: packets two to four are cached (256, 512, 768), and the
                // fifth gives 768+256=1024, so 768 cached bytes and 256 new ones are appended.
                if (mainUpgradeIndex + frame.Data.Length - 4 >= FileCacheLen || (frame.DataLength[0] == 0x00 && frame.DataLength[1] == 0x04))
                {
                    using (BinaryWriter bw = new BinaryWriter(File.Open(mainUpgradeFile, FileMode.Append)))
                    {
                        // Cached bytes are written before the new packet so the file keeps packet
                        // order.
                        if(mainUpgradeIndex > 0) bw.Write(mainFileByte, 0, mainUpgradeIndex);
                        bw.Write(frame.Data, 4, frame.Data.Length - 4);
                        bw.Flush();
                        bw.Close();
                    }
                    mainUpgradeIndex = 0;
                }
                else
                {
                    // Reached only when the sum stays below FileCacheLen, so the copy fits in
                    // mainFileByte.
                    Array.Copy(frame.Data, 4, mainFileByte, mainUpgradeIndex, frame.Data.Length - 4);
                    mainUpgradeIndex = mainUpgradeIndex + frame.Data.Length - 4;
                }
            }
            else
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(mainUpgradeFile, FileMode.Create)))
                {
                    bw.Write(frame.Data, 4, frame.Data.Length - 4);
                    bw.Flush();
                    bw.Close();
                }
                mainFileByte = null;
                mainFileByte = new byte[FileCacheLen];
                mainUpgradeIndex = 0;
            }

            // Completion is judged by the offset reaching the size from MCUStartUpgrade; cached
            // bytes reach disk only when the cache fills or a frame with DataLength 00 04 arrives,
            // which can come after this message.
            if (findex >= int.Parse(DataModel.MainFileSize))
            {
                Messenger.Default.Send(new GateWayFrameMsg() { msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUUpgradeFinish"].ToString(), state = DataState.Receive, timestamp = Function.Gettimestamp() }, "GateWayMCUShowMsg");
                // The upgrade version becomes current, so the next product-information reply
                // reports it through ProVer_Cur.
                DataModel.ProVer = DataModel.ProVer_Upagde;
                ProVer_Cur = DataModel.ProVer;
            }
            // Every packet is acknowledged with an empty 0x1e frame, including the one that
            // finishes the image.
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x1e, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 1f
        /// <summary>
        /// 从机开始升级
        /// </summary>
        private void SubDevicesStartUpgrade(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Sub-device payloads start with an id length byte and the id; e.g. id "ab" gives
            // [02,'a','b', four size bytes].
            string sub_id = Encoding.Default.GetString(frame.Data.Skip(1).Take(frame.Data[0]).ToArray());
            int findex = Function.BytetoIn32(frame.Data.Skip(1 + frame.Data[0]).Take(4).ToArray());
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_SubDevicesStartUpgrade"].ToString() + "\r\n";
            vm.msg += SingletonInfo.GetInstance().globalresdic["GateWay_UpgradeFileSize"].ToString() + ": " + findex + ", SubId: " + sub_id;
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            DataModel.SubFileSize = findex.ToString();
            DataModel.UpgradeSubId = sub_id;
            subUpgradeIndex = 0;
            // ToFileNamePart keeps the id usable as part of a file name.
            subUpgradeFile = Path.Combine(rootDir, ToFileNamePart(sub_id) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");
            gatewayMcuSever.SendData((byte)0x1f, GetTransLenType(DataModel.SubUpgradeEveryLen.Key), out BaseRsp data, Ver);
        }

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with '_', e.g. "a/b"
        /// becomes "a_b".
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
        #endregion

        #region 20
        /// <summary>
        /// 从机升级包传输
        /// </summary>
        private void SubDevicesSendUpgradePackets(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Layout: id length n, n id bytes, four offset bytes, then data from 5 + n; for id
            // "abc" data starts at index 8 and is Data.Length - 8 bytes long.
            string sub_id = Encoding.Default.GetString(frame.Data.Skip(1).Take(frame.Data[0]).ToArray());
            int findex = Function.BytetoIn32(frame.Data.Skip(1 + frame.Data[0]).Take(4).ToArray());
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_SubDevicesUpgradePackSend"].ToString();
            vm.msg += "\r\nSubId: " + sub_id;
            vm.msg += ", Offset: " + findex + ", DataLen: " + (frame.Data.Length - 5 - frame.Data[0]);
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            // Same caching scheme as the MCU image, but the cache is flushed when the offset
            // reaches DataModel.SubFileSize instead of on a 00 04 frame, so the last block is
            // written with the final packet. The id in each packet is used for display and the
            // version update only; data goes to subUpgradeFile from the last start.
            if (File.Exists(subUpgradeFile))
            {
                if (subUpgradeIndex + frame.Data.Length - 5 - frame.Data[0] >= FileCacheLen || findex >= int.Parse(DataModel.SubFileSize))
                {
                    using (BinaryWriter bw = new BinaryWriter(File.Open(subUpgradeFile, FileMode.Append)))
                    {
                        if (subUpgradeIndex > 0) bw.Write(subFileByte, 0, subUpgradeIndex);
                        bw.Write(frame.Data, 5 + frame.Data[0], frame.Data.Length - 5 - frame.Data[0]);
                        bw.Flush();
                        bw.Close();
                    }
                    subUpgradeIndex = 0;
                }
                else
                {
                    Array.Copy(frame.Data, 5 + frame.Data[0], subFileByte, subUpgradeIndex, frame.Data.Length - 5 - frame.Data[0]);
                    subUpgradeIndex = subUpgradeIndex + frame.Data.Length - 5 - frame.Data[0];
                }
            }
            else
            {
                using (BinaryWriter bw = new BinaryWriter(File.Open(subUpgradeFile, FileMode.Create)))
                {
                    bw.Write(frame.Data, 5 + frame.Data[0], frame.Data.Length - 5 - frame.Data[0]);
                    bw.Flush();
                    bw.Close();
                }
                subFileByte = null;
                subFileByte = new byte[FileCacheLen];
                subUpgradeIndex = 0;
            }

            // On completion the matching list entry, if any, and DataModel.SubDevVersion take
            // DataModel.SubDevUpgradeVersion.
            if (findex >= int.Parse(DataModel.SubFileSize))
            {
                Messenger.Default.Send(new GateWayFrameMsg() { msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUUpgradeFinish"].ToString(), state = DataState.Receive, timestamp = Function.Gettimestamp() }, "GateWayMCUShowMsg");
                var t = DataModel.subdevicesDPList.FirstOrDefault(p => p.subid == sub_id);
                if (t != null) t.Ver = DataModel.SubDevUpgradeVersion;
                DataModel.SubDevVersion = DataModel.SubDevUpgradeVersion;
            }
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x20, null, out BaseRsp data, Ver);
        }
        #endregion

        #region 21
        /// <summary>
        /// 获取从机版本号
        /// </summary>
        private void GetSubDevicesVersion(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The reply keeps the requested SubId, null if the payload parses to null, and reports
            // DataModel.SubDevVersion, or "1.0.0" when that is empty.
            var ct = JsonConvert.DeserializeObject<SubDevInfo>(Encoding.Default.GetString(frame.Data));
            vm.msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetSubDevicesVer"].ToString() + "\r\n";
            vm.msg += "SubId: " + ct?.SubId;
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            var tos = new SubDevInfo()
            {
                SubId = ct?.SubId,
                Ver = string.IsNullOrEmpty(DataModel.SubDevVersion) ? "1.0.0" : DataModel.SubDevVersion
            };
            gatewayMcuSever.SendData((byte)0x21, tos, out BaseRsp data, Ver);
        }
        #endregion
        #region 22
        /// <summary>
        /// Shows the payload and acknowledges with an empty 0x22 frame.
        /// </summary>
        private void ControlGroupIssuanceWithSubid(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["ControlGroupIssuanceWithSubid"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x22, null, out BaseRsp data, Ver);
        }
        #endregion
        #endregion

        #region BLECmd
        #region 23
        private void RecvPortConfNet(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Starts as an error so every status except 0x00 keeps the error style.
            vm.msgType = MsgType.Error;
            switch (frame.Data[0])
            {
                case 0x00:
                    vm.msg = SingletonInfo.GetInstance().globalresdic["DataReceivedSuc"].ToString();
                    vm.msgType = MsgType.Default;
                    break;
                case 0x01:
                    vm.msg = SingletonInfo.GetInstance().globalresdic["NotInNetwork"].ToString();
                    break;
                case 0x02:
                    vm.msg = SingletonInfo.GetInstance().globalresdic["JsonDataErr"].ToString();
                    break;
                default:
                    vm.msg = SingletonInfo.GetInstance().globalresdic["UnknownErr"].ToString();
                    break;
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 29
        private void RecvQueryDpStatus(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The payload is JSON with SubId and a DpId list; it is shown before any data point is
            // reported.
            var json = JsonConvert.DeserializeObject<SubDevDpStatusInfo>(Encoding.Default.GetString(frame.Data));
            vm.msg += "\r\nSubId: " + json?.SubId + ", DpId: " + string.Join(",", json?.DpId?.ToArray());
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");

            // Reports run on a thread-pool task so the 5 ms pauses between sends do not hold up
            // the frame handler; exceptions inside the task are outside DataRecieved's catch.
            Task.Run(() =>
            {
                var vmsg = new GateWayFrameMsg()
                {
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp()
                };
                // Without the gateway-with-DP capability or a sub-device list there is nothing to
                // report, and one error message is shown.
                if (!DataModel.cap_GatewayWithDP || DataModel.subdevicesDPList == null)
                {
                    vmsg.msg = SingletonInfo.GetInstance().globalresdic["NoDpFuncAndNoDpInfo"].ToString();
                    vmsg.msgType = MsgType.Error;
                    Messenger.Default.Send(vmsg, "GateWayMCUShowMsg");
                    return;
                }

                var dev = DataModel.subdevicesDPList.Find(p => p.subid == json.SubId);
                if (dev == null)
                {
                    vmsg.msg = SingletonInfo.GetInstance().globalresdic["NoDpFuncAndNoDpInfo"].ToString();
                    vmsg.msgType = MsgType.Error;
                    Messenger.Default.Send(vmsg, "GateWayMCUShowMsg");
                    return;
                }

                var idList = new List<int>();
                // Each known DP is sent as its own 0x0d report [id length, id, default DP bytes];
                // unknown ids are collected and shown together at the end. E.g. DpId [1,9] with
                // only DP 1 defined sends one report and shows an error for 9.
                json?.DpId?.ForEach(p =>
                {
                    var t = dev.dpModel.Dp_Data.Find(d => d.Id == p);
                    if (t == null)
                    {
                        idList.Add(p);
                    }
                    else
                    {
                        List<byte> data = new List<byte>();
                        var dp = Encoding.UTF8.GetBytes(json.SubId);
                        data.Add((byte)dp.Length);
                        data.AddRange(dp);
                        data.AddRange(GetDefaultDpInfo(t));
                        gatewayMcuSever.SendData((byte)0x0d, data.ToArray(), out BaseRsp data1, Ver);//调用数据上报接口
                        Thread.Sleep(5);
                    }
                });

                if (idList.Count > 0)
                {
                    vmsg.msg = SingletonInfo.GetInstance().globalresdic["NoDpIdInfo"].ToString() + string.Join(",", idList.ToArray());
                    vmsg.msgType = MsgType.Error;
                    Messenger.Default.Send(vmsg, "GateWayMCUShowMsg");
                }
            });
        }
        #endregion

        #region 2a
        private void RecvUpdateSubDevNetStatus(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Status 0x00 is success; any other value is shown as an error.
            if (frame.Data[0] == 0x00)
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["UpdateSubDevNetStatusSuc"].ToString();
            }
            else
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["UpdateSubDevNetStatusErr"].ToString();
                vm.msgType = MsgType.Error;
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 2b
        private void RecvGetMac(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] != 0x00)
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["GetMacErr"].ToString();
                vm.msgType = MsgType.Error;
            }
            else
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["ModuleMac"].ToString();
                // The six bytes after the status byte are the MAC; the spaces in ByteToHexStr's
                // text are trimmed and replaced by dashes.
                vm.msg += Function.ByteToHexStr(frame.Data.Skip(1).Take(6).ToArray()).Trim().Replace(@" ", "-");
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 2c
        private void RecvRecordDpReport(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Answer to a record report: 0x00 is success and any other value failure; nothing is
            // sent back.
            if (frame.Data[0] != 0x00)
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["ReportFail"].ToString();
                vm.msgType = MsgType.Error;
            }
            else
            {
                vm.msg = SingletonInfo.GetInstance().globalresdic["ReportSuc"].ToString();
            }
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        /// <summary>
        /// Checks ssid, token and pwd in that order and stops at the first empty one with a prompt;
        /// the 0x23 request goes out only when all three are set, and its answer is shown by
        /// RecvPortConfNet.
        /// </summary>
        public void ConfNet(string ssid, string token, string pwd)
        {
            if (string.IsNullOrEmpty(ssid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterSsid"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(token))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterToken"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(pwd))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            var info = new SerialPortConfNetInfo()
            {
                SSID = ssid,
                Password = pwd,
                Token = token
            };
            gatewayMcuSever.SendData((byte)0x23, info, out BaseRsp data, Ver);
        }

        public void GetModuleMac()
        {
            // The 0x2b answer is shown by RecvGetMac.
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x2b, null, out BaseRsp data, Ver);
        }
        public void Update()
        {
            // NotAll sends All=0 with the checked SubIds and updates only those local
            // entries; otherwise it sends All=1 and updates every sub-device.
            var time = new SubDevNetStatusInfo { State = (int)DataModel.NetConnectStatus };
            if (DataModel.SelectedType == SelectType.NotAll)
            {
                time.All = 0;
                time.Cids = new List<string>();
                DataModel.SubDevNetInfoList.Cast<SubDevNetInfoModel>().ToList().ForEach(p =>
                {
                    if (p.IsChecked && !string.IsNullOrEmpty(p.SubId)) time.Cids.Add(p.SubId);
                });
                // With nothing checked an error prompt is shown, and neither local state nor the
                // module is changed.
                if (time.Cids.Count <= 0)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpdateSubDevNetErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Local statuses change before the request is sent, whatever the module later
                // answers under 0x2a.
                DataModel.subdevicesDPList.ForEach(p =>
                {
                    if (time.Cids.FindIndex(id => id == p.subid) != -1)
                    {
                        p.Status = DataModel.NetConnectStatus;
                    }
                });
            }
            else
            {
                time.All = 1;
                DataModel.subdevicesDPList.ForEach(p => p.Status = DataModel.NetConnectStatus);
            }

            // In the All branch Cids is never assigned and stays null when handed to
            // GetRemoveNullJosnStr.
            string str = GetRemoveNullJosnStr(time);
            gatewayMcuSever.SendData((byte)0x2a, str, out BaseRsp data2, Ver);
        }

        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // Normal data points use command 0x0d; every other type uses 0x2c, whose payload has a
            // time header in front.
            byte cmd = dType == DpDataType.Normal ? (byte)0x0d : (byte)0x2c;
            if (data is DPCmdInfo)
            {
                DPCmdInfo info = data as DPCmdInfo;
                // Returns SendData's result; a DPCmdInfo also passes itself as the extra SendData
                // argument.
                return gatewayMcuSever.SendData(cmd, GetReportByte(info.DpCmdBytes, dType, (GatewayDpTimeType)tType, devId), out BaseRsp rsp, Ver, info);
            }
            return gatewayMcuSever.SendData(cmd, GetReportByte(data as byte[], dType, (GatewayDpTimeType)tType, devId), out BaseRsp rsp1, Ver);
        }

        /// <summary>
        /// Builds the 0x2c record payload: one time-type byte, a time field, then the same
        /// id-prefixed DP bytes as a normal report.
        /// </summary>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType, GatewayDpTimeType tType, string id)
        {
            if (dType == DpDataType.Normal)
            {
                return GetDpBytes(bytes, id);
            }
            List<byte> data = new List<byte>();
            // NoTime sends 0x00 and six zero bytes, LocalTime 0x01 with GetTimeByte of local time,
            // GreenTime 0x02 with GetTimeByte of UTC; every other value takes the 0x03 branch.
            if (tType == GatewayDpTimeType.NoTime)
            {
                data.Add(0x00);
                data.AddRange(new byte[6]);
            }
            else if (tType == GatewayDpTimeType.LocalTime)
            {
                data.Add(0x01);
                data.AddRange(GetTimeByte(DateTime.Now));
            }
            else if (tType == GatewayDpTimeType.GreenTime)
            {
                data.Add(0x02);
                data.AddRange(GetTimeByte(DateTime.UtcNow));
            }
            else
            {
                data.Add(0x03);
                data.AddRange(Function.CalculateUTC(DateTime.Now));
                // count is read once, so zeros are added until the header is seven bytes; e.g. one
                // type byte plus four bytes from CalculateUTC gives 5, and two zeros follow. A
                // header of seven or more bytes gets none.
                for (int count = data.Count, i = 0; i < 7 - count; i++)
                {
                    data.Add(0x00);
                }
            }
            data.AddRange(GetDpBytes(bytes, id));
            return data.ToArray();
        }

        private byte[] GetDpBytes(byte[] bytes, string id)
        {
            List<byte> data = new List<byte>();
            // The id is prefixed with its UTF-8 byte length in a single byte, so ids must encode
            // to at most 255 bytes; e.g. "ab" with DP bytes [01,01] gives [02,'a','b',01,01].
            byte[] idBytes = Encoding.UTF8.GetBytes(id);
            data.Add((byte)idBytes.Length);
            data.AddRange(idBytes);
            data.AddRange(bytes);
            return data.ToArray();
        }
        #endregion

        #region SigmashCmd

        #region 80
        public void GetNetMessage_Sigmesh()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x80, null, out BaseRsp data, Ver);
        }
        private void GetNetMessageReply_Sigmesh(GateWayFrame frame)
        {
            // Expects a JSON object with netkey and appkey fields; both are shown as text and
            // nothing is sent back.
            JObject cmd_recvobj = (JObject)JsonConvert.DeserializeObject(ConvertByteToString(frame.Data));
            string netkey = cmd_recvobj["netkey"].ToString();
            string appkey = cmd_recvobj["appkey"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetNetInfo"].ToString() + " netkey:" + netkey + ";appkey:" + appkey,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 81

        public void ApplicationNode_Sigmesh(int num)
        {
            // Sends one byte, the first byte from BitConverter, which on a little-endian host is
            // the low byte of num; e.g. 3 gives [03].
            gatewayMcuSever.SendData((byte)0x81, BitConverter.GetBytes(num).Take(1).ToArray(), out BaseRsp data, Ver);
        }
        private void ApplicationNodeReply_Sigmesh(GateWayFrame frame)
        {
            string str = "";
            // The answer is read as byte pairs shown as "a:b; "; e.g. [01,05,02,06] becomes "1:5;
            // 2:6; ". The loop reads Data[i + 1], so it needs a complete pair.
            for (int i = 0; i < frame.Data.Length; i += 2)
            {
                str += frame.Data[i] + ":" + frame.Data[i + 1] + "; ";
            }
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_ApplicationNodeReply"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }

        #endregion

        #region 82
        private void SynchronizationNewSubDevices_Sigmesh(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_SynchronizationNewSubDevices"].ToString() + " " + ConvertByteToString(frame.Data),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
            // Acknowledges with a single 0x00 byte.
            gatewayMcuSever.SendData((byte)0x82, new byte[] { 0x00 }, out BaseRsp data, Ver);
        }
        #endregion

        #region 83

        public void AddSubdevices_Sigmesh(int pktype, string subid, string MAC, string Devkey)
        {
            // Pid and Ver come from this object's Pid and ProVer_Cur, not from the call arguments.
            var ct = new { PkType = pktype, SubId = subid, mac = MAC, Pid = Pid, Ver = ProVer_Cur, Devkey = Devkey };
            string str = JsonConvert.SerializeObject(ct);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(str);
            gatewayMcuSever.SendData((byte)0x83, sendbuffer, out BaseRsp data, Ver);
        }
        private void AddSubdevicesReply_Sigmesh(GateWayFrame frame)
        {
            string str = frame.Data[0] == 0x00 ? SingletonInfo.GetInstance().globalresdic["GateWay_AddDevicesOK"].ToString() : SingletonInfo.GetInstance().globalresdic["GateWay_AddDevicesNO"].ToString();
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_AddDevices"].ToString() + " " + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }

        #endregion

        #region 84

        public void GetSourcesNodes_Sigmesh()
        {
            gatewayMcuSever.SendData<byte[], BaseRsp>((byte)0x84, null, out BaseRsp data, Ver);
        }

        private void GetSourcesNodesReply_Sigmesh(GateWayFrame frame)
        {
            // The node id is length-prefixed: the Data[0] bytes after it are decoded by
            // ConvertByteToString.
            int strLen = frame.Data[0];
            string str = ConvertByteToString(frame.Data.Skip(1).Take(strLen).ToArray());
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetSourceNode"].ToString() + " nodeid:" + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 85
        /// <summary>
        /// Sends {"SubId":...} as ASCII JSON; the 0x85 answer is shown as text by
        /// GetDevKeyReply_Sigmesh.
        /// </summary>
        public void GetDevKey_Sigmesh(string subid)
        {
            var ct = new { SubId = subid};
            string str = JsonConvert.SerializeObject(ct);
            byte[] sendbuffer = Encoding.ASCII.GetBytes(str);
            gatewayMcuSever.SendData((byte)0x85, sendbuffer, out BaseRsp data, Ver);
        }

        private void GetDevKeyReply_Sigmesh(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["GateWay_GetSubDevicesDevKey"].ToString() + " " + ConvertByteToString(frame.Data),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #endregion

        #region 下位机默认帧处理
        /// <summary>
        /// Used for any command byte missing from DataAnalysis's switch; the frame is shown and no
        /// reply is sent.
        /// </summary>
        private void DefaultFrame(GateWayFrame frame)
        {
            var vm = new GateWayFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["ModuleReceived"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            Messenger.Default.Send(vm, "GateWayMCUShowMsg");
        }
        #endregion

        #region 转换方法
        /// <summary>
        /// 获取字符串的十六进制
        /// </summary>
        /// <param name="value"></param>
        public static string ConvertByteToHexString(byte[] value, int len = 0)
        {
            // Writes lowercase two-digit hex, each followed by a space, then CRLF. With len above
            // 0 the check runs after appending, so len 2 on bytes [01,02,03,04,05] writes "01 02
            // 03 " and the CRLF.
            string str = "";
            int count = 0;
            foreach (byte b in value)
            {
                str += b.ToString("x2") + " ";
                if (len > 0)
                {
                    if (count++ > len - 1) break;
                }
            }
            str += "\r\n";
            return str;
        }

        /// <summary>
        /// Byte[]转String
        /// </summary>
        /// <param name="aa"></param>
        /// <returns></returns>
        public static string ConvertByteToString(byte[] aa)
        {
            // Decodes one byte at a time with Encoding.Default, so a character spread over several
            // bytes is never joined; single-byte ASCII text comes out unchanged.
            string cc = "";
            foreach (var a in aa)
            {
                byte[] bs = new byte[1];
                bs[0] = a;
                cc += Encoding.Default.GetString(bs);
            }
            return cc;
        }

        /// <summary>
        /// 长度解析
        /// </summary>
        /// <param name="lengthBytes"></param>
        /// <returns></returns>
        public static int CalculateLength(byte[] lengthBytes)
        {
            // Accepts zero to four bytes, high byte first; null or longer input throws. E.g.
            // [01,02] gives 258 and an empty array gives 0.
            if (lengthBytes == null || lengthBytes.Length > 4)
            {
                throw new Exception("error");
            }
            int result = 0;
            for (int i = 0; i < lengthBytes.Length; i++)
            {
                result |= (lengthBytes[lengthBytes.Length - i - 1] << (8 * i));
            }
            return result;
        }

        public byte Sumcheck(byte[] memorySpage, int length)
        {
            // Sums the first length bytes as an int and returns byte 0 of its BitConverter bytes,
            // the low byte on little-endian hosts; e.g. [FF,02] sums to 0x101 and gives 0x01.
            int sum = 0;
            for (int i = 0; i < length; i++)
            {
                sum += memorySpage[i];
            }
            return BitConverter.GetBytes(sum)[0];
        }
        #endregion

        #region 主动上报

        #region 数据上报
        /// <summary>
        /// Reports one DP under command 0x0d as [id length, id, default DP bytes], the same layout
        /// RecvQueryDpStatus sends.
        /// </summary>
        public void GetCmd_Report(string subID, DpDataItem dpinfo)
        {
            var dp = Encoding.UTF8.GetBytes(subID);
            // byte.Parse of the length text throws OverflowException when the id's UTF-8 form is
            // longer than 255 bytes.
            byte dplen = byte.Parse(dp.Length.ToString());
            List<byte> data = new List<byte>();
            data.Add(dplen);
            data.AddRange(dp);
            data.AddRange(GetDefaultDpInfo(dpinfo));
            gatewayMcuSever.SendData((byte)0x0d, data.ToArray(), out BaseRsp data1, Ver);
        }
        #endregion

        #endregion
    }
}
