/*
 * Acts as the module end of a BLE door-lock serial link. Start registers DataRecieved for frames
 * that open with 0x55 0xAA and then asks the MCU for its firmware info. DataAnalysis sends each
 * incoming frame to a handler chosen by its first command byte. Each handler builds a BLEFrameMsg,
 * may store it in BLEFrameMsgList, broadcasts it to the UI through Messenger and, for some
 * commands, answers through BLECloudSever. BLECloudSever, Ver and dpmodel are shared by all of
 * these handlers and must be set before frames arrive. For a firmware update, StartOtaUpgrade runs
 * first, its 0x0A reply sets otaVer, and TransOtaFile then uses otaVer to choose how packet
 * offsets are encoded.
 */
using DebugHelper.Common;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model;
using Tuya.Util;
using Tuya.Module;
using DebugHelper.Common.Model.Msg;

namespace DebugHelper.Ble.BLL
{
    /// <summary>
    /// Derives from BLEBaseBLL, which provides the SerialPortName and IsTransferringFile members
    /// used here.
    /// </summary>
    public class BLEDoorLockCloudBLL : BLEBaseBLL
    {
        /// <summary>
        /// 需要传输的ota文件
        /// </summary>
        public byte[] OtaBinByte;

        /// <summary>
        /// Set by GetMCUMessage from the first 8 characters of the 0x01 reply. It keeps its
        /// previous value when that reply is 8 characters or shorter.
        /// </summary>
        public string Pid { get; set; }
        /// <summary>
        /// Holds the text after those 8 characters in the same 0x01 reply.
        /// </summary>
        public string ProVer { get; set; }
        /// <summary>
        /// LED and reset GPIO numbers come from the first two payload bytes of a non-empty 0x02
        /// reply.
        /// </summary>
        public byte GPIO_LED { get; set; }
        public byte GPIO_Reset { get; set; }
        public ModuleWorkModel BleWorkModel { get; set; }
        public BLERealTime BleRealTime { get; set; }
        /// <summary>
        /// sendModelWorkModule maps this status to the single data byte of command 0x03.
        /// </summary>
        public BLEModelStatus moduleWorkStatus { get; set; }
        /// <summary>
        /// Every outgoing frame goes through this object, and Start checks that its connection is
        /// open. Handlers call it without a null check, so it must be set before frames are
        /// received.
        /// </summary>
        public BLEDoorLockCloudSever BLECloudSever;
        /// <summary>
        /// Ver[0] is passed as the version on every SendData call and written as byte 2 of frames
        /// built by the GetCmd_Report methods. A new array holds 0.
        /// </summary>
        public byte[] Ver = new byte[1];
        /// <summary>
        /// 业务数据解析类
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();

        //下发报告处理
        private string ReportStr = "";

        /// <summary>
        /// Used only as the pattern when the receive handler is registered. It carries just the two
        /// header bytes.
        /// </summary>
        private  readonly BLEDoorLockFrame frame_pattern;

        /// <summary>
        /// Grows by one entry for most received frames and is never trimmed here. Report (0x07),
        /// status (0x08) and offline-cache (0xE0) messages are broadcast but not added.
        /// </summary>
        public List<BLEFrameMsg> BLEFrameMsgList;

        /// <summary>
        /// Data-point definitions. They are used to render DP payloads as text and, in ReportCmd,
        /// to look up a DP by id.
        /// </summary>
        public DpModel dpmodel;

        /// <summary>
        /// Taken from the version byte of the 0x0A reply. A value of 1 makes TransOtaFile encode
        /// offsets with Int32toByte; any other value uses Int2ByteArray.
        /// </summary>
        private int otaVer = 0;

        public BLEDoorLockCloudBLL()
        {
            // The same 0x55 0xAA pair is written as the first two bytes of every frame built by
            // GetCmd_Report and GetCmd_Report_E0.
            frame_pattern = new BLEDoorLockFrame
            {
                Header = new byte[] { 0x55, 0xAA }
            };
            BLEFrameMsgList = new List<BLEFrameMsg>();
        }

        /// <summary>
        /// Does nothing when there is no server or its connection is closed. The handler is
        /// registered before the 0x01 request is sent, so the MCU's reply is caught.
        /// </summary>
        public void Start()
        {
            if (BLECloudSever != null && BLECloudSever.ConnectEntity.IsOpen)
            {
                BLECloudSever.FrameHandler.RegisterFrameReceivedHandler(frame_pattern, DataRecieved);
                sendToGetMCUMessage();
            }
        }

