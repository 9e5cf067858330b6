/*
 * Drives a serial-connected door-lock MCU session: incoming frames are dispatched by their first
 * command byte to handlers, and each handler turns the frame's data bytes into a localized
 * WiFiFrameMsg for display. Some handlers also reply through McuSever.SendData, and the
 * temporary-password handlers publish parsed password lists through the MVVM Light Messenger.
 * SetFramePattern must run before Start, because Start registers framePattern and every send
 * passes ProtocolVer. Upgrade packets depend on call order: the upgrade-start handler chooses the
 * output file, and each later packet is written to that file until a packet carrying only its four
 * offset bytes ends the transfer. The public send methods build byte payloads that the lock side
 * expects: two-digit years, length prefixes and time stamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DebugHelper.Common.Help;
using System.IO;
using DebugHelper.Common.Model;
using DebugHelper.Common;
using DebugHelper.WiFi.Model;
using Tuya.Util;
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Module;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.ViewModel;
namespace DebugHelper.WiFi.BLL
{
    /// <summary>
    /// Members used below but not declared here, such as SerialPortName, otaSavedFilePath,
    /// doorLockDir, SaveFile and GetTimeStr, are reached through the McuBaseDataBLL base.
    /// </summary>
    public class DoorLockMcuBLL : McuBaseDataBLL
    {
        /// <summary>
        /// Every message given to SendToShowControl is appended here, and nothing in this class
        /// removes entries, so the list grows for the object's lifetime.
        /// </summary>
        List<WiFiFrameMsg> frameMsgList = new List<WiFiFrameMsg>();
        /// <summary>
        /// Must be assigned, with its connection open, before Start; all replies and requests in
        /// this class go through its SendData.
        /// </summary>
        public WiFiMCUSever McuSever;
        /// <summary>
        /// Supplies ProVer for the product-info reply, and is written by the single temp-password
        /// handler and by the end of an upgrade transfer.
        /// </summary>
        public DoorLockMcuModel DataModel;
        public DpModel DataPoint;
        /// <summary>
        /// Sent back as the product id in the reply to a product-info query.
        /// </summary>
        public string Pid;
        /// <summary>
        /// A single version byte parsed from the string given to SetFramePattern; it stays null
        /// until that call and is passed to every SendData.
        /// </summary>
        public byte[] ProtocolVer;
        /// <summary>
        /// Messenger token under which parsed temporary-password lists are published; receivers
        /// must register with the same token.
        /// </summary>
        public string SendTempPwdMessageId;
        /// <summary>
        /// Template frame holding header 0x55 0xAA and the protocol version, which the frame
        /// handler uses to match incoming frames.
        /// </summary>
        private WiFiFrame framePattern;

        /// <summary>
        /// 设置帧协议
        /// </summary>
        /// <param name="ver"></param>
        public void SetFramePattern(string ver)
        {
            //1.设置协议头版
            ProtocolVer = new byte[]
            {
                (byte)int.Parse(ver)
            };
            //2.设置帧
            framePattern = new WiFiFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = ProtocolVer
            };
        }
        /// <summary>
        /// 开启监听
        /// </summary>
        public void Start()
        {
            // When McuSever is null or its port is closed, nothing is registered and DataRecieved
            // is never called; if SetFramePattern has not run, framePattern is still null here.
            if (McuSever != null && McuSever.ConnectEntity.IsOpen)
            {
                // From now on each frame that matches framePattern invokes DataRecieved.
                McuSever.FrameHandler.RegisterFrameReceivedHandler<WiFiFrame>(this.framePattern, this.DataRecieved);
            }
        }
        /// <summary>
        /// 关闭监听
        /// </summary>
        public void Stop()
        {
            // Closing is left to whoever receives the CloseSerialPort message with this port name;
            // the handler registered in Start is not removed here.
            Messenger.Default.Send<string>(SerialPortName, MessengerCmd.CloseSerialPort);
        }
        //读取数据并显示
        void DataRecieved(object sender, WiFiFrame frame)
        {
            // Every handler indexes frame.Data directly, so a frame shorter than expected throws
            // IndexOutOfRangeException; this catch logs it and shows its message instead of
            // letting it reach the frame handler.
            try
            {
                // Rebuilds the command, length, data and checksum fields as bytes, only so they
                // can be logged as hex.
                var datestr = frame.ConvertFrameToBytes(FrameFieldType.CMD_LEN_DATA_CHECKSUM).ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(datestr));
                DataAnalysis(frame);
            }
            catch(Exception ex)
            {
                CommonPara.Log.Error(string.Format("{0}-接收串口数据异常：{1}", CommonPara.DebugMcuName, ex));
                Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }
        //数据分析
        void DataAnalysis(WiFiFrame frame)
        {
            // Only the first command byte selects the handler; a value that no case matches falls
            // to Default and is shown as an error.
            switch (frame.CMD[0])
            {
                case (byte)WiFiDoorLockCommand_RECV.QUERY_PRD_INFO_RECV:
                    RecvQueryPrdInfo(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.REPORT_DEV_NET_STATUS_RECV:
                    RecvReportDevNetStatus(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.RESET_WIFI_RECV:
                    RecvResetWiFi(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.SET_CONF_MODE_RECV:
                    RecvSetConfMode(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.REPORT_REALTIME_STATUS_RECV:
                    RecvReportRealTimeStatus(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.Query_LocalTime_RECV:
                    RecvQueryLocalTime(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.FUNCTEST_RECV:
                    RecvFuncTest(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.Report_RecordType_RECV:
                    RecvReportRecordType(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.CMD_DOWN_RECV:
                    RecvCmdDown(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.WIFI_Firmware_Upgrade_RECV:
                    RecvWifiFirmwareUpgradeReq(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.Query_Rssi_RECV:
                    RecvQueryRssi(frame);
                    break;
                // An MCU firmware upgrade request is displayed with the same texts as a WiFi
                // firmware upgrade request.
                case (byte)WiFiDoorLockCommand_RECV.FirmwareUpgradeReq_RECV:
                    RecvFirmwareUpgradeReq(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.FirmwareUpgradeStart_RECV:
                    RecvFirmwareUpgradeStart(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.UpgradePackageTrans_RECV:
                    RecvUpgradePackageTrans(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.Query_GreenTime_RECV:
                    RecvQueryGreenTime(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.GET_CLOUD_PWD_RECV:
                    RecvGetCloudPwd(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.DYNAMIC_PWD_CHECK_RECV:
                    RecvDynamicPwdCheck(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.GET_CLOUD_PWD_MULTI_RECV:
                    RecvGetCloudPwdMulti(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.SCHEDULE_TEMP_PWD_RECV:
                    RecvScheduleTempPwd(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.GET_DP_CACHE_RECV:
                    RecvGetDpCache(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.QUERY_OFFLINE_DYNAMIC_PWD_CHECK_RECV:
                    RecvOffLineDynamicPwdCheck(frame);
                    break;
                case (byte)WiFiDoorLockCommand_RECV.REPROT_MCUSN_RECV:
                    RecvReportMcuSn(frame);
                    break;
                // Unrecognized command bytes still produce a display entry, so none are dropped
                // silently.
                default:
                    this.Default(frame);
                    break;
            }
        }
        #region 数据解析
        //产品PID
        void RecvQueryPrdInfo(WiFiFrame frame)
        {
            // Display texts come from the globalresdic resource dictionary; a missing key throws,
            // and DataRecieved catches it.
            var message = new WiFiFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The received query is shown first, and the reply is sent afterwards.
            SendToShowControl(message);
            //发送PID
            var pid = new SelectProInfo
            {
                Pid = Pid,
                Ver = DataModel.ProVer
            };
            BaseRsp backDataInfo;
            // The reply is JSON built from Pid and DataModel.ProVer, passed through
            // GetRemoveNullJosnStr; the returned BaseRsp is not read.
            this.McuSever.SendData<string, BaseRsp>((byte)WiFiDoorLockCommand_SEND.QUERY_PRD_INFO_SEND, this.GetRemoveNullJosnStr(pid), out backDataInfo, ProtocolVer);
        }

        //报告设备当前的WIFI状态
        void RecvReportDevNetStatus(WiFiFrame frame)
        {
            var message = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Status bytes 0 to 5 select the texts WIFI_State0 to WIFI_State5, and any other value
            // shows Unknown.
            if (frame.Data[0] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State0"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State1"].ToString();
            }
            else if (frame.Data[0] == 2)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State2"].ToString();
            }
            else if (frame.Data[0] == 3)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State3"].ToString();
            }
            else if (frame.Data[0] == 4)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State4"].ToString();
            }
            else if (frame.Data[0] == 5)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["WIFI_State5"].ToString();
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(message);
            //返回成功
            BaseRsp dp;
            // The status report is always acknowledged with an empty payload, whatever status byte
            // arrived.
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.REPORT_DEV_NET_STATUS_SEND, null, out dp, ProtocolVer);
        }
        //重置并重启WiFi模组
        void RecvResetWiFi(WiFiFrame frame)
        {
            // Only displays the frame; no reply is sent for this command.
            var message = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(message);
        }
        /// <summary>
        /// Same as RecvResetWiFi: the frame is displayed with the generic text and no reply is
        /// sent.
        /// </summary>
        void RecvSetConfMode(WiFiFrame frame)
        {
            var message = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(message);
        }
        //报告实时状态
        void RecvReportRealTimeStatus(WiFiFrame frame)
        {
            // Real-time status frames are only displayed; their data points are not parsed here.
            var message = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(message);
        }

        private void RecvQueryLocalTime(WiFiFrame frame)
        {
            WiFiFrameMsg result = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] equal to 1 means success, and only then are bytes 1 to 7 read as a time by
            // GetTime.
            if (frame.Data[0] != 1)
            {
                result.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeFailed"].ToString();
                result.msgType = MsgType.Error;
                SendToShowControl(result);
                return;
            }
            result.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTime"].ToString() + GetTime(frame);
            SendToShowControl(result);
        }
        private void RecvFuncTest(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RecvFuncTestMsg"].ToString()
            };
            // On failure, Data[1] gives the reason: 0 and 1 have their own texts and any other
            // value shows Unknown. On success, Data[1] is appended as a plain decimal number.
            if (frame.Data[0] != 1)
            {
                if (frame.Data[1] == 0)
                    message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOSSID"].ToString();
                else if (frame.Data[1] == 1)
                    message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOKEY"].ToString();
                else
                    message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                message.msgType = MsgType.Error;
                SendToShowControl(message);
                return;
            }
            else
            {
                message.msg = message.msg + frame.Data[1];
                SendToShowControl(message);
            }
        }
        /// <summary>
        /// Reads Data[1] to Data[7] as the year offset from 2000, month, day, hour, minute, second
        /// and weekday. For example, bytes 24,3,5,8,0,9,2 give "2024", then "3", "5", "8", "0" and
        /// "9", each followed by its unit text, and then Tuesday. Numbers are not zero-padded.
        /// </summary>
        private string GetTime(WiFiFrame frame)
        {
            string time = "";
            // The byte is promoted to int before the string is appended, so 24 becomes the number
            // 2024 rather than the text "242000".
            time += frame.Data[1] + 2000 + SingletonInfo.GetInstance().globalresdic["Year"].ToString();//year
            time += frame.Data[2].ToString("d") + SingletonInfo.GetInstance().globalresdic["Month"].ToString();//month
            time += frame.Data[3].ToString("d") + SingletonInfo.GetInstance().globalresdic["Day"].ToString();//day
            time += frame.Data[4].ToString("d") + SingletonInfo.GetInstance().globalresdic["Hour"].ToString();//hour
            time += frame.Data[5].ToString("d") + SingletonInfo.GetInstance().globalresdic["Minute"].ToString();//minute
            time += frame.Data[6].ToString("d") + SingletonInfo.GetInstance().globalresdic["Second"].ToString();//second
            time += " ";
            string week = "";
            // Weekday 1 is Monday through 7 is Sunday; any other value leaves the weekday text
            // empty.
            switch (frame.Data[7])
            {
                case 1: week = SingletonInfo.GetInstance().globalresdic["Monday"].ToString(); break;
                case 2: week = SingletonInfo.GetInstance().globalresdic["Tuesday"].ToString(); break;
                case 3: week = SingletonInfo.GetInstance().globalresdic["Wednesday"].ToString(); break;
                case 4: week = SingletonInfo.GetInstance().globalresdic["Thursday"].ToString(); break;
                case 5: week = SingletonInfo.GetInstance().globalresdic["Friday"].ToString(); break;
                case 6: week = SingletonInfo.GetInstance().globalresdic["Saturday"].ToString(); break;
                case 7: week = SingletonInfo.GetInstance().globalresdic["Sunday"].ToString(); break;
            }
            time += week;
            return time;
        }

        private void RecvReportRecordType(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            message.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString() + ": ";
            // Result byte 0 is success, 1 selects ReportMore on a new line, 2 is failure, and
            // anything else shows Unknown.
            if (frame.Data[0] == 0)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["ReportSuc"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                message.msg = message.msg + "\r\n" + SingletonInfo.GetInstance().globalresdic["ReportMore"].ToString();

            }
            else if (frame.Data[0] == 2)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["ReportFail"].ToString();

            }
            else
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(message);
        }
        /// <summary>
        /// Displays the command, then always replies, echoing the whole data block only when the
        /// first data byte is 0x14.
        /// </summary>
        private void RecvCmdDown(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(message);
            //回复到模块
            BaseRsp dp;
            byte[] result = null;
            if (frame.Data[0] == 0x14)
            {
                result = frame.Data;//需要回复dpid
            }
            // Command byte 9 is written as a literal rather than a WiFiDoorLockCommand_SEND
            // member; a null payload sends no data.
            this.McuSever.SendData<byte[], BaseRsp>(9, result, out dp, ProtocolVer);
        }
        private void RecvWifiFirmwareUpgradeReq(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            message.msg = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReq"].ToString();
            // Status bytes 0 to 4 each append their own FirmwareUpgradeReqMsg text to the prefix,
            // and any other value appends Unknown.
            if (frame.Data[0] == 0)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString();
            }
            else if (frame.Data[0] == 2)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString();
            }
            else if (frame.Data[0] == 3)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString();
            }
            else if (frame.Data[0] == 4)
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString();
            }
            else
            {
                message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
            }
            SendToShowControl(message);
        }

        private void RecvQueryRssi(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] equal to 1 shows Data[1] as the strength value; 0 followed by 0 means no
            // router connection; every other combination is a query failure.
            if (frame.Data[0] == 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["SignalStrength"].ToString() + frame.Data[1];
                SendToShowControl(message);
            }
            else if (frame.Data[0] == 0 && frame.Data[1] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["NotConnectRoute"].ToString();
                message.msgType = MsgType.Error;
                SendToShowControl(message);
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["QueryRssiFail"].ToString();
                message.msgType = MsgType.Error;
                SendToShowControl(message);
            }
        }
        /// <summary>
        /// Shares the display logic of the WiFi upgrade request, including its status texts.
        /// </summary>
        private void RecvFirmwareUpgradeReq(WiFiFrame frame)
        {
            RecvWifiFirmwareUpgradeReq(frame);
        }
        //mcu回复请求，获取wifi模块升级vesion文件
        private void RecvFirmwareUpgradeStart(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Cmd_RecvStartUpgrade"].ToString() + "\r\n"
            };
            message.msg = message.msg + SingletonInfo.GetInstance().globalresdic["GateWay_MCUUpgradePackSendLength"].ToString() + ": ";
            // The first four data bytes are converted to an int by Function.BytetoIn32 and shown
            // as the package length in bytes; the byte order is whatever that helper uses.
            message.msg = message.msg + Function.BytetoIn32(frame.Data.Take(4).ToArray()) + " Byte";
            SendToShowControl(message);
            //必须回复信号
            BaseRsp dp;
            // The start request must be acknowledged, with an empty payload, before the MCU sends
            // packets.
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.FirmwareUpgradeStart_SEND, null, out dp, ProtocolVer);
            // Each upgrade start picks a new file named with the time to the millisecond, and
            // every following packet is written to that path. Packets that arrive before any start
            // use whatever path otaSavedFilePath already holds.
            otaSavedFilePath = Path.Combine(doorLockDir, "ota_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");  // ota升级包文件名
        }
        //mcu获取升级包数据
        private void RecvUpgradePackageTrans(WiFiFrame frame)
        {

            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Cmd_RevvTransUpgradeFile"].ToString()
            };
            // Each packet begins with a four-byte offset, which is shown but not used to position
            // the write.
            message.msg = message.msg + "\r\n" + "Offset: " + Function.BytetoIn32(frame.Data.Take(4).ToArray());
            SendToShowControl(message);
            // The bytes after the offset are passed as the chunk. For example, 260 data bytes give
            // a 256-byte chunk with the flag false; exactly 4 bytes give an empty chunk with the
            // flag true, which marks the last packet.
            SaveFile(otaSavedFilePath, frame.Data.Skip(4).Take(frame.Data.Length - 4).ToArray(), frame.Data.Length == 4);
            BaseRsp dp;
            // Every packet is acknowledged, including the final empty one.
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.UpgradePackageTrans_SEND, null, out dp, ProtocolVer);
            if (frame.Data.Length == 4)
            {
                // After the final packet the upgrade version becomes the current version, so the
                // next product-info reply reports it.
                DataModel.ProVer = DataModel.ProUpagdeVer;
            }
        }
        private void RecvQueryGreenTime(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Uses the same layout as the local-time reply: status 1 and then seven time bytes
            // read by GetTime.
            if (frame.Data[0] != 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["GreenTimeFailed"].ToString();
                message.msgType = MsgType.Error;
                SendToShowControl(message);
                return;
            }
            message.msg = SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString() + ": " + GetTime(frame);
            SendToShowControl(message);
        }
        private void RecvGetCloudPwd(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // On failure, nothing in DataModel changes and only the error text is shown.
            if (frame.Data[0] != 1)
            {
                message.msgType = MsgType.Error;
                message.msg = SingletonInfo.GetInstance().globalresdic["ReqSingleTempPwdErr"].ToString();
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString();
                // Bytes from index 7 to the end are the password, decoded with Encoding.Default,
                // whose code page depends on the runtime and system.
                DataModel.TempPwd = System.Text.Encoding.Default.GetString(frame.Data.Skip(7).Take(frame.Data.Length - 7).ToArray());
// Bytes 1 to 6 are the end time, formatted by GetTimeStr.
DataModel.TempPwdEndTime = this.GetTimeStr(frame.Data.Skip(1).Take(6).ToArray());
            }
            SendToShowControl(message);
        }
        private void RecvDynamicPwdCheck(WiFiFrame frame)
        {
            // Starts as an error, so only result byte 0 turns it into success; 1, 2 and 3 keep the
            // error type with their own texts.
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            if (frame.Data[0] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Message6"].ToString();
                message.msgType = MsgType.Success;
            }
            else if (frame.Data[0] == 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Message7"].ToString();//expired
            }
            else if (frame.Data[0] == 2)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["DevNotActivated"].ToString();//error
            }
            else if (frame.Data[0] == 3)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Message9"].ToString();//used
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["UnknownErr"].ToString();//未知
            }
            SendToShowControl(message);
        }
        private void RecvGetCloudPwdMulti(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            List<TempPwdModel> list = new List<TempPwdModel>();
            // Data[0] is the status, Data[1] the record count and Data[2] a password length shared
            // by all records; a zero count shows ReqMultiTempPwdNull and publishes nothing.
            if (frame.Data[0] != 1)
            {
                message.msgType = MsgType.Error;
                message.msg = SingletonInfo.GetInstance().globalresdic["ReqMultiTempPwdErr"].ToString();
            }
            else if (frame.Data[1] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["ReqMultiTempPwdNull"].ToString(); ;
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString();
                int pwdLen = frame.Data[2];
                for (int i = 0; i < frame.Data[1]; i++)
                {
                    // Each record takes 15 + pwdLen bytes starting at index 3: number, use count,
                    // status, six start bytes, six end bytes, then the password. With pwdLen 7 a
                    // record is 22 bytes, so record 1 starts at 25 and its password at 40.
                    int offset = i * (15 + pwdLen);
                    TempPwdModel model = new TempPwdModel();
                    model.TempPwdType = TempPwdGroupType.Multi;
                    // The password number is 900 plus the byte, so 5 becomes "905".
                    model.PasswordNo = (900 + frame.Data[offset + 3]).ToString();
                    model.EffectiveTimes = frame.Data[offset + 4];
                    // A use count of 0 shows NO, and any other value shows YES.
                    model.EffectiveTimesShow = model.EffectiveTimes == 0 ? SingletonInfo.GetInstance().globalresdic["NO"].ToString() : SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                    model.CurrentStatus = frame.Data[offset + 5];
                    // Status 0 shows Valid, and any non-zero status shows Invalid.
                    model.CurrentStatusShow = model.CurrentStatus == 0 ? SingletonInfo.GetInstance().globalresdic["Valid"].ToString() : SingletonInfo.GetInstance().globalresdic["Invalid"].ToString();
                    // Dates are built without padding as year-month-day hour:minute:second, so
                    // 24,3,5,8,0,9 becomes "2024-3-5 8:0:9".
                    model.StartDate = (frame.Data[offset + 6] + 2000) + "-" + frame.Data[offset + 7].ToString("d") + "-" + frame.Data[offset + 8].ToString("d") + " " +
                        frame.Data[offset + 9].ToString("d") + ":" + frame.Data[offset + 10].ToString("d") + ":" + frame.Data[offset + 11].ToString("d");
                    model.EndDate = (frame.Data[offset + 12] + 2000) + "-" + frame.Data[offset + 13].ToString("d") + "-" + frame.Data[offset + 14].ToString("d") + " " +
                        frame.Data[offset + 15].ToString("d") + ":" + frame.Data[offset + 16].ToString("d") + ":" + frame.Data[offset + 17].ToString("d");
                    model.Password = System.Text.Encoding.Default.GetString(frame.Data.Skip(offset + 18).Take(pwdLen).ToArray());
                    list.Add(model);
                }
            }
            SendToShowControl(message);
            if (list.Count > 0)
            {
                // The list is published only when at least one record was parsed, so a failed or
                // empty reply sends nothing to SendTempPwdMessageId receivers.
                Messenger.Default.Send<List<TempPwdModel>>(list, SendTempPwdMessageId);
            }
        }
        private void RecvScheduleTempPwd(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The message starts as an error, and only status 1 marks it as success.
            message.msgType = MsgType.Error;
            if (frame.Data[0] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Cmd_GetScheduleTempPwdFail"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Cmd_GetScheduleTempPwdSuc"].ToString() + "\r\n";
                message.msgType = MsgType.Success;
                message.msg += "PwdNum: " +
                    frame.Data[1].ToString("d");
                // Bytes 2 and 3 are shown only when present. In byte 3, IsEnd shows False when bit
                // 0x80 is set and True otherwise, and No is the low seven bits, so 0x83 shows
                // IsEnd False, No 3.
                if (frame.Data.Length > 2)
                {
                    message.msg += ", PwdLen:" + frame.Data[2].ToString("d");
                    message.msg += ", IsEnd: " + ((frame.Data[3] & 0x80) == 0x80 ? "False" : "True") + ", No:" + (frame.Data[3] & 0x7F).ToString("d");
                }
            }
            else
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["Cmd_GetScheduleTempPwdErr"].ToString() + frame.Data[0].ToString("d");
            }
            SendToShowControl(message);
            // Because the error test comes first, Data[1] is never read for a failed reply; a
            // success with zero passwords also stops here.
            if (message.msgType == MsgType.Error || frame.Data[1] == 0)
            {
                return;
            }
            List<TempPwdModel> list = new List<TempPwdModel>();
            int passwordLen = 0;
            // Records start at index 4. The body advances i through each record with ++i and +=,
            // leaving it on the record's last byte, so the loop's own i++ lands on the next
            // record's number byte.
            for (int i = 4; i < frame.Data.Length; i++)
            {
                TempPwdModel model = new TempPwdModel();
                model.TempPwdType = TempPwdGroupType.Schedule;
                model.ScheduleList = new List<ScheduleModel>();
                model.PasswordNo = (900 + frame.Data[i]).ToString();
                model.EffectiveTimes = frame.Data[++i];
                model.EffectiveTimesShow = model.EffectiveTimes == 0 ? SingletonInfo.GetInstance().globalresdic["NO"].ToString() : SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                model.CurrentStatus = frame.Data[++i];
                model.CurrentStatusShow = model.CurrentStatus == 0 ? SingletonInfo.GetInstance().globalresdic["Valid"].ToString() : SingletonInfo.GetInstance().globalresdic["Invalid"].ToString();
                // After the number, use-count and status bytes come six start-time bytes and then
                // six end-time bytes, each passed to GetTimeStr.
                model.StartDate = GetTimeStr(frame.Data.Skip(i + 1).Take(6).ToArray());
                i += 6;
                model.EndDate = GetTimeStr(frame.Data.Skip(i + 1).Take(6).ToArray());
                i += 6;
                // The password length comes from the shared Data[2], not from the record itself.
                model.Password = System.Text.Encoding.Default.GetString(frame.Data.Skip(i + 1).Take(frame.Data[2]).ToArray());
                i += frame.Data[2];
                // Despite its name, passwordLen holds the number of schedule entries that follow.
                // Each entry is six bytes: a type byte, four time bytes and a week byte. With a
                // 6-byte password and one entry, a record spans 3 + 12 + 6 + 1 + 6 = 28 bytes.
                passwordLen = frame.Data[++i];
                for (int j = 0; j < passwordLen; j++)
                {
                    ScheduleModel sm = new ScheduleModel();
                    if (frame.Data[++i] == 0)
                    {
                        sm.EffectiveTypeShow = SingletonInfo.GetInstance().globalresdic["NO"].ToString();
                        // A type byte of 0 shows the four bytes as a two-digit range, so 8,30,18,0
                        // becomes "08:30-18:00".
                        sm.EffectiveTimeShow = frame.Data[++i].ToString("d2") + ":"
                        + frame.Data[++i].ToString("d2") + "-" + frame.Data[++i].ToString("d2") + ":" + frame.Data[++i].ToString("d2");
                    }
                    else
                    {
                        sm.EffectiveTypeShow = SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                        // For a non-zero type byte the four time bytes are skipped without being
                        // shown, which keeps i aligned on the week byte.
                        i += 4;
                    }
                    sm.WeekCycleShow = GetWeekCycleStr(frame.Data[++i]);
                    model.ScheduleList.Add(sm);
                }

                list.Add(model);
            }
            // Published once the early return is passed, even if no record followed index 4 and
            // the list is empty.
            Messenger.Default.Send<List<TempPwdModel>>(list, SendTempPwdMessageId);
        }
        private void RecvGetDpCache(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // Only status 1 keeps the generic received text; any other value is shown as
            // DpCacheFail.
            if (frame.Data[0] != 1)
            {
                message.msgType = MsgType.Error;
                message.msg = SingletonInfo.GetInstance().globalresdic["DpCacheFail"].ToString();
            }
            SendToShowControl(message);
        }
        private void RecvOffLineDynamicPwdCheck(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // In this reply 0 means success, unlike several other handlers where 1 does. Data[1]
            // then selects the kind of password, and a value other than 0, 1 or 2 leaves the
            // generic text.
            if (frame.Data[0] != 0)
            {
                message.msgType = MsgType.Error;
                message.msg = SingletonInfo.GetInstance().globalresdic["OffLineDynamicPwdErr"].ToString();
                SendToShowControl(message);
                return;
            }
            if (frame.Data[1] == 0)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["TimeLimitedPwd"].ToString();//限时密码
            }
            else if (frame.Data[1] == 1)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["SinglePwd"].ToString();//单次密码
            }
            else if (frame.Data[1] == 2)
            {
                message.msg = SingletonInfo.GetInstance().globalresdic["ClearPwd"].ToString();
            }
            SendToShowControl(message);
        }
        private void RecvReportMcuSn(WiFiFrame frame)
        {
            WiFiFrameMsg message = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // Status 0 is success; any other value shows the SN report failure text.
            if (frame.Data[0] != 0)
            {
                message.msgType = MsgType.Error;
                message.msg = SingletonInfo.GetInstance().globalresdic["ReportSn"].ToString() + SingletonInfo.GetInstance().globalresdic["Fail"].ToString();
            }
            SendToShowControl(message);

        }
        private void Default(WiFiFrame frame)
        {
            // Unknown commands are shown as errors with the generic received text, and no reply is
            // sent.
            var message = new WiFiFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(message);
        }
        string GetWeekCycleStr(byte week)
        {
            // Each element of the converted array is treated as a flag, because only elements
            // equal to 1 add a day.
            var arry = Function.GetByteArray(week);
            Array.Reverse(arry);
            List<string> result = new List<string>();
            // After reversing, element 0 maps to Sunday and element 6 to Saturday; the loop reads
            // every element except the last.
            for (int i = 0; i < (arry.Length - 1); i++)
            {
                var item = arry[i];
                if (item == 1)
                {
                    switch (i)
                    {
                        case 0:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Sunday"].ToString()); break;
                        case 1:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Monday"].ToString()); break;
                        case 2:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Tuesday"].ToString()); break;
                        case 3:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Wednesday"].ToString()); break;
                        case 4:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Thursday"].ToString()); break;
                        case 5:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Friday"].ToString()); break;
                        case 6:
                            result.Add(SingletonInfo.GetInstance().globalresdic["Saturday"].ToString()); break;
                    }
                }
            }
            // Days are joined with ", ", and a week byte with no matching flags yields an empty
            // string.
            return string.Join(", ", result.ToArray());
        }


        //将数据发给UI显示
        void SendToShowControl(WiFiFrameMsg msg)
        {
            // Recorded in frameMsgList and also broadcast under WiFiMCUShowMsg, so each display
            // subscriber gets every message.
            this.frameMsgList.Add(msg);
            Messenger.Default.Send<WiFiFrameMsg>(msg, MessengerCmd.WiFiMCUShowMsg);
        }
        #endregion

        #region 发送数据
        public void ResetWiFi()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.RESET_WIFI_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void SetAPModel()
        {
            BaseRsp backDataInfo;
            // AP mode and EZ mode share the same command, and the single payload byte selects the
            // mode: 1 here and 0 in SetEZModel.
            this.McuSever.SendData<byte, BaseRsp>((byte)WiFiDoorLockCommand_SEND.SET_CONF_MODE_SEND, (byte)1, out backDataInfo, ProtocolVer);
        }
        public void SetEZModel()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte, BaseRsp>((byte)WiFiDoorLockCommand_SEND.SET_CONF_MODE_SEND, (byte)0, out backDataInfo, ProtocolVer);
        }
        public void GetLocalTime()
        {
            //发送查询指令
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.Query_LocalTime_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void GetGreenTime()
        {
            //发送查询指令
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.Query_GreenTime_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void FuncTest()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.FUNCTEST_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void QueryRssi()
        {
            //发送查询指令
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.Query_Rssi_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void UpgradeWiFiFirmware()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.WIFI_Firmware_Upgrade_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void UpgradeMcuFirmware()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.FirmwareUpgradeReq_SEND, null, out backDataInfo, ProtocolVer);
        }
        public void ReqTempPwd(TempPwdGroupType type)
        {
            byte dp = (byte)WiFiDoorLockCommand_SEND.GET_CLOUD_PWD_SEND;
            // Single is the default, so any type other than Multi or Schedule requests a single
            // password.
            if (type == TempPwdGroupType.Multi)
            {
                dp = (byte)WiFiDoorLockCommand_SEND.GET_CLOUD_PWD_MULTI_SEND;
            }
            else if (type == TempPwdGroupType.Schedule)
            {
                dp = (byte)WiFiDoorLockCommand_SEND.SCHEDULE_TEMP_PWD_SEND;
            }
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>(dp, null, out backDataInfo, ProtocolVer);
        }
        public void ChcekDynamicPassword(DynamicPwdUnlockModel pwd)
        {
            // The current time is converted by LocalToGreenwishTime and written as six bytes, with
            // the year stored minus 2000, so 2024 becomes 24.
            var time = Function.LocalToGreenwishTime(System.DateTime.Now);
            List<byte> datainfo = new List<byte>();
            datainfo.Add((byte)(time.Year - 2000));
            datainfo.Add((byte)time.Month);
            datainfo.Add((byte)time.Day);
            datainfo.Add((byte)time.Hour);
            datainfo.Add((byte)time.Minute);
            datainfo.Add((byte)time.Second);
            // The entered password is added without any length prefix, directly after the time
            // bytes.
            datainfo.AddRange(System.Text.Encoding.Default.GetBytes(pwd.InputDynamicPassword));
            // With no admins, one 0 byte ends the payload. Otherwise the admin count comes next,
            // then the first admin's password length as a shared length, then every admin password
            // concatenated. For example, "1234" and "5678" give 2, 4 and eight bytes.
            if (pwd.AdminList == null || pwd.AdminList.Count <= 0)
            {
                datainfo.Add(0);
            }
            else
            {
                datainfo.Add((byte)pwd.AdminList.Count);
                datainfo.Add((byte)System.Text.Encoding.Default.GetBytes(pwd.AdminList[0].Password).Length);
                pwd.AdminList.Cast<AdminPwdModel>().ToList().ForEach(p => { datainfo.AddRange(System.Text.Encoding.Default.GetBytes(p.Password)); });
            }
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.DYNAMIC_PWD_CHECK_SEND, datainfo.ToArray(), out backDataInfo, ProtocolVer);
        }
        public void GetAllDpCache()
        {
            BaseRsp backDataInfo;
            // Sends the single byte 0 as the payload, while GetDpCache sends a count followed by
            // dp ids under the same command.
            this.McuSever.SendData<byte, BaseRsp>((byte)WiFiDoorLockCommand_SEND.GET_DP_CACHE_SEND, 00, out backDataInfo, ProtocolVer);
        }
        public void GetDpCache(List<SourceData> list)
        {
            List<byte> datainfo = new List<byte>();
            datainfo.Add((byte)list.Count);
            // Each Key is parsed as an integer and cast to one byte; a non-numeric key throws
            // FormatException.
            list.ForEach(p => { datainfo.Add((byte)int.Parse(p.Key)); });
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.GET_DP_CACHE_SEND, datainfo.ToArray(), out backDataInfo, ProtocolVer);
        }
        public void ReprotSn(string sn)
        {
            List<byte> datainfo = new List<byte>();
            datainfo.AddRange(System.Text.Encoding.Default.GetBytes(sn));
            // The byte count is put in front of the encoded SN, so "AB12" is sent as 4 followed by
            // four bytes.
            datainfo.Insert(0, (byte)datainfo.Count);
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.REPROT_MCUSN_SEND, datainfo.ToArray(), out backDataInfo, ProtocolVer);
        }
        public void ReportOffLineDynamicPwd(string pwd, System.DateTime time)
        {
            try
            {
                var mytime = Function.LocalToGreenwishTime(time);
                List<byte> datainfo = new List<byte>();
                datainfo.Add((byte)(mytime.Year - 2000));
                datainfo.Add((byte)mytime.Month);
                datainfo.Add((byte)mytime.Day);
                datainfo.Add((byte)mytime.Hour);
                datainfo.Add((byte)mytime.Minute);
                datainfo.Add((byte)mytime.Second);
                // The length byte counts characters, and each character is then sent as its own
                // digit value, so "0123" gives 4,0,1,2,3 after the time bytes.
                datainfo.Add((byte)pwd.Length);
                pwd.ToList().ForEach(p =>
                {
                    // A non-digit character makes int.Parse throw; the catch below shows the error
                    // and logs it, and nothing is sent.
                    datainfo.Add((byte)int.Parse(p.ToString()));
                });
                BaseRsp backDataInfo;
                this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.QUERY_OFFLINE_DYNAMIC_PWD_CHECK_SEND, datainfo.ToArray(), out backDataInfo, ProtocolVer);
            }
            catch(Exception ex)
            {
                Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error("无线门锁MCU调试助手-上报离线密码失败："+ex);
            }
        }
        public void ReqScheduleTempPwd()
        {
            BaseRsp backDataInfo;
            this.McuSever.SendData<byte[], BaseRsp>((byte)WiFiDoorLockCommand_SEND.SCHEDULE_TEMP_PWD_SEND, null, out backDataInfo, ProtocolVer);
        }
        /// <summary>
        /// Returns SendData's result; tType is cast directly to WiFiDoorLockDpTimeType, so the
        /// caller's integer must match one of its values.
        /// </summary>
        public bool ReportCmd(object data, DpDataType dType, int tType,string devId)
        {
            byte cType = (byte)WiFiDoorLockCommand_SEND.REPORT_REALTIME_STATUS_SEND;
            if (dType != DpDataType.Normal)
            {
                // Commands other than Normal are sent as raw command 8 and carry a time stamp
                // from GetReportByte.
                cType = 8;
            }
            BaseRsp backDataInfo;
            // A DPCmdInfo also passes itself as cmdInfo to SendData. Any other object is cast with
            // as, so a value that is not a byte[] becomes null.
            if (data is DPCmdInfo)
            {
                var cm = data as DPCmdInfo;

                return this.McuSever.SendData<byte[], BaseRsp>((byte)cType, GetReportByte(cm.DpCmdBytes, dType, (WiFiDoorLockDpTimeType)tType), out backDataInfo, ProtocolVer, cmdInfo: cm);
            }
            else
            {
                return this.McuSever.SendData<byte[], BaseRsp>((byte)cType, GetReportByte(data as byte[], dType, (WiFiDoorLockDpTimeType)tType), out backDataInfo, ProtocolVer);
            }

        }
        byte[] GetReportByte(byte[] bytes, DpDataType dType, WiFiDoorLockDpTimeType tType)
        {
            // Normal data is sent unchanged, with no time prefix.
            if (dType == DpDataType.Normal)
            {
                return bytes;
            }
            List<byte> result = new List<byte>();

            DateTime time;
            if (tType == WiFiDoorLockDpTimeType.None)
            {
                // The first byte is the time type: 0 is none, 1 is local and 2 is converted by
                // LocalToGreenwishTime. It is followed by 6 time bytes and then the dp bytes.
                result.Add(0);
                // Even with time type 0, the current time is written, so the prefix is always
                // seven bytes.
                time = DateTime.Now;
            }
            else if (tType == WiFiDoorLockDpTimeType.Local)
            {
                result.Add(1);
                time = DateTime.Now;
                time = time.ToLocalTime();
            }
            else
            {
                result.Add(2);
                time = Function.LocalToGreenwishTime(DateTime.Now); ;
            }
            // Only two-digit years fit, so 2024 is stored as 24, followed by month, day, hour,
            // minute and second.
            result.Add((byte)(time.Year - 2000));
            result.Add((byte)time.Month);
            result.Add((byte)time.Day);
            result.Add((byte)time.Hour);
            result.Add((byte)time.Minute);
            result.Add((byte)time.Second);
            // The dp bytes follow the seven-byte prefix unchanged.
            result.AddRange(bytes);
            return result.ToArray();
        }
        #endregion
    }

}
