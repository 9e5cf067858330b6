/*
 * Implements the MCU side of a BLE door lock serial protocol for a debug tool. Start registers
 * DataRecieved for frames that match the 0x55 0xAA header and version. Each received frame is
 * logged, routed by its first command byte in DataAnalysis, recorded in BLEFrameMsgList and
 * broadcast on "BLEDoorLockMCUShowMsg" through the MvvmLight messenger. Several handlers answer
 * with the same command byte through BLEMcuSever.SendData, building payloads from the public
 * settings, which must be assigned before frames arrive. Public senders build password, reset and
 * DP report frames, and GetCmd_Report assembles a complete report frame with its own checksum.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Ble.BLL
{
    /// <summary>
    /// BLE门锁产测推测
    /// </summary>
    public class BLEDoorLockMCUBLL : BLEBaseBLL
    {
        /// <summary>
        /// Used as the version byte of the OTA replies (0x0A, 0x0B) in place of Ver. Only its low 8
        /// bits survive the cast to byte.
        /// </summary>
        public int OtaVer;
        /// <summary>
        /// Every reply goes through this server, and the handlers do not check it for null, so it
        /// must be set before Start and before any frame arrives.
        /// </summary>
        public BLEDoorLockMCUSever BLEMcuSever;
        /// <summary>
        /// Template handed to RegisterFrameReceivedHandler. It holds the header and the same array
        /// instance as Ver.
        /// </summary>
        private readonly BLEDoorLockFrame frame_pattern;
        public List<BLEFrameMsg> BLEFrameMsgList;
        /// <summary>
        /// Version byte shared by reference with frame_pattern and passed as the version of most
        /// sends. GetCmd_Report reads Ver[0]. Editing Ver[0] affects both, but assigning a new
        /// array after construction leaves frame_pattern holding the old one.
        /// </summary>
        public byte[] Ver = new byte[1];
        /// <summary>
        /// Concatenated with ProVer to form the payload of the 0x01 reply.
        /// </summary>
        public string Pid { get; set; }

        public string ProVer { get; set; }
        /// <summary>
        /// Together with GPIO_Reset, sent as the two-byte 0x02 reply payload when BleWorkModel is
        /// not MCUandModule.
        /// </summary>
        public byte GPIO_LED { get; set; }

        public byte GPIO_Reset { get; set; }

        /// <summary>
        /// Decides the shape of the 0x02 reply and whether a 0x03 frame is answered at all.
        /// </summary>
        public ModuleWorkModel BleWorkModel { get; set; }

        /// <summary>
        /// GetRealTime sends sub-byte 0x00 when this is unixTime and 0x01 for any other value.
        /// </summary>
        public BLERealTime BleRealTime { get; set; }

        /// <summary>
        /// Holds the last status text derived from a 0x03 frame, also pushed on
        /// "BLEDoorLockMcuShowWorkStatus".
        /// </summary>
        public string moduleWorkStatus { get; set; }

        public DpModel dpmodel;

        /// <summary>
        /// Counts heartbeat frames received by this instance. The count is never reset here, so
        /// only the first heartbeat gets the 0x00 reply.
        /// </summary>
        int beatsNum = 0;

        /// <summary>
        /// Cleared by Cmd_Issuance and filled by ShowIssuanceDetail. Its value is read right after
        /// the unpack message is sent.
        /// </summary>
        string IssuceStr = "";


        /// <summary>
        /// The frame pattern keeps a reference to Ver rather than a copy, so later in-place version
        /// changes also apply to frame matching.
        /// </summary>
        public BLEDoorLockMCUBLL()
        {
            this.frame_pattern = new BLEDoorLockFrame { Header = new byte[] { 0x55, 0xaa }, Version = Ver };
            BLEFrameMsgList = new List<BLEFrameMsg>();
        }

        /// <summary>
        /// Does nothing when the server is missing or its port is closed, and it gives no error in
        /// that case. Call it after the port is opened.
        /// </summary>
        public void Start()
        {
            if (BLEMcuSever != null && BLEMcuSever.ConnectEntity.IsOpen)
            {
                BLEMcuSever.FrameHandler.RegisterFrameReceivedHandler<BLEDoorLockFrame>(frame_pattern, DataRecieved);
            }
        }

        /// <summary>
        /// Only asks, through the messenger, for the port named by SerialPortName to be closed. It
        /// does not unregister the frame handler itself.
        /// </summary>
        public void Stop()
        {
            Messenger.Default.Send(this.SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// Catches every exception raised while decoding, such as an index error on a short Data
        /// array or a parse error in the time reply. These are logged and shown rather than thrown
        /// back into the receive path.
        /// </summary>
        private void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            try
            {
                // The frame is turned back into bytes only to log it as hex. Decoding below works
                // on the frame object.
                byte[] recvBuffer = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.All).ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(recvBuffer));
                this.DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(string.Format("{0}-接收串口数据异常：{1}", CommonPara.DebugMcuName, ex));
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        public void DataAnalysis(BLEDoorLockFrame frame)
        {
            // Only CMD[0] is examined. Commands 0x00–0x03, 0x0A and 0x0B get an automatic reply,
            // while the other listed commands are only recorded. Any unlisted byte, such as 0x05,
            // falls to defaultMessage.
            switch (frame.CMD[0])
            {
                case 0x00:
                    // The count is passed before it is incremented, so the first heartbeat sees 0.
                    BeatsReply(beatsNum, frame);
                    beatsNum++;
                    break;
                case 0x01://产测码
                    GetMCUMessage(frame);
                    break;
                case 0x02://模块信息
                    GetModelWorkModule(frame);
                    break;
                case 0x03://切换工作模式
                    SendModelWorkModule(frame);
                    break;
                case 0x04: //重置模式
                    ResetModel_Reply(frame);
                    break;
                case 0x06: //DP下发指令
                    Cmd_Issuance(frame);
                    break;
                case 0x07: //DP上报指令
                    Report_Reply(frame);
                    break;
                case 0x08: //dp点查询
                    GetStatus(frame);
                    break;
                case 0x0A: //升级开始
                    UpgradeStart(frame);
                    break;
                case 0x0B: //升级传包
                    UpgradePacketSend(frame);
                    break;
                case 0xE1: //离线蓝牙时间
                    GetRealTime_Replay(frame);
                    break;
                case 0xE0: //离线蓝牙闪电开锁
                    OfflineFlash_Reply(frame);
                    break;
                case 0x0E: //无线测试指令
                    RFTest_Reply(frame);
                    break;
                case 0xE6: //下传动态密码
                    unlockDyPassword_Reply(frame);
                    break;
                default:
                    defaultMessage(frame);
                    break;
            }
        }


        #region 功能指令解析
        /// <summary>
        /// 心跳
        /// </summary>
        /// <param name="num"></param>
        /// <param name="frame"></param>
        private void BeatsReply(int num, BLEDoorLockFrame frame)
        {
            // Each handler follows this pattern: look up a display text in globalresdic, wrap it
            // with the frame as a received message, append it to BLEFrameMsgList, then publish it
            // for the view.
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            // The first heartbeat is answered with payload byte 0x00, and every later one with
            // 0x01.
            if (num == 0)
                BLEMcuSever.SendData((byte)0x00, (byte)0x00, out BaseRsp _, Ver, null, 1, 10);
            else
                BLEMcuSever.SendData((byte)0x00, (byte)0x01, out BaseRsp _, Ver, null, 1, 10);

        }

        /// <summary>
        /// 获取产测码
        /// </summary>
        /// <param name="frame"></param>
        private void GetMCUMessage(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            //设置模块工作参数
            BLEMcuSever.SendData((byte)0x01, this.Pid + this.ProVer, out BaseRsp _, Ver, null, 1, 10);
        }

        /// <summary>
        /// 获取模块工作信息
        /// </summary>
        /// <param name="frame"></param>
        private void GetModelWorkModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_WorkModule"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");

            // In MCUandModule mode the reply has an empty payload; else it carries the LED and
            // reset GPIO bytes, in that order.
            if (this.BleWorkModel == ModuleWorkModel.MCUandModule)
                BLEMcuSever.SendData((byte)0x02, (byte[])null, out BaseRsp _, Ver, null, 1, 10);
            else
                BLEMcuSever.SendData((byte)0x02, new byte[] { this.GPIO_LED, this.GPIO_Reset }, out BaseRsp _, Ver, null, 1, 10);

        }

        /// <summary>
        /// 设置模块工作信息
        /// </summary>
        /// <param name="frame"></param>
        private void SendModelWorkModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelWorkModule"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            // Data[0] values 0, 1 and 2 map to fixed status labels. Any other value is shown as
            // its decimal number, for example 5 becomes "5". An empty Data array throws, and
            // DataRecieved catches it.
            if (frame.Data[0] == 0x00)
                this.moduleWorkStatus = "未绑定";
            else if (frame.Data[0] == 0x01)
                this.moduleWorkStatus = "绑定未连接";
            else if (frame.Data[0] == 0x02)
                this.moduleWorkStatus = "绑定已连接";
            else
                this.moduleWorkStatus = frame.Data[0].ToString();

            //模块状态
            Messenger.Default.Send(this.moduleWorkStatus, "BLEDoorLockMcuShowWorkStatus");

            // Only MCUandModule mode answers the work-status frame.
            if (this.BleWorkModel == ModuleWorkModel.MCUandModule)
                BLEMcuSever.SendData((byte)0x03, (byte[])null, out BaseRsp _, Ver, null, 1, 10);
        }

        /// <summary>
        /// 重置模块
        /// </summary>
        public void ResetModel()
        {
            // Sends command 0x04 with no payload. The module's answer arrives as a 0x04 frame and
            // is only recorded by ResetModel_Reply.
            BLEMcuSever.SendData((byte)0x04, (byte[])null, out BaseRsp _, Ver, null, 1, 10);
        }

        /// <summary>
        /// BLE门锁 动态密码解锁
        /// </summary>
        /// <param name="pwd"></param>
        public void unlockDyPassword(string pwd)
        {
            // The payload is the ASCII bytes of the password followed by a 0x00 terminator, so
            // "1234" becomes 31 32 33 34 00. Non-ASCII characters are encoded as '?' by
            // Encoding.ASCII.
            List<byte> list = new List<byte>();
            byte[] bytes = Encoding.ASCII.GetBytes(pwd);
            list.AddRange(bytes);
            list.Add(0x00);
            BLEMcuSever.SendData((byte)0xE6, list.ToArray(), out BaseRsp _, Ver, null, 10, 5);
        }

        /// <summary>
        /// BLE门锁 动态密码解锁反馈
        /// </summary>
        /// <param name="frame"></param>
        private void unlockDyPassword_Reply(BLEDoorLockFrame frame)
        {
            // A first data byte of 0 selects the Message6 text. Any other value selects Message7.
            string replystr = frame.Data[0] == 0 ? SingletonInfo.GetInstance().globalresdic["Message6"].ToString() : SingletonInfo.GetInstance().globalresdic["Message7"].ToString();
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString() + "," + replystr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
        }

        /// <summary>
        /// BLE门锁 重置反馈
        /// </summary>
        /// <param name="frame"></param>
        private void ResetModel_Reply(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ResetModel"].ToString() + "," + SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
        }


        /// <summary>
        /// DP点下发指令
        /// </summary>
        /// <param name="frame"></param>
        private void Cmd_Issuance(BLEDoorLockFrame frame)
        {
            // Cleared first so text left over from an earlier frame is not shown if no subscriber
            // calls ShowIssuanceDetail this time.
            this.IssuceStr = "";
            //解析DP数据
            Messenger.Default.Send(frame.Data, "BLEDoorLockMcuDPUnpack");

            // MvvmLight delivers Send synchronously, so any text that a subscriber stored through
            // ShowIssuanceDetail during the unpack message is already in IssuceStr here.
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message20"].ToString() + "\r\n" + this.IssuceStr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");

            //解析DP上报数据
            Messenger.Default.Send(frame.Data, "BLEDoorLockMcuDPUnpackReport");
        }

        /// <summary>
        /// dp数据下发反馈
        /// </summary>
        public void ShowIssuanceDetail(string msg)
        {
            // Meant to be called from the handler of "BLEDoorLockMcuDPUnpack" while Cmd_Issuance
            // is waiting. A call made at any other time is overwritten by the next issuance.
            this.IssuceStr = msg;
        }

        /// <summary>
        /// DP点上报反馈
        /// </summary>
        /// <param name="frame"></param>
        private void Report_Reply(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
        }

        /// <summary>
        /// DP点查询反馈
        /// </summary>
        /// <param name="frame"></param>
        private void GetStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_GetStatus"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            //主动上报反馈
            Messenger.Default.Send("obj", "BLEDoorLockMcuReportObjDP");
        }

        /// <summary>
        /// OTA升级开始
        /// </summary>
        /// <param name="frame"></param>
        private void UpgradeStart(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgBufferSize"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Appends the first four data bytes, converted by Function.BytetoIn32, followed by "
            // Byte".
            msg.msg += Function.BytetoIn32(frame.Data.Take(4).ToArray()) + " Byte";
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            // Answers 0x0A with an empty payload and OtaVer as the frame version.
            BLEMcuSever.SendData((byte)0x0A, (byte[])null, out BaseRsp _, new byte[] { (byte)this.OtaVer }, null, 1, 10);
        }

        /// <summary>
        /// OTA升级传包
        /// </summary>
        /// <param name="frame"></param>
        private void UpgradePacketSend(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_UpgradeSend"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
            // Each packet frame gets the same empty 0x0B acknowledgement with OtaVer as the
            // version. The packet contents are not checked here.
            BLEMcuSever.SendData((byte)0x0B, (byte[])null, out BaseRsp _, new byte[] { (byte)this.OtaVer }, null, 1, 10);
        }

        /// <summary>
        /// 离线蓝牙获取时间
        /// </summary>
        private void GetRealTime()
        {
            // Sub-byte 0x00 asks for Unix time and 0x01 for the other time format.
            if (this.BleRealTime == BLERealTime.unixTime)
                BLEMcuSever.SendData((byte)0xE1, (byte)0x00, out BaseRsp _, Ver, null, 1, 10);
            else
                BLEMcuSever.SendData((byte)0xE1, (byte)0x01, out BaseRsp _, Ver, null, 1, 10);
        }

        /// <summary>
        /// 获取离线蓝牙时间
        /// </summary>
        /// <param name="frame"></param>
        private void GetRealTime_Replay(BLEDoorLockFrame frame)
        {
            // Data[0] = 0 means success. Data[1] then picks the layout: 0 is the field-by-field
            // time in Data[2..10], and any other value is a 13-digit ASCII millisecond count
            // followed by a zone in Data[15..16].
            string msg = "";
            if (frame.Data[0] == 0x00)
            {
                msg += "获取成功：";
                if (frame.Data[1] == 0x00)
                {
                    msg += "自定义时间 ";
                    // Data[2] is added to 2018 as an int before any string is joined, so 6 prints
                    // "2024年". A weekday byte of 0 is shown as 7.
                    msg += frame.Data[2] + 2018 + "年" + (int)frame.Data[3] + "月" + (int)frame.Data[4] + "日" +
                           (int)frame.Data[5] + "时" + (int)frame.Data[6] + "分" + (int)frame.Data[7] + "秒" + " 星期" +
                           ((((int)frame.Data[8] != 0) ? ((int)frame.Data[8]) : 7) + " ");
                    // The bytes are swapped so Data[9] is the high byte of a signed 16-bit zone on
                    // a little-endian host. A value of 800 gives "东8区", -500 gives "西-5区" because
                    // the sign is kept, and 0 falls into the "西" branch.
                    int wei = BitConverter.ToInt16(new byte[] { frame.Data[10], frame.Data[9] }, 0);
                    msg += wei > 0 ? "东" + wei / 100 + "区" : "西" + wei / 100 + "区";
                }
                else
                {
                    msg += "unix时间 ";
                    // Reads exactly 13 ASCII digits from Data[2..14] as milliseconds. Multiplying
                    // by 10000 converts them to 100-ns ticks. Non-digit text makes long.Parse
                    // throw, and DataRecieved catches it.
                    var str = Encoding.ASCII.GetString(frame.Data, 2, 13);
                    // The epoch is shifted to local time so the printed time is local rather than
                    // UTC.
                    DateTime start = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
                    TimeSpan toNow = new TimeSpan(long.Parse(str) * 10000);
                    msg += start.Add(toNow).ToString("yyyy-MM-dd HH:mm:ss") + " ";
                    // Same zone decoding as the other branch, read from Data[15] (high byte) and
                    // Data[16] (low byte).
                    int wei = BitConverter.ToInt16(new byte[] { frame.Data[16], frame.Data[15] }, 0);
                    msg += wei > 0 ? "东" + wei / 100 + "区" : "西" + wei / 100 + "区";
                }
            }
            else
                msg = "获取失败";

            BLEFrameMsg frametime = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString() + "\r\n" + msg,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(frametime);
            Messenger.Default.Send(frametime, "BLEDoorLockMCUShowMsg");
        }

        /// <summary>
        /// 离线蓝牙闪电开锁
        /// </summary>
        /// <param name="frame"></param>
        private void OfflineFlash_Reply(BLEDoorLockFrame frame)
        {
            // A first data byte of 0x00 shows the success text. Any other value shows the failure
            // text.
            string msg = (frame.Data[0] == 0x00) ? SingletonInfo.GetInstance().globalresdic["BLE_DoorStorageSucccess"].ToString() : SingletonInfo.GetInstance().globalresdic["BLE_DoorStorageFailure"].ToString();
            BLEFrameMsg fram = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString() + "," + msg,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(fram);
            Messenger.Default.Send(fram, "BLEDoorLockMCUShowMsg");
        }

        /// <summary>
        /// 无线测试指令反馈
        /// </summary>
        /// <param name="frame"></param>
        private void RFTest_Reply(BLEDoorLockFrame frame)
        {
            // The whole payload is decoded as ASCII and appended directly to the reply text, with
            // no separator.
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString() + Encoding.ASCII.GetString(frame.Data, 0, frame.Data.Length),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
        }

        /// <summary>
        /// 默认命令返回
        /// </summary>
        /// <param name="frame"></param>
        private void defaultMessage(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ModelReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(msg);
            Messenger.Default.Send(msg, "BLEDoorLockMCUShowMsg");
        }
        #endregion

        #region DP点指令

        /// <summary>
        /// 获取dp上报串口指令DPCID-8同步dp（扩展P6上报指令）
        /// </summary>
        /// <param name="dpinfo">Dp信息</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public byte[] GetCmd_Report(DpDataItem dpinfo, object value)
        {
            // Builds a full 0x07 frame: DP id, type byte, two-byte big-endian length, value, then
            // the header and checksum. The encoded DP must fit the fixed 1024-byte buffer, or the
            // copy throws.
            byte[] dpdata = new byte[1024];
            byte[] pack = new byte[6];
            int j = 0;

            // The id goes through its string form, so ids above 255 throw OverflowException.
            dpdata[j++] = byte.Parse(dpinfo.Id.ToString());
            // The raw type is tested on dpinfo.Type, and all others on dpinfo.Property.Type. A raw
            // value must be a byte[].
            if (dpinfo.Type == "raw")
            {
                dpdata[j++] = 0x00;
                // The length is written high byte first, so a 300-byte value gives 0x01 0x2C.
                dpdata[j++] = (byte)(((byte[])value).Length / 256);
                dpdata[j++] = (byte)(((byte[])value).Length % 256);
                Array.Copy((byte[])value, 0, dpdata, j, ((byte[])value).Length);
                j += ((byte[])value).Length;
            }
            else
            {
                switch (dpinfo.Property.Type)
                {
                    case "bool":
                        // Only a value whose string form is exactly "0" encodes as 0. Every other
                        // value encodes as 1.
                        byte i = (byte)((value.ToString() == "0") ? 0 : 1);
                        dpdata[j++] = 0x01;
                        dpdata[j++] = 0x00;
                        dpdata[j++] = 0x01;
                        dpdata[j++] = i;
                        break;
                    case "value":
                        // Non-array values are converted to Int32, and the BitConverter bytes are
                        // written in reverse, giving big-endian on a little-endian host: 300
                        // becomes 00 00 01 2C. A byte[] value needs at least four bytes and is
                        // written from index 3 down.
                        byte[] bytes = (value.GetType() == typeof(byte[])) ? ((byte[])value) : BitConverter.GetBytes(Convert.ToInt32(value));
                        dpdata[j++] = 0x02;
                        dpdata[j++] = 0x00;
                        dpdata[j++] = 0x04;
                        dpdata[j++] = bytes[3];
                        dpdata[j++] = bytes[2];
                        dpdata[j++] = bytes[1];
                        dpdata[j++] = bytes[0];
                        break;
                    case "string":
                        // String values are encoded with Encoding.Default. A byte[] value is
                        // copied as it is.
                        byte[] InPutBytes = (value.GetType() == typeof(string)) ? Encoding.Default.GetBytes(value.ToString()) : ((byte[])value);
                        dpdata[j++] = 0x03;
                        dpdata[j++] = (byte)(InPutBytes.Length / 256);
                        dpdata[j++] = (byte)(InPutBytes.Length % 256);
                        Array.Copy(InPutBytes, 0, dpdata, j, InPutBytes.Length);
                        j += InPutBytes.Length;
                        break;
                    case "enum":
                        dpdata[j++] = 0x04;
                        dpdata[j++] = 0x00;
                        dpdata[j++] = 0x01;
                        // A byte[] value sends its first byte. Any other value is converted to a byte.
                        dpdata[j++] = (byte)((value.GetType() == typeof(byte[])) ? ((byte[])value)[0] : Convert.ToByte(value));
                        break;
                    case "bitmap":
                        // A non-array value is read as spaced hex pairs. "01 FF" has length 5, so
                        // (5+1)/3 = 2 bytes are produced.
                        byte[] bitmap = (value.GetType() == typeof(byte[])) ? ((byte[])value) : (GetComByte(Convert.ToString(value), (Convert.ToString(value).Length + 1) / 3));
                        int num = bitmap.Length;
                        dpdata[j++] = 0x05;
                        dpdata[j++] = (byte)(num / 256);
                        dpdata[j++] = (byte)(num % 256);
                        Array.Copy(bitmap, 0, dpdata, j, num);
                        j += num;
                        break;
                }
            }
            #region
            //记录指令数据字节长度
            pack[0] = 0x55;
            // The six-byte head is the 0x55 0xAA header, the version Ver[0], command 0x07, and the
            // DP data length j, high byte first.
            pack[1] = 0xaa;
            pack[2] = Ver[0];
            pack[3] = 0x07;
            pack[4] = (byte)(j / 256);
            pack[5] = (byte)(j % 256);
            // Six head bytes, j data bytes and one checksum byte. A bool DP has j = 5, so the
            // frame is 12 bytes.
            byte[] realpack = new byte[j + 7];
            pack.CopyTo(realpack, 0);
            Array.Copy(dpdata, 0, realpack, pack.Length, j);
            // The checksum covers every byte before it, header included.
            realpack[j + 6] = Sumcheck(realpack, j + 6);
            #endregion
            return realpack;

        }

        /// <summary>
        /// 计算子字符串个数
        /// </summary>
        /// <param name="str"></param>
        /// <param name="substring"></param>
        private int SubstringCount(string str, string substring)
        {
            // Counts non-overlapping occurrences by measuring how much text removal shortens the
            // string. For "a,b,c" with "," the result is (5 − 3) / 1 = 2. An empty substring
            // passes Contains but makes Replace throw.
            if (str.Contains(substring))
            {
                string strReplaced = str.Replace(substring, "");
                return (str.Length - strReplaced.Length) / substring.Length;
            }
            return 0;
        }

        /// <summary>
        /// Reads two hex digits at every third position, so "01 FF" gives 0x01 0xFF. Pairs must be
        /// separated by one character, or Substring runs past the end and throws. The array is len
        /// long, one byte for each pair. Both branches do the same thing.
        /// </summary>
        private byte[] GetComByte(string str, int len)
        {
            var res = new byte[len];
            var k = 0;
            // If the string holds more pairs than len, res[k] goes out of range. Fewer pairs leave
            // the trailing bytes at zero.
            for (var i = 0; i < str.Length; i += 3)
            {
                if (str.IndexOf(" ") == -1)
                {
                    res[k] = (Convert.ToByte(str.Substring(i, 2), 16));
                    k++;
                }
                else
                {
                    res[k] = (Convert.ToByte(str.Substring(i, 2), 16));
                    k++;
                }
            }
            return res;
        }

        /// <summary>
        /// 获取校验和
        /// </summary>
        /// <param name="memorySpage">要校验的数据</param>
        /// <param name="length">要校验的长度</param>
        /// <returns></returns>
        public byte Sumcheck(byte[] memorySpage, int length)
        {
            // Sums the first length bytes into an int and keeps its low byte, which is the sum mod
            // 256 on a little-endian host. For example, 0x55 + 0xAA + 0x01 = 0x100 gives 0x00.
            // length must not exceed the array length.
            int sum = 0;
            for (int i = 0; i < length; i++)
            {
                sum += memorySpage[i];
            }
            byte[] bytes = BitConverter.GetBytes(sum);
            return bytes[0];
        }
        #endregion

        /// <summary>
        ///密码解锁
        /// </summary>
        public void unlockPassword(string pwd)
        {
            // Sent as command 0xE6, like the dynamic password, but with 0x0D 0x02 and a two-byte
            // big-endian length ahead of the ASCII bytes. For example, "123456" becomes 0D 02 00
            // 06 31 32 33 34 35 36 00.
            List<byte> list = new List<byte>();
            list.Add(0x0D);
            list.Add(0x02);
            byte[] bytes = Encoding.ASCII.GetBytes(pwd);
            list.Add((byte)(bytes.Length / 256));
            list.Add((byte)(bytes.Length % 256));
            list.AddRange(bytes);
            list.Add(0x00);
            BLEMcuSever.SendData((byte)0xE6, list.ToArray(), out BaseRsp _, Ver, null, 10, 5);
        }

        /// <summary>
        /// Writes the bytes as given with no added header or checksum, so it suits complete frames
        /// such as GetCmd_Report's output.
        /// </summary>
        public void SendData(byte[] bytes)
        {
            this.BLEMcuSever.SendData(bytes);
        }

        /// <summary>
        /// 上报指令
        /// </summary>
        /// <returns></returns>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // Normal reports go out as command 0x07, and record reports as 0xE0.
            byte cid = dType == DpDataType.Normal ? (byte)0x07 : (byte)0xE0;
            // A DPCmdInfo sends its DpCmdBytes and is also passed to SendData. Anything else is
            // cast with "as byte[]", so a value of another type arrives as null. tType is cast
            // directly to BleDoorLockDpTimeType, and the method returns whatever SendData returns.
            if (data is DPCmdInfo)
                return this.BLEMcuSever.SendData(cid, GetReportByte((data as DPCmdInfo).DpCmdBytes, dType, (BleDoorLockDpTimeType)tType),
                    out BaseRsp rs, Ver, data as DPCmdInfo, 10, 5);
            return this.BLEMcuSever.SendData(cid, GetReportByte(data as byte[], dType, (BleDoorLockDpTimeType)tType), out BaseRsp rso, Ver, null, 10, 5);
        }

        /// <summary>
        /// 组装上报data
        /// </summary>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType, BleDoorLockDpTimeType tType)
        {
            // Normal data is sent as is. Record data gets a time prefix: 0x01 for module time,
            // 0x03 followed by the MCU's Unix time, or 0x02 for no time.
            if (dType == DpDataType.Normal)
                return bytes;
            List<byte> datalist = new List<byte>();
            if (tType == BleDoorLockDpTimeType.ModuleReport)
                datalist.Add(0x01);
            else if (tType == BleDoorLockDpTimeType.McuReport)
            {
                datalist.Add(0x03);
                // Milliseconds since the local-time epoch, written as decimal ASCII digits. This
                // is the same digit form that GetRealTime_Replay parses.
                long nowtime = (long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1))).TotalMilliseconds;
                datalist.AddRange(Encoding.Default.GetBytes(nowtime.ToString()));
            }
            else
                datalist.Add(0x02);
            datalist.AddRange(bytes);
            return datalist.ToArray();
        }
    }
}