        /// <summary>
        /// Asks the listener of CloseSerialPort to close the port named by SerialPortName. The
        /// frame handler registered in Start is not removed here.
        /// </summary>
        public void Stop()
        {
            Messenger.Default.Send(this.SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// Compared with BitConverter.ToString of the first 8 bytes of an 0xE6 payload. It must
        /// therefore use uppercase, hyphen-separated hex, for example bytes 31..38 give
        /// "31-32-33-34-35-36-37-38".
        /// </summary>
        public string dypwd { get; set; }

        /// <summary>
        /// ReportCmd sends DP ids in this list as complete 0xE0 frames that carry a timestamp. All
        /// other ids go out as command 0x07.
        /// </summary>
        private List<int> E0DPList = new List<int>{ 12, 13, 14, 15, 16, 17, 18, 19, 21, 41, 42, 43 };

        /// <summary>
        /// 接收帧拆包
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            DataRecievedDetail(sender, frame);
        }
        private void DataRecievedEx(object sender, BLEDoorLockFrame frame)
         {
            DataRecievedDetail(sender, frame);
          }
        /// <summary>
        /// 接收数据解析
        /// </summary>
        /// <param name="frame"></param>
        private void DataRecievedDetail(object sender, BLEDoorLockFrame frame)
        {
            try
            {
                // Rebuilds version, command, length and data bytes from the frame for logging
                // only. Header and checksum are not included.
                var rsparr = Tuya.Util.CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Version | FrameFieldType.Cmd | FrameFieldType.Len | FrameFieldType.Data).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(rsparr));
                // Any exception from parsing or replying is caught below, for example an index
                // error on a short payload. The frame is then dropped after the error is logged
                // and shown.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(string.Format("{0}-接收串口数据异常：{1}", CommonPara.DebugCloudName, ex));
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// Public, so a frame can be passed in directly without the serial handler. Command bytes
        /// not listed here, such as 0x05 or 0x09, reach defaultMessage, which only logs them.
        /// </summary>
        public void DataAnalysis(BLEDoorLockFrame frame)
        {
            switch (frame.CMD[0])
            {
                case 0x00:
                    BeatsReply(frame);
                    break;
                case 0x01:
                    GetMCUMessage(frame);
                    break;
                case 0x02:
                    GetModelWorkModule(frame);
                    break;
                case 0x03:
                    ModelWorkModule_Reply(frame);
                    break;
                case 0x04:
                    ResetModel_Reply(frame);
                    break;
                case 0x06:
                    Cmd_Issuance(frame);
                    break;
                case 0x07:
                    Report_Reply(frame);
                    break;
                case 0x08:
                    GetStatus(frame);
                    break;
                case 0x0A:
                    UpgradeStart_Reply(frame);
                    break;
                case 0x0B:
                    UpgradePacketSend_Reply(frame);
                    break;
                case 0xE1:
                    GetRealTime_Replay(frame);
                    break;
                case 0xE0:
                    OfflineFlash_Reply(frame);
                    break;
                case 0x0E:
                    RFTest_Reply(frame);
                    break;
                case 0xE6:
                    unlockDyPassword(frame);
                    break;
                default:
                    defaultMessage(frame);
                    break;
            }
        }

        #region 0X00-心跳
        /// <summary>
        /// 发送心跳
        /// </summary>
        public void SendBeats()
        {
            // Heartbeat is command 0x00 with one data byte, 0x00.
            BaseRsp rspObject;
            BLECloudSever.SendData((byte)0x00, (byte)0x00, out rspObject, Ver);
        }

        /// <summary>
        /// 处理心跳响应
        /// </summary>
        /// <param name="frame"></param>
        private void BeatsReply(BLEDoorLockFrame frame)
        {
            // A heartbeat from the MCU is only logged and shown. No answer is sent from here.
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(reply);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X01-MCU固件信息请求
        /// <summary>
        /// 发送MCU固件信息请求
        /// </summary>
        public void sendToGetMCUMessage()
        {
            BaseRsp rspObject;
            // The MCU info request is command 0x01 with no body.
            BLECloudSever.SendData<BaseReq, BaseRsp>((byte)0x01, null, out rspObject, Ver);
        }

        /// <summary>
        /// 处理MCU固件信息请求响应
        /// </summary>
        /// <param name="frame"></param>
        private void GetMCUMessage(BLEDoorLockFrame frame)
        {
            // The payload is read as UTF-8 text. For example "ABCD12341.0.2" gives Pid "ABCD1234"
            // and ProVer "1.0.2". With 8 or fewer characters both properties keep their earlier
            // values, which start as null, and those values are still broadcast.
            string str = System.Text.Encoding.UTF8.GetString(frame.Data);
            if (str.Length > 8)
            {
                Pid = str.Substring(0, 8);
                ProVer = str.Substring(8);
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((new string[] { Pid, ProVer }), "BLEDoorLockCloudMessageStrShow");

            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + "\r\nPID=" + Pid + ", MCU_Version=" + ProVer,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(replay, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X02-模块工作模式请求
        /// <summary>
        /// 发送模块工作模式请求
        /// </summary>
        public void sendToGetModelWorkModule()
        {
            BaseRsp rspObject;
            BLECloudSever.SendData<BaseReq, BaseRsp>((byte)0x02, null, out rspObject, Ver);
        }
        /// <summary>
        /// 处理模块工作模式请求响应
        /// </summary>
        /// <param name="frame"></param>
        private void GetModelWorkModule(BLEDoorLockFrame frame)
        {
            string s = "";
            // An empty payload means MCUandModule mode; otherwise the first two bytes are the LED
            // and reset GPIO numbers.
            if (frame.Data.Length == 0)
            {
                this.BleWorkModel = ModuleWorkModel.MCUandModule;
                s = "\r\n" + SingletonInfo.GetInstance().globalresdic["BLE_WorkModule_1"].ToString();
            }
            else
            {
                this.BleWorkModel = ModuleWorkModel.ModuleSigle;
                GPIO_LED = frame.Data[0];
                // A one-byte payload makes this index throw. DataRecievedDetail catches the
                // exception, so no message is shown for the frame.
                GPIO_Reset = frame.Data[1];
                s = "\r\n" + SingletonInfo.GetInstance().globalresdic["BLE_WorkModule_2"].ToString() + " LED:" + GPIO_LED + ",RESET:" + GPIO_Reset;
                // The GPIO pair is sent to the UI only in single-module mode. In MCUandModule mode
                // the UI gets just the log message.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new int[] { GPIO_LED, GPIO_Reset }, "BLEDoorLockCloudMessageIntShow");
            }

            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + s,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(reply);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X3-模块工作方式设置
        /// <summary>
        /// 发送模块工作模式
        /// </summary>
        public void sendModelWorkModule()
        {
            byte arrlist = 0;
            // Stays 0, the unbound value, when the status matches none of the three states.
            if (this.moduleWorkStatus == BLEModelStatus.unbind)
            {
                arrlist = 0x00;
            }
            else if (this.moduleWorkStatus == BLEModelStatus.bindUnconnect)
            {
                arrlist = 0x01;
            }
            else if (this.moduleWorkStatus == BLEModelStatus.bindConnect)
            {
                arrlist = 0x02;
            }
            BaseRsp rspObject;
            // Sends the mapped status as a one-byte body: 0 for unbind, 1 for bindUnconnect, 2 for
            // bindConnect.
            BLECloudSever.SendData((byte)0x03, arrlist, out rspObject, Ver);
        }

        /// <summary>
        /// 处理模块工作模式设置响应
        /// </summary>
        /// <param name="frame"></param>
        private void ModelWorkModule_Reply(BLEDoorLockFrame frame)
        {
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(reply);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X04-模块状态重置
        /// <summary>
        /// 处理模块状态重置响应
        /// </summary>
        private void ResetModel_Reply(BLEDoorLockFrame frame)
        {
            // Logs the reset request and then acknowledges it with an empty command 0x04 frame.
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_ResetModel"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(reply);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");

            BaseRsp rspObject;
            BLECloudSever.SendData<BaseReq, BaseRsp>((byte)0x04, null, out rspObject, Ver);
        }
        #endregion

        #region 0X06-指令下发(BLE)
        /// <summary>
        /// 处理指令下发响应
        /// </summary>
        private void Cmd_Issuance(BLEDoorLockFrame frame)
        {
            // An 0x06 frame is only logged. No acknowledgement is sent.
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(reply);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X07-处理MCU指令上报
        /// <summary>
        /// 上报指令响应
        /// </summary>
        /// <param name="frame"></param>
        private void Report_Reply(BLEDoorLockFrame frame)
        {
            ReportStr = "";
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + "\r\n" + ReportStr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            bool isKnow = false;
            // dataPointBLL turns the raw DP payload into text using dpmodel. It clears isKnow when
            // the data cannot be matched, and the message is then marked as a warning.
            string showStr = dataPointBLL.GetDpShowText(frame.Data, this.dpmodel, ref isKnow);
            reply.msg += "\r\n" + showStr + "\r\n";
            if (!isKnow)
            {
                reply.msgType = MsgType.Waring;
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");

            BaseRsp rspObject;
            // After the report is shown, it is acknowledged with an empty command 0x07 frame.
            BLECloudSever.SendData<BaseReq, BaseRsp>((byte)0x07, null, out rspObject, Ver);
        }

        /// <summary>
        /// 显示指令下发不同版本的具体内容，只能在指令下发状态下生效
        /// </summary>
        /// <param name="msg"></param>
        public void ShowIssuanceDetail(string msg)
        {
            ReportStr = msg;
        }
        #endregion

        #region 0X08-获取模块的当前运行状态(状态上报)
        /// <summary>
        /// 发送获取模块的状态
        /// </summary>
        public void SendToGetStatus()
        {
            // The status request is command 0x08 with no body.
            BaseRsp rspObject;
            BLECloudSever.SendData<BaseReq, BaseRsp>((byte)0x08, null, out rspObject, Ver);
        }

        /// <summary>
        /// 处理模块状态上报
        /// </summary>
        /// <param name="frame"></param>
        private void GetStatus(BLEDoorLockFrame frame)
        {
            // Decodes the payload the same way as Report_Reply, but sends no acknowledgement.
            ReportStr = "";
            BLEFrameMsg reply = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + "\r\n" + ReportStr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            bool isKnow = false;
            string showStr = dataPointBLL.GetDpShowText(frame.Data, this.dpmodel, ref isKnow);
            reply.msg += "\r\n" + showStr + "\r\n";
            if (!isKnow)
            {
                reply.msgType = MsgType.Waring;
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reply, "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0X0A-MCU固件升级开始
        /// <summary>
        /// 开始OTA升级
        /// </summary>
        public void StartOtaUpgrade()
        {
            if (OtaBinByte == null || OtaBinByte.Length == 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            BaseRsp rspObject;
            // The 0x0A body is the total firmware length converted by Int32toByte. The MCU's reply
            // to this sets otaVer.
            BLECloudSever.SendData((byte)0x0A, Function.Int32toByte(OtaBinByte.Length), out rspObject, Ver);
        }

        /// <summary>
        /// 升级开始响应
        /// </summary>
        /// <param name="frame"></param>
        private void UpgradeStart_Reply(BLEDoorLockFrame frame)
        {
            // The protocol choice is read from the frame's version field, not from its data.
            otaVer = frame.Version[0];
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(otaVer.ToString(), "BLEDoorLockCloudOtaProtocolVer");
        }
        #endregion

        #region 0X0B-MCU固件升级包传输
        /// <summary>
        /// 开始传输OTA升级文件
        /// </summary>
        /// <param name="packageSize">传输包大小</param>
        public void TransOtaFile(string packageSize)
        {
            // The IsTransferringFile flag is also cleared on this early return, as the finally
            // block does after a transfer.
            if (OtaBinByte == null || OtaBinByte.Length == 0)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                IsTransferringFile = false;
                return;
            }
            // The transfer runs on a background task so the caller does not wait for every packet.
            // The finally block clears IsTransferringFile whether the transfer ends normally or
            // throws.
            Task task = new Task(() =>
            {
                try
                {
                    ///每次传输的长度
                    List<byte> byteSend = new List<byte>();
                    // A non-numeric size throws FormatException and a size of 0 throws
                    // DivideByZeroException. Both are caught below. Example: a 1000-byte file with
                    // size "256" gives wholebag 3 and leftbag 232.
                    int length = int.Parse(packageSize);
                    int wholebag = OtaBinByte.Length / length;
                    int leftbag = OtaBinByte.Length % length;

                    BaseRsp tempRspObject;
                    for (int i = 0; i < wholebag; i++)
                    {
                        byteSend.Clear();
                        // Each packet starts with its byte offset, followed by up to length bytes
                        // of the file. For the example above the offsets are 0, 256 and 512.
                        byteSend.AddRange(otaVer == 1 ? Function.Int32toByte(i * length) : Function.Int2ByteArray(i * length));
                        byteSend.AddRange(OtaBinByte.Skip(i * length).Take(length));
                        BaseRsp rspObject;
                        BLECloudSever.SendData((byte)0x0B, byteSend.ToArray(), out rspObject, Ver);

                        // The 5 ms pause follows each full packet only. The remainder and final
                        // packets are sent without it.
                        Thread.Sleep(5);
                    }
                    byteSend.Clear();
                    if (leftbag > 0)
                    {
                        // The remainder packet starts at wholebag * length, offset 768 in the
                        // example, and carries the last leftbag bytes.
                        byteSend.AddRange(otaVer == 1 ? Function.Int32toByte(wholebag * length) : Function.Int2ByteArray(wholebag * length));
                        byteSend.AddRange(OtaBinByte.Skip(wholebag * length).Take(leftbag));
                        BaseRsp rspObject1;
                        BLECloudSever.SendData((byte)0x0B, byteSend.ToArray(), out rspObject1, Ver);
                    }
                    byteSend.Clear();
                    // A last packet follows with only the offset equal to the file length, 1000 in
                    // the example, and no data.
                    byteSend.AddRange(otaVer == 1 ? Function.Int32toByte(OtaBinByte.Length) : Function.Int2ByteArray(OtaBinByte.Length));
                    BLECloudSever.SendData((byte)0x0B, byteSend.ToArray(), out tempRspObject, Ver);
                }
                catch (Exception ex)
                {
                    CommonPara.Log.Error("蓝牙门锁云调试助手-升级包传输失败：" + ex);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    IsTransferringFile = false;
                }
            });
            task.Start();
        }

        /// <summary>
        /// 处理升级包传输响应
        /// </summary>
        private void UpgradePacketSend_Reply(BLEDoorLockFrame frame)
        {
            // Replies to individual packets are only logged. Nothing here waits for them before
            // the next packet is sent.
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 0XE1-实时时钟同步
        /// <summary>
        /// 实时时钟同步响应
        /// </summary>
        /// <param name="frame"></param>
        private void GetRealTime_Replay(BLEDoorLockFrame frame)
        {
            string timeTypeStr = "";
            List<byte> byteSend = new List<byte>();
            // Reply is a leading 0x00, then the time type echoed back, then the time bytes: 4 of
            // seconds or 8 of milliseconds.
            byteSend.Add(0x00);
            byteSend.Add(frame.Data[0]);
            // Type byte 0x00 selects the 4-byte seconds value; any other value selects the 8-byte
            // milliseconds value. An empty payload throws on the read above.
            if (frame.Data[0] == 0x00)
            {
                timeTypeStr = SingletonInfo.GetInstance().globalresdic["BLE_TimeType1"].ToString();
                byte[] timeBytes = CalculateUTC_s();
                byteSend.AddRange(timeBytes);
            }
            else
            {
                timeTypeStr = SingletonInfo.GetInstance().globalresdic["BLE_TimeType2"].ToString();
                byte[] timeBytes = CalculateUTC_ms();
                byteSend.AddRange(timeBytes);
            }
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + "  " + timeTypeStr,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");
            BaseRsp rspObject;
            BLECloudSever.SendData((byte)0xE1, byteSend.ToArray(), out rspObject, Ver);
        }

        /// <summary>
        /// 计算当前时间的秒级UTC时间
        /// </summary>
        /// <returns></returns>
        private byte[] CalculateUTC_s()
        {
            // The epoch is moved into local time and then subtracted from local DateTime.Now, so
            // the difference is the time elapsed since 1970-01-01 UTC. Array.Reverse turns
            // BitConverter's little-endian bytes into big-endian order on little-endian hosts. For
            // example, 1 second gives 00 00 00 01.
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Seconds fit 32 bits; the millisecond count below takes 64.
            byte[] datetime = BitConverter.GetBytes((int)(long)(DateTime.Now - time).TotalSeconds);
            Array.Reverse(datetime);
            return datetime;
        }

        /// <summary>
        /// 计算当前时间的毫秒级UTC时间
        /// </summary>
        /// <returns></returns>
        private byte[] CalculateUTC_ms()
        {
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // The same calculation as CalculateUTC_s, kept as a 64-bit millisecond count, giving 8
            // bytes in big-endian order.
            byte[] datetime = BitConverter.GetBytes((long)(DateTime.Now - time).TotalMilliseconds);
            Array.Reverse(datetime);
            return datetime;
        }
        #endregion

        #region 0XE0-离线缓存读取
        /// <summary>
        /// 离线缓存读取响应
        /// </summary>
        /// <param name="frame"></param>
        private void OfflineFlash_Reply(BLEDoorLockFrame frame)
        {
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            byte[] dpcmd = null;
            // The first payload byte is a flag. For 0x01 and 0x02 the DP data starts at byte 1.
            // For 0x03, 13 bytes of time text come before it. For any other flag no DP data is
            // decoded and the message is marked as a warning.
            if (frame.Data[0] == 0x01)
            {
                replay.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["ModuleTime"].ToString();
                dpcmd = frame.Data.Skip(1).Take(frame.Data.Length - 1).ToArray();
            }
            else if (frame.Data[0] == 0x02)
            {
                replay.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["NullTime"].ToString();
                dpcmd = frame.Data.Skip(1).Take(frame.Data.Length - 1).ToArray();
            }
            else if (frame.Data[0] == 0x03)
            {

                // Bytes 1 to 13 are read as text and parsed as milliseconds since the epoch.
                // Multiplying by 10000 gives ticks of 100 ns; for example "0000000001000" is 1000
                // ms, or 10,000,000 ticks, which is 1 second after the epoch. Fewer than 14 bytes,
                // or non-digit text, throws.
                string timeStr = System.Text.Encoding.Default.GetString(frame.Data, 1, 13);
                DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                var jetlag = new TimeSpan(long.Parse(timeStr) * 10000);//TimeSpan类型的时间间隔，这种方式更精确
                replay.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["MCUTime"].ToString() + ": " + startTime.Add(jetlag).ToString("yyyy-MM-dd HH:mm:ss");
                // The count passed to Take is larger than what remains, but Take stops at the end
                // of the array, so every byte from index 14 on is taken.
                dpcmd = frame.Data.Skip(14).Take(frame.Data.Length - 1).ToArray();
            }
            else
            {
                replay.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["ReportFlagErr"].ToString();
                replay.msgType = MsgType.Waring;
            }
            if (dpcmd != null)
            {
                bool isKnow = false;
                string showStr = dataPointBLL.GetDpShowText(dpcmd, this.dpmodel, ref isKnow);
                replay.msg += "\r\n" + showStr + "\r\n";
                if (!isKnow)
                {
                    replay.msgType = MsgType.Waring;
                }
            }

            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");

            BaseRsp rspObject;
            // Every 0xE0 frame is acknowledged with a single 0x00 byte, whatever its flag was.
            BLECloudSever.SendData((byte)0xE0, (byte)0x00, out rspObject, Ver);
        }
        #endregion

        #region 0X0E-RF测试
        /// <summary>
        /// RF测试响应
        /// </summary>
        /// <param name="frame"></param>
        private void RFTest_Reply(BLEDoorLockFrame frame)
        {
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString() ,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");

            BaseRsp rspObject;
            // Acknowledges command 0x0E by passing a BaseRsp whose Ret is false as the body.
            BLECloudSever.SendData((byte)0x0E, new BaseRsp() { Ret = false }, out rspObject, Ver);
        }
        #endregion

        #region 0XE6-动态密码开锁
        /// <summary>
        /// 动态密码请求响应
        /// </summary>
        /// <param name="frame"></param>
        private void unlockDyPassword(BLEDoorLockFrame frame)
        {
            byte[] sendbyte = new byte[8];
            // Array.Copy throws if the payload is shorter than 8 bytes, and DataRecievedDetail
            // catches the exception. Only the first 8 bytes take part in the comparison.
            Array.Copy(frame.Data, 0, sendbyte, 0, 8);
            string str = BitConverter.ToString(sendbyte);
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"] + "  pwd:" + str,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");

            BaseRsp rspObject;
            // Answers 0x00 when the hex text matches dypwd and 0x01 otherwise. A null dypwd never
            // matches.
            if (str == this.dypwd)
            {
                BLECloudSever.SendData((byte)0xE6, (byte)0x00, out rspObject, Ver);
            }
            else
            {
                BLECloudSever.SendData((byte)0xE6, (byte)0x01, out rspObject, Ver);
            }
        }
        #endregion

        #region 未知cmd处理
        /// <summary>
        /// Fallback for unhandled command bytes. It stores and shows the frame but sends no reply.
        /// </summary>
        private void defaultMessage(BLEDoorLockFrame frame)
        {
            BLEFrameMsg replay = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_MCUReply"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            BLEFrameMsgList.Add(replay);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send((replay), "BLEDoorLockCloudShowMsg");
        }
        #endregion

        #region 指令转换
        /// <summary>
        /// 打包主动上报
        /// </summary>
        /// <param name="dpinfo"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public byte[] GetCmd_Report(DpDataItem dpinfo, object value)
        {
            // Builds a complete 0x07 frame: 55 AA, Ver[0], 07, a two-byte length, then the DP (id,
            // type, two-byte length, value), then a checksum. For example, bool DP 1 with value
            // "1" and Ver[0]=0 gives 55 AA 00 07 00 05 01 01 00 01 01 0F. The 0F is the low byte
            // of 0x10F, the sum of the first 11 bytes.
            byte[] data = new byte[1024];
            byte[] header = new byte[6];
            int i = 0;

            // The DP id is parsed from its text form, so an id above 255 throws OverflowException.
            data[i++] = byte.Parse(dpinfo.Id.ToString());                                                                    //dpid
            // Raw is chosen by dpinfo.Type. Every other type is chosen by dpinfo.Property.Type,
            // and a type not listed below leaves only the id byte in the data.
            if (dpinfo.Type == "raw")
            {
                data[i++] = 0x00;
                byte[] temp = (byte[])value;
                // Lengths are written high byte first. For example, 300 bytes gives 01 2C.
                data[i++] = (byte)(temp.Length / 256);
                data[i++] = (byte)(temp.Length % 256);
                Array.Copy((byte[])value, 0, data, i, temp.Length);
                i = i + temp.Length;
            }
            else
            {
                switch (dpinfo.Property.Type)
                {
                    case "bool":
                        // Only the text "0" gives false. Any other value, including a byte array,
                        // gives 1.
                        byte boolvalue = (byte)((value.ToString() == "0") ? 0 : 1);
                        data[i++] = 0x01;                                //0x01表示是bool类型
                        data[i++] = 0x00;
                        data[i++] = (byte)1;
                        data[i++] = boolvalue;
                        break;
                    case "value":
                        //存储the dpValue in network order
                        byte[] temParr = (value.GetType() == typeof(byte[])) ? (byte[])value : BitConverter.GetBytes(Convert.ToInt32(value));
                        data[i++] = 0x02;
                        data[i++] = 0x00;
                        data[i++] = (byte)(sizeof(int));
                        // An int goes through little-endian BitConverter, and writing bytes 3 to 0
                        // makes it big-endian: 300 gives 2C 01 00 00, written as 00 00 01 2C. A
                        // byte[] value is written with its first four bytes in reversed order.
                        data[i++] = temParr[3];
                        data[i++] = temParr[2];
                        data[i++] = temParr[1];
                        data[i++] = temParr[0];
                        break;
                    case "string":
                        // String values are encoded with Encoding.Default. A byte[] value is
                        // copied as it is.
                        byte[] tempstr = (value.GetType() == typeof(string)) ? System.Text.Encoding.Default.GetBytes(value.ToString()) : (byte[])value;
                        data[i++] = 0x03;
                        data[i++] = (byte)(tempstr.Length / 256);
                        data[i++] = (byte)(tempstr.Length % 256);
                        Array.Copy(tempstr, 0, data, i, tempstr.Length);
                        i = i + tempstr.Length;
                        break;
                    case "enum":
                        data[i++] = 0x04;
                        data[i++] = 0x00;
                        data[i++] = 0x01;
                        // A string value is always sent as enum index 0. A byte[] value sends its
                        // first byte.
                        data[i++] = (value.GetType() == typeof(string)) ? (byte)0 : ((byte[])value)[0];
                        break;
                    case "bitmap":
                        // Text bitmaps are parsed by GetComByte as hex pairs, such as "01 0A".
                        byte[] bitmap = (value.GetType() == typeof(byte[])) ? (byte[])value : GetComByte(value.ToString(), value.ToString().Length);
                        int len = bitmap.Length;
                        data[i++] = 0x05;
                        data[i++] = (byte)(len / 256);
                        data[i++] = (byte)(len % 256);
                        Array.Copy(bitmap, 0, data, i, len);
                        i += len;
                        break;
                }
            }

            header[0] = 0x55;
            header[1] = 0xaa;
            header[2] = Ver[0];
            header[3] = (byte)0x07;
            // The frame length field counts only the DP bytes in data, not the header or checksum.
            header[4] = (byte)(i / 256);
            header[5] = (byte)(i % 256);

            // i + 7 covers 6 header bytes, i data bytes and 1 checksum byte. The checksum is
            // computed over everything before it.
            byte[] resultarr = new byte[i + 7];
            header.CopyTo(resultarr, 0);
            Array.Copy(data, 0, resultarr, header.Length, i);
            resultarr[i + 6] = Sumcheck(resultarr, i + 6);

            return resultarr;
        }

        /// <summary>
        /// Builds an 0xE0 frame. After the 6 header bytes it holds flag 0x03, a 13-byte time field,
        /// the DP bytes and a checksum. This matches the 0x03 layout that OfflineFlash_Reply
        /// parses.
        /// </summary>
        public byte[] GetCmd_Report_E0(DpDataItem dpinfo, object value)
        {
            byte[] data = new byte[1024];
            byte[] header = new byte[7];
            int i = 0;
            data[i++] = byte.Parse(dpinfo.Id.ToString());                                                                    //dpid
            if (dpinfo.Type == "raw")
            {
                data[i++] = 0x00;
                byte[] temp = (byte[])value;
                data[i++] = (byte)(temp.Length / 256);
                data[i++] = (byte)(temp.Length % 256);
                Array.Copy((byte[])value, 0, data, i, temp.Length);
                i = i + temp.Length;
            }
            else
            {
                switch (dpinfo.Property.Type)
                {
                    case "bool":
                        // Unlike GetCmd_Report, a byte[] is accepted here: an empty array or a
                        // first byte of 0 gives 0, and anything else gives 1.
                        byte boolvalue = (byte)((value is byte[] bytes) ? ((bytes.Length == 0 || bytes[0] == 0) ? 0 : 1) : ((value.ToString() == "0") ? 0 : 1));
                        data[i++] = 0x01;  //0x01表示是bool类型
                        data[i++] = 0x00;
                        data[i++] = (byte)1;
                        data[i++] = boolvalue;
                        break;
                    case "value":
                        //存储the dpValue in network order
                        byte[] temParr = (value.GetType() == typeof(byte[])) ? ((byte[])value).Reverse().ToArray() : BitConverter.GetBytes(Convert.ToInt32(value));
                        data[i++] = 0x02;
                        data[i++] = 0x00;
                        data[i++] = (byte)(sizeof(int));
                        data[i++] = temParr[3];
                        data[i++] = temParr[2];
                        data[i++] = temParr[1];
                        data[i++] = temParr[0];
                        break;
                    case "string":
                        byte[] tempstr = (value.GetType() == typeof(string)) ? System.Text.Encoding.Default.GetBytes(value.ToString()) : (byte[])value;
                        data[i++] = 0x03;
                        data[i++] = (byte)(tempstr.Length / 256);
                        data[i++] = (byte)(tempstr.Length % 256);
                        Array.Copy(tempstr, 0, data, i, tempstr.Length);
                        i = i + tempstr.Length;
                        break;
                    case "enum":
                        data[i++] = 0x04;
                        data[i++] = 0x00;
                        data[i++] = 0x01;
                        data[i++] = (value.GetType() == typeof(string)) ? (byte)0 : ((byte[])value)[0];
                        break;
                    case "bitmap":
                        byte[] bitmap = (value.GetType() == typeof(byte[])) ? (byte[])value : GetComByte(value.ToString(), value.ToString().Length);
                        int len = bitmap.Length;
                        data[i++] = 0x05;
                        data[i++] = (byte)(len / 256);
                        data[i++] = (byte)(len % 256);
                        Array.Copy(bitmap, 0, data, i, len);
                        i += len;
                        break;
                }
            }

            header[0] = 0x55;
            header[1] = 0xaa;
            header[2] = Ver[0];
            header[3] = (byte)0xE0;
            // The length field counts the flag byte, the 13 time bytes and the DP bytes, which is
            // i + 14.
            header[4] = (byte)((i + 14) / 256);
            header[5] = (byte)((i + 14) % 256);
            header[6] = (byte)3;
            byte[] nowtime = Function.CalculateUTC(DateTime.Now);
            byte[] timearr = new byte[13];
            // Whatever Function.CalculateUTC returns is right-aligned in the 13-byte field, and
            // unused leading bytes stay zero. A result longer than 13 bytes makes the copy throw.
            Array.Copy(nowtime, 0, timearr, 13 - nowtime.Length, nowtime.Length);
            // i + 21 covers 7 header bytes, 13 time bytes, i DP bytes and 1 checksum byte. The
            // checksum at index i + 20 sums all bytes before it.
            byte[] resultarr = new byte[i + 21];
            header.CopyTo(resultarr, 0);
            Array.Copy(timearr, 0, resultarr, header.Length, 13);
            Array.Copy(data, 0, resultarr, header.Length + 13, i);
            resultarr[i + 20] = Sumcheck(resultarr, i + 20);

            return resultarr;
        }

        /// <summary>
        /// 将字符转换为字节
        /// </summary>
        /// <param name="str"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private byte[] GetComByte(string str, int len)
        {
            // Buffer is sized to the string length, so it holds more bytes than there are hex
            // pairs; only the filled part is returned.
            byte[] buffer = new byte[len];
            // Reads two hex digits every three characters, so input must look like "01 0A FF".
            // That string (length 8) gives positions 0, 3 and 6, bytes 01 0A FF, and num 3.
            int num = 0;
            for (int i = 0; i < str.Length; i = i + 3)
            {
                if (str.IndexOf(" ") == -1)
                {
                    buffer[num++] = Convert.ToByte(str.Substring(i, 2), 16);
                }
                else
                {
                    buffer[num++] = Convert.ToByte(str.Substring(i, 2), 16);
                }
            }
            return buffer.Take(num).ToArray();
        }

        /// <summary>
        /// 求和校验
        /// </summary>
        /// <param name="memorySpage"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public byte Sumcheck(byte[] memorySpage, int length)
        {
            // The bytes are added into an int and byte 0 of its BitConverter form is returned. On
            // little-endian hosts that is the sum modulo 256.
            int recsum = 0;
            for (int i = 0; i < length; i++)
            {
                recsum = recsum + memorySpage[i];
            }
            return BitConverter.GetBytes(recsum)[0];
        }
        #endregion

        #region 发送指令
        /// <summary>
        /// 下发指令
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="devId"></param>
        /// <returns></returns>
        public bool SendDpInfo(object obj, string devId)
        {
            // DPCmdInfo objects go through ReportCmd. Anything else is cast with as, so a value
            // that is not a byte[] becomes null, and it is sent as command 0x07.
            if(obj is DPCmdInfo)
                ReportCmd(obj as DPCmdInfo);
            else
            {
                BaseRsp outRsp;
                BLECloudSever.SendData((byte)0x07, obj as byte[], out outRsp, Ver, null, 10, 5); 
            }
            return true;
        }

        private void ReportCmd(DPCmdInfo cmdInfo)
        {
            // Byte 0 of the command bytes is read as the DP id.
            int dpid = cmdInfo.DpCmdBytes[0];
            if (E0DPList.Contains(dpid))
            {
                // If no DP in dpmodel has this id, dp stays a new DpDataItem and is packed as it
                // is.
                DpDataItem dp = new DpDataItem();
                for (int i = 0; i < this.dpmodel.Dp_Data.Count; i++)
                {
                    if (this.dpmodel.Dp_Data[i].Id == dpid)
                    {
                        dp = this.dpmodel.Dp_Data[i];
                        break;
                    }
                }
                // The first four bytes are dropped, leaving only the value. In the layout
                // GetCmd_Report writes, those are id, type and two length bytes. Fewer than four
                // bytes gives a negative array size and throws.
                byte[] databyte = new byte[cmdInfo.DpCmdBytes.Length - 4];
                for (int i = 0; i < cmdInfo.DpCmdBytes.Length-4; i++)
                {
                    databyte[i] = cmdInfo.DpCmdBytes[i+4];
                }
                byte[] sendbyte = this.GetCmd_Report_E0(dp, databyte);

                // The complete 0xE0 frame, with header and checksum already built, is passed to a
                // SendData overload that takes only the bytes.
                BLECloudSever.SendData(sendbyte);
            }
            else
            {
                BaseRsp outRsp;
                // All other DP ids are sent as command 0x07, with cmdInfo passed along to
                // SendData.
                BLECloudSever.SendData((byte)0x07, cmdInfo.DpCmdBytes, out outRsp, Ver, cmdInfo, 10, 5);
            }
        }
        #endregion
    }
}
