/*
 * Acts as the MCU end of a BLE serial link: frames that match the 0x55 0xAA header pattern arrive
 * through PortSever, are dispatched on their command byte, and each handler posts a display
 * message and, for some commands, sends a reply. The public methods send MCU-initiated commands
 * through the same PortSever, always tagged with the shared portVer byte. Start must run on an
 * open port; it registers the receive handler, arms isFirstStart for the heartbeat reply and sends
 * the MCU version. Firmware transfer follows the sequence 0xEA, 0xEB, 0xEC, then repeated 0xED,
 * then 0xEE. Each step relies on fields set by the step before it: OtaTransEveryLen from 0xEA, the
 * file length, CRC32 and version from 0xEB, and the part and package counters from 0xEC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Tuya.Module;
using Tuya.Util;
using System.Threading.Tasks;
using MessengerCmd = DebugHelper.Common.MessengerCmd;
using System.IO;
using System.Threading;

namespace DebugHelper.Ble.BLL
{
    /// <summary>
    /// Mcu模式下的业务流程
    /// </summary>
    public class BLEMcuBLL : BLEBaseBLL
    {
        /// <summary>
        /// User-set values that the handlers read (ProVer, Pid, OTA limits, hardware version). The
        /// 0xEA handler also writes OtaTransEveryLen here, and the success path of 0xEE overwrites
        /// ProVer.
        /// </summary>
        public BLEMcuModel DataModel;
        /// <summary>
        /// Must be assigned and open before Start; every reply and command in this class goes out
        /// through it.
        /// </summary>
        public BLESever PortSever;

        /// <summary>
        /// Start registers the receive handler with whichever instance is held here at that moment;
        /// only frames matching its header and version are delivered to DataRecieved.
        /// </summary>
        private BLEDoorLockFrame framePattern;

        //数据点转换工具类
        private DataPointBLL dataPointBLL = new DataPointBLL();

        //OTA升级文件夹
        private string otaHistoryFileDir;

        //OTA升级升级文件的临时缓存文件路径
        private string otaTempFilePath;

        //已发送的数据段的编号
        private int currentFilePartNo;

        //已接收的数据包的编号
        private int recvPackageNo;

        //升级文件的长度
        private int otaFileLen;

        //升级文件的CRC32值
        private uint otaCrc32;

        //升级文件的版本号
        private string otaFileVer;

        /// <summary>
        /// Sets up a default frame pattern and the OTA file locations under singlePointDir; it does
        /// not touch the port.
        /// </summary>
        public BLEMcuBLL()
        {
            // A one-byte array is zero-initialised, so the default protocol version byte is 0x00
            // until SetFramePattern is called.
            portVer = new byte[1];
            var fbp = new BLEDoorLockFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer,
            };
            framePattern = fbp;

            // Finished firmware images are moved into this folder after a successful transfer; the
            // in-progress image is kept in the single temp file below.
            otaHistoryFileDir = Path.Combine(singlePointDir, "OtaHistory");
            otaTempFilePath = Path.Combine(singlePointDir, "OtaUpdateFile.bin");
            // Creating the folder here gives the File.Move at the end of a successful transfer a
            // destination that exists.
            if (!Directory.Exists(otaHistoryFileDir))
            {
                Directory.CreateDirectory(otaHistoryFileDir);
            }
        }
        /// <summary>
        /// 设置通讯版本
        /// </summary>
        /// <param name="ver"></param>
        public void SetFramePattern(string ver)
        {
            // The text must parse as an int (FormatException otherwise) and is then cast to a
            // single byte, e.g. "3" becomes 0x03; the new array also becomes the version sent with
            // every later frame.
            portVer = new byte[] { (byte)int.Parse(ver) };
            var fbp = new BLEDoorLockFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer,
            };
            framePattern = fbp;
        }

        /// <summary>
        /// 开始监听串口数据接收
        /// </summary>
        public void Start()
        {
            // When PortSever is null or its port is closed, nothing is registered and no error is
            // raised.
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
            {
                //订阅串口数据
                PortSever.FrameHandler.RegisterFrameReceivedHandler<BLEDoorLockFrame>(framePattern, DataRecieved);
                // isFirstStart set here makes the first heartbeat reply after Start carry status
                // 0.
                ShowMessageId = PortSever.SendMessageId;
                isFirstStart = true;
                SendMcuVer();
            }
        }

        /// <summary>
        /// Only broadcasts a close request for SerialPortName through the messenger; whichever
        /// listener owns the port does the actual closing.
        /// </summary>
        public void Stop()
        {
            //断开串口
            Messenger.Default.Send<string>(SerialPortName,MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 收到串口数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            // Any exception from a handler lands here, e.g. an index error on a frame whose data
            // is too short, or a parse error. It is logged and shown, and no reply frame is sent
            // for that frame.
            try
            {
                // Rebuilds the version, cmd, length and data fields without the header, for the
                // hex log line.
                var sp = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Version | FrameFieldType.Cmd | FrameFieldType.Len | FrameFieldType.Data).ToArray();
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-接收的串口数据为：{Function.ByteToHexStr(sp)}");
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-接收串口数据异常：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(BLEDoorLockFrame frame)
        {
            // Only the first CMD byte selects the handler; codes not listed, such as 0x05 or 0x0A,
            // fall through to DefaultSend with the Ble type.
            switch (frame.CMD[0])
            {
                case 0x00:
                    RecvHeartbeat(frame);
                    break;
                case 0x01:
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02:
                    RecvModuleWorkMode(frame);
                    break;
                case 0x03:
                    RecvModuleWorkStatus(frame);
                    break;
                case 0x04:
                    RecvResetModule(frame);
                    break;
                case 0x06:
                    RecvCmdDown(frame);
                    break;
                case 0x07:
                    RecvReportStatus(frame);
                    break;
                case 0x08:
                    RecvQueryStatus(frame);
                    break;
                case 0x09:
                    RecvModuleUnbound(frame);
                    break;
                case 0x0E:
                    RecvRfTest(frame);
                    break;
                case 0xE0:
                    RecvOffLineFlash(frame);
                    break;
                case 0xE1:
                    RecvRealTime(frame);
                    break;
                case 0xE2:
                    RecvModifyBroadcastInterval(frame);
                    break;
                case 0xE4:
                    RecvCloseCalcTime(frame);
                    break;
                case 0xE5:
                    RecvEnableLowPower(frame);
                    break;
                case 0xE7:
                    RecvDisconnectBluetooth(frame);
                    break;
                case 0xE8:
                    RecvMcuVersion(frame);
                    break;
                case 0xE9:
                    RecvAutoMcuVersion(frame);
                    break;
                case 0xEA:
                    RecvOtaUpgradeReq(frame);
                    break;
                case 0xEB:
                    RecvOtaUpgradeFileInfo(frame);
                    break;
                case 0xEC:
                    RecvOtaUpgradeOffsetReq(frame);
                    break;
                case 0xED:
                    RecvOtaUpgradeData(frame);
                    break;
                case 0xEE:
                    RecvOtaUpgradeEnd(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.Ble);
                    break;
            }
        }

        /// <summary>
        /// 收到心跳包
        /// </summary>
        private void RecvHeartbeat(BLEDoorLockFrame frame)
        {
            var ms3 = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(ms3);

            // The reply status is 0 for the first heartbeat after Start and 1 for every later one,
            // until Start runs again.
            byte status;
            if (isFirstStart)
            {
                status = 0;
                isFirstStart = false;
            }
            else
            {
                status = 1;
            }
            PortSever.SendData<byte, BaseRsp>(0x00, status, out _, portVer, null);
        }

        /// <summary>
        /// 收到查询产品信息的请求
        /// </summary>
        private void RecvQryPrdInfo(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message4"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(ms);
            //执行发送操作
            List<byte> data = new List<byte>();
            // The payload is the product key bytes immediately followed by the version string
            // bytes, with no separator or length field; both are encoded with Encoding.Default.
            data.AddRange(System.Text.Encoding.Default.GetBytes(DataPointInfo.Pro_Key));
            data.AddRange(System.Text.Encoding.Default.GetBytes(DataModel.ProVer));

            // This text is only the log or display label passed to SendData; it is not part of the
            // payload.
            string dpoint = SingletonInfo.GetInstance().globalresdic["WIFI_SendPd"].ToString() + "PID:" + DataPointInfo.Pro_Key + " MCU_Ver:" + DataModel.ProVer + ")";
            PortSever.SendData<byte[], BaseRsp>(0x01, data.ToArray(), out _, portVer, cmdInfo: null, text: dpoint);
        }

        /// <summary>
        /// 收到查询模组工作模式的请求
        /// </summary>
        /// <param name="frame"></param>
        private void RecvModuleWorkMode(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Cmd_QueryWorkMode"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // This command is answered only in MCUandModule mode; in any other mode an error is
            // shown and no reply is sent.
            if (DataModel.WorkModel != ModuleWorkModel.MCUandModule)
            {
                ms.msg = ms.msg + "\r\n" + SingletonInfo.GetInstance().globalresdic["ModeNoSupport"].ToString();
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);

            // Replies with command 0x02 and no data, but only in MCUandModule mode; other modes
            // get the error message above and no reply.
            if (DataModel.WorkModel == ModuleWorkModel.MCUandModule)
            {
                PortSever.SendData<byte[], BaseRsp>(0x02, null, out _, portVer, null);
            }
        }

        /// <summary>
        /// 当模组恢复出厂设置后，收到工作状态变更通知
        /// </summary>
        private void RecvModuleWorkStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            //0x00:未绑定，0x01：已绑定未连接，0x02：已绑定已连接
            if (frame.Data[0] == 0x00)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["BLE_Unbound"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["BLE_BindedNotConnected"].ToString();
            }
            else if (frame.Data[0] == 0x02)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["BLE_BindedConnected"].ToString();
            }
            else
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);

            //不做业务处理，只回复通知
            PortSever.SendData<byte[], BaseRsp>(0x03, null, out _, portVer, null);
        }

        /// <summary>
        /// 收到重置模组的请求
        /// </summary>
        private void RecvResetModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到下发命令
        /// </summary>
        private void RecvCmdDown(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            bool bRes = true;
            // GetDpShowText clears bRes when it cannot decode the DP bytes; the text is still
            // appended and the message is flagged as an error.
            string s = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref bRes);
            ms.msg += "\r\n" + s;
            if (!bRes)
            {
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);

            // The received DP bytes are echoed back unchanged as a 0x07 status report, whether or
            // not they decoded cleanly.
            PortSever.SendData<byte[], BaseRsp>(0x07, frame.Data, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 收到上报状态的应答
        /// </summary>
        private void RecvReportStatus(BLEDoorLockFrame frame)
        {
            var ms = new BLEFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // 0x00 in the first data byte means the status report was accepted; any other value is
            // shown as an error.
            if (frame.Data[0] == 0x00)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["Message2"].ToString();
            }
            else
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["Message3"].ToString();
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);
        }
        /// <summary>
        /// 收到查询DP状态的请求
        /// </summary>
        private void RecvQueryStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(ms);

            // Reporting runs on a pool thread, so the receive handler returns at once. Each
            // matching DP is sent as its own 0x07 frame, and send order follows the Dp_Data list.
            Task.Run(() =>
            {
                if (DataPointInfo != null && DataPointInfo.Dp_Data != null && DataPointInfo.Dp_Data.Count > 0)
                {
                    DataPointInfo.Dp_Data.ForEach(p =>
                    {
                        // Only DPs of type "obj" are reported, and DPs whose mode is down-only are
                        // skipped; a DP without a current value is logged instead of sent.
                        if (p.Type == "obj" && p.Mode != CommonPara.DpOnlyDown)
                        {
                            var val = dataPointBLL.GetObjDpValue(p);
                            if (val != null)
                            {
                                PortSever.SendData<byte[], BaseRsp>(0x07, val, out _, portVer, cmdInfo: null);
                            }
                            else
                            {
                                CommonPara.Log.Info(string.Format(CommonPara.DebugMcuName + "-状态上报时，DP数据为空，dp_id：{0},dp_name：{1}", p.Id, p.Name));
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// 收到解绑
        /// </summary>
        /// <param name="frame"></param>
        private void RecvModuleUnbound(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
            };
            // 0x00 means unbinding succeeded; any other value is shown as a failure.
            if (frame.Data[0] == 0x00)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["ModuleUnboundSuc"].ToString();
            }
            else
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["ModuleUnboundErr"].ToString();
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到射频测试
        /// </summary>
        private void RecvRfTest(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The data is treated as JSON text decoded with Encoding.Default. A null result or Ret
            // false counts as failure, while malformed JSON throws and is caught in DataRecieved.
            RfTestInfo info = JsonConvert.DeserializeObject<RfTestInfo>(System.Text.Encoding.Default.GetString(frame.Data));
            if (info == null || (!info.Ret))
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["RfTest"].ToString() + SingletonInfo.GetInstance().globalresdic["Fail"].ToString();
                ms.msgType = MsgType.Error;
            }
            else
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["RfTest"].ToString() + SingletonInfo.GetInstance().globalresdic["Success"].ToString() + "\r\n";
                ms.msg = ms.msg + "RSSI: " + info.Rssi;
            }
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到离线数据上报
        /// </summary>
        private void RecvOffLineFlash(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
            };
            if (frame.Data[0] == 0x00)
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["ReportSuc"].ToString();
            }
            else
            {
                ms.msg = SingletonInfo.GetInstance().globalresdic["ReportFail"].ToString();
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到对时
        /// </summary>
        private void RecvRealTime(BLEDoorLockFrame frame)
        {
            // GetRealTimeResult builds the whole display message; no reply is sent from here.
            SendToShowControl(GetRealTimeResult(frame));
        }

        /// <summary>
        /// 收到修改广播间隔时间
        /// </summary>
        private void RecvModifyBroadcastInterval(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // Any non-zero first data byte marks the message as an error; the text itself is the
            // same for success and failure.
            if (frame.Data[0] != 0x00)
            {
                ms.msgType = MsgType.Error;
            }
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到是否断电时则关闭系统运算
        /// </summary>
        private void RecvCloseCalcTime(BLEDoorLockFrame frame)
        {
            // Result frames for 0xE4 and, below, 0xE5 share the 0xE2 handling because all three
            // carry a single status byte.
            RecvModifyBroadcastInterval(frame);
        }
        private void RecvEnableLowPower(BLEDoorLockFrame frame)
        {
            RecvModifyBroadcastInterval(frame);
        }

        /// <summary>
        /// 收到断开蓝牙
        /// </summary>
        private void RecvDisconnectBluetooth(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到MCU版本号
        /// </summary>
        private void RecvMcuVersion(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(ms);

            // Replies to 0xE8 with the same firmware and hardware version payload that SendMcuVer
            // sends under 0xE9.
            SendMcuVerInfo(0xE8);
        }

        /// <summary>
        /// 收到自动请求MCU版本号
        /// </summary>
        private void RecvAutoMcuVersion(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            // Only displayed; no reply is sent for 0xE9.
            SendToShowControl(ms);
        }

        /// <summary>
        /// 收到OTA升级
        /// </summary>
        private void RecvOtaUpgradeReq(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeReq"].ToString()
            };
            // The request must carry exactly two bytes, the largest package length the sender can
            // take; any other length is shown as an error and not answered.
            if (frame.Data == null || frame.Data.Length != 2)
            {
                ms.msgType = MsgType.Error;
                ms.msg = ms.msg + "\r\n" + SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                SendToShowControl(ms);
                return;
            }
            SendToShowControl(ms);

            List<byte> data = new List<byte>();
            // The reply is the OtaSupport key byte, one byte per dot-separated part of ProVer,
            // then the agreed package length.
            data.Add((byte)DataModel.OtaSupport.Key);
            DataModel.ProVer.Split('.').ToList().ForEach(p =>
            {
                data.Add((byte)int.Parse(p));
            });
            // The agreed length is the smaller of the requested maximum and the configured
            // MaxSinglePackageLen, e.g. a request of 512 with "256" configured gives 256.
            var lenMax = Function.Byte2int(frame.Data.Take(2).ToArray());
            var maxSinglePackageLen = int.Parse(DataModel.MaxSinglePackageLen);
            var reLen = lenMax > maxSinglePackageLen ? maxSinglePackageLen : lenMax;
            data.AddRange(Function.Int2ByteArray(reLen));

            // Stored as text for the later offset and data steps, which parse it again; a value of
            // 0 would make the offset step divide by zero.
            DataModel.OtaTransEveryLen = reLen.ToString();

            PortSever.SendData<byte[], BaseRsp>(0xEA, data.ToArray(), out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 收到OTA升级文件信息
        /// </summary>
        private void RecvOtaUpgradeFileInfo(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeFileInfo"].ToString() + "\r\n"
            };

            // The expected layout is 8 bytes PID, 3 version bytes, 16 bytes MD5, 4 bytes length
            // and 4 bytes CRC32, 35 bytes in all. Data shorter than 11 bytes throws at the version
            // indexers and gets no reply.
            var pid = System.Text.Encoding.Default.GetString(frame.Data.Take(8).ToArray());
            // Each version byte is printed in decimal, e.g. bytes 1, 2, 3 give "1.2.3"; this
            // string is later compared with ProVer and saved as ProVer on success.
            otaFileVer = frame.Data[8].ToString("d") + "." + frame.Data[9].ToString("d") + "." + frame.Data[10].ToString("d");
            var md5 = Function.ByteToHexStr(frame.Data.Skip(11).Take(16).ToArray()).Trim().Replace(" ", "").ToUpper();
            otaFileLen = Function.BytetoIn32(frame.Data.Skip(27).Take(4).ToArray());
            otaCrc32 = Function.ByteToUint(frame.Data.Skip(31).Take(4).ToArray());

            ms.msg = ms.msg + $"PID: {pid}, Version: V{otaFileVer}, MD5: {md5}, FileLen: {otaFileLen}, CRC32: {otaCrc32}";

            SendToShowControl(ms);

            var dataList = new List<byte>();
            // Checks run in order and the first failure wins: 0x01 for a PID mismatch, 0x02 when
            // ProVer parses and is equal to or newer than the offered version (1.2.0 against 1.2.0
            // gives 0x02), 0x03 when the file exceeds OtaMaxLen in KB ("512" allows 524288 bytes),
            // and 0x00 otherwise.
            if (pid != DataModel.Pid)
            {
                dataList.Add(0x01);
            }
            else if (Version.TryParse(DataModel.ProVer, out Version current) && current >= new Version(otaFileVer))
            {
                dataList.Add(0x02);
            }
            else if (otaFileLen > (int.Parse(DataModel.OtaMaxLen) * 1024))
            {
                dataList.Add(0x03);
            }
            else
            {
                dataList.Add(0x00);
            }

            // After the result byte, the reply carries the current temp file's length (4 bytes),
            // CRC32 (4 bytes) and MD5 (16 bytes), or zeros in all 24 bytes when no temp file
            // exists.
            if (File.Exists(otaTempFilePath))
            {
                dataList.AddRange(Function.Int32toByte((int)new FileInfo(otaTempFilePath).Length));
                dataList.AddRange(Function.UintToByte(Function.GetFileCrc32Value(otaTempFilePath)));
                dataList.AddRange(Function.HexStringToBytes(Function.GetFileMd5(otaTempFilePath).Trim()));
            }
            else
            {
                dataList.AddRange(Function.Int32toByte(0));
                dataList.AddRange(Function.Int32toByte(0));
                dataList.AddRange(new byte[16]);
            }

            PortSever.SendData<byte[], BaseRsp>(0xEB, dataList.ToArray(), out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 收到MCU请求偏移量
        /// </summary>
        private void RecvOtaUpgradeOffsetReq(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeOffsetReq"].ToString() + "\r\n"
            };

            // The requested offset comes from the first four data bytes.
            var offset = Function.BytetoIn32(frame.Data.Take(4).ToArray());
            ms.msg = ms.msg + "Offset: " + offset;

            SendToShowControl(ms);

            var everyLen = int.Parse(DataModel.OtaTransEveryLen);
            // The offset is rounded down to a whole part, e.g. offset 1000 with a part length of
            // 256 gives part 3 and a reply of 768. recvPackageNo restarts at 0, so the next data
            // packet must be numbered 0.
            currentFilePartNo = offset / everyLen;
            recvPackageNo = 0;
            if (offset % everyLen != 0)
            {
                offset = currentFilePartNo * everyLen;
            }

            PortSever.SendData<byte[], BaseRsp>(0xEC, Function.Int32toByte(offset), out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 收到OTA升级数据
        /// </summary>
        private void RecvOtaUpgradeData(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeData"].ToString() + "\r\n"
            };
            // A data frame needs at least 7 bytes, the 6 header bytes plus one byte of content;
            // anything shorter is answered with 0x04.
            if (frame.Data == null || frame.Data.Length < 7)
            {
                ms.msg = ms.msg + SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                ms.msgType = MsgType.Error;
                SendToShowControl(ms);

                PortSever.SendData<byte, BaseRsp>(0xED, 0x04, out _, portVer, cmdInfo: null);
                return;
            }

            // The layout is a 2-byte package number, a 2-byte content length and a 2-byte CRC16,
            // followed by the content.
            var partNo = Function.Byte2int(frame.Data.Take(2).ToArray());
            var packageLen = Function.Byte2int(frame.Data.Skip(2).Take(2).ToArray());
            var packCrcData = frame.Data.Skip(4).Take(2).ToArray();

            // Unlike the number and length, the CRC16 is read with BitConverter, which uses the
            // machine's byte order.
            var packageCrc = BitConverter.ToUInt16(packCrcData, 0);
            var fileData = frame.Data.Skip(6).Take(frame.Data.Length - 6).ToArray();

            ms.msg = ms.msg + $"PackageNo: {partNo}, PackageLen: {packageLen}, CRC16: {packageCrc}";

            SendToShowControl(ms);

            // Checks run in order and the first failure wins: 0x01 for an unexpected package
            // number, 0x02 for a length field that does not match the content, 0x03 for a CRC16
            // mismatch, and 0x04 for content longer than the agreed part length.
            byte res = 0x00;
            if (partNo != this.recvPackageNo)
            {
                res = 0x01;
            }
            else if (packageLen != (frame.Data.Length - 6))
            {
                res = 0x02;
            }
            else if (packageCrc != Function.GetCrc16Value(fileData))
            {
                res = 0x03;
            }
            else if (packageLen > int.Parse(DataModel.OtaTransEveryLen))
            {
                res = 0x04;
            }

            if (res == 0x00)
            {
                //保存文件
                try
                {
                    // A transfer that starts at part 0 discards any earlier temp file; a resumed
                    // transfer keeps it and writes over it in place.
                    if (currentFilePartNo == 0 && File.Exists(otaTempFilePath))
                    {
                        File.Delete(otaTempFilePath);
                    }

                    using (FileStream fsw = new FileStream(otaTempFilePath, FileMode.OpenOrCreate))
                    {
                        // Each part is written at part number times part length, e.g. part 3 with
                        // length 256 lands at byte 768, so resending from a rounded offset
                        // overwrites the same region.
                        fsw.Seek(currentFilePartNo * int.Parse(DataModel.OtaTransEveryLen), SeekOrigin.Begin);
                        fsw.Write(fileData, 0, fileData.Length);
                        fsw.Flush();
                        fsw.Close();
                    }
                    // Both counters advance only after a successful write; a rejected packet
                    // leaves them unchanged, so the next packet must again carry the same number.
                    // A write failure is reported as 0x04.
                    currentFilePartNo++;
                    recvPackageNo++;
                }
                catch (Exception ex)
                {
                    CommonPara.Log.Error($"{CommonPara.DebugMcuName}-将OTA数据保存为文件失败：{ex}");
                    res = 0x04;
                }
            }
            // A 5 ms pause comes before every data reply, whether accepted or rejected.
            Thread.Sleep(5);
            PortSever.SendData<byte, BaseRsp>(0xED, res, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 收到OTA升级结束
        /// </summary>
        private void RecvOtaUpgradeEnd(BLEDoorLockFrame frame)
        {
            BLEFrameMsg ms = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeEnd"].ToString()
            };
            SendToShowControl(ms);

            // The result is 0x03 when no temp file exists, 0x01 when its length differs from the
            // one announced in 0xEB, 0x02 when its CRC32 differs, and 0x00 otherwise.
            byte res = 0x00;
            if (!File.Exists(otaTempFilePath))
            {
                res = 0x03;
            }
            else
            {
                if (new FileInfo(otaTempFilePath).Length != otaFileLen)
                {
                    res = 0x01;
                }
                else if (otaCrc32 != Function.GetFileCrc32Value(otaTempFilePath))
                {
                    res = 0x02;
                }
            }

            PortSever.SendData<byte, BaseRsp>(0xEE, res, out _, portVer, cmdInfo: null);

            // After a success reply, ProVer takes the new version, so later version and product
            // replies report it. The temp file moves into the history folder under a timestamped
            // name, so the next transfer starts without a temp file.
            if (res == 0x00)
            {
                //保存新版本号
                DataModel.ProVer = otaFileVer;

                //备份升级固件
                File.Move(otaTempFilePath, Path.Combine(otaHistoryFileDir, "OtaUpdateFile_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin"));
            }
        }

        /// <summary>
        /// 重置模组
        /// </summary>
        public void ResetModule()
        {
            PortSever.SendData<byte[], BaseRsp>(0x04, null, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 发送对时请求
        /// </summary>
        public void GetRealTime()
        {
            // Sends the RealTime selection's key, cast to one byte, as the only data byte.
            PortSever.SendData<byte, BaseRsp>(0xE1, (byte)DataModel.RealTime.Key, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 发送射频测试
        /// </summary>
        public void RfTest()
        {
            PortSever.SendData<byte[], BaseRsp>(0x0E, null, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 是否开启低功耗
        /// </summary>
        public void EnabledLowPower()
        {
            PortSever.SendData<byte, BaseRsp>(0xE5, (byte)DataModel.EnabledLowPower.Key, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 修改广播间隔时间
        /// </summary>
        public void ModifyBroadcastInterval()
        {
            try
            {
                // The interval must be an integer from 0 to 100; empty and out-of-range values are
                // only reported, and a non-numeric value throws in int.Parse and is caught below.
                if (string.IsNullOrEmpty(DataModel.BroadcastInterval))
                {
                    Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["BroadcastIntervalNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                int bi = int.Parse(DataModel.BroadcastInterval);
                if (bi < 0 || bi > 100)
                {
                    Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["BroadcastIntervalOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                PortSever.SendData<byte, BaseRsp>(0xE2, (byte)bi, out _, portVer, cmdInfo: null);
            }
            catch (Exception ex)
            {
                Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-执行修改广播间隔时间错误：{ex}");
            }
        }

        /// <summary>
        /// 是否断电时则关闭系统运算
        /// </summary>
        public void EnabledSystemCalc()
        {
            PortSever.SendData<byte, BaseRsp>(0xE4, (byte)DataModel.EnabledSystemCalc.Key, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 请求解绑
        /// </summary>
        public void ModuleUnbound()
        {
            PortSever.SendData<byte[], BaseRsp>(0x09, null, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 断开蓝牙
        /// </summary>
        public void DisconnectBluetooth()
        {
            PortSever.SendData<byte[], BaseRsp>(0xE7, null, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 发送查询MCU与模组间的连接状态
        /// </summary>
        public void QueryConnectStatus()
        {
            PortSever.SendData<byte[], BaseRsp>(0x0A, null, out _, portVer, cmdInfo: null);
        }

        /// <summary>
        /// 发送查询MCU版本号信息
        /// </summary>
        public void SendMcuVer()
        {
            SendMcuVerInfo(0xE9);
        }

        /// <summary>
        /// 清空OTA历史升级文件
        /// </summary>
        public void ClearHistoryFile()
        {
            // A missing folder is created, and a non-empty one is deleted and recreated; only the
            // non-empty case shows the success message.
            try
            {
                if (!Directory.Exists(otaHistoryFileDir))
                {
                    Directory.CreateDirectory(otaHistoryFileDir);
                }
                else if (Directory.GetFiles(otaHistoryFileDir).Length > 0)
                {
                    Directory.Delete(otaHistoryFileDir, true);
                    Directory.CreateDirectory(otaHistoryFileDir);
                    Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["ClearHistorySuc"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-清空OTA升级历史文件失败：{ex}");
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["ClearHistoryErr"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// Returns the result of SendData. tType is cast to BleDoorLockDpTimeType and, together
        /// with dType, passed to GetReportByte to build the payload; a DPCmdInfo is also handed to
        /// SendData as cmdInfo.
        /// </summary>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // Normal data points use 0x07, and record data points use 0xE0.
            byte cmd = dType == DpDataType.Normal ? (byte)0x07 : (byte)0xE0;
            if (data is DPCmdInfo)
            {
                DPCmdInfo dpinfo = data as DPCmdInfo;
                return PortSever.SendData<byte[], BaseRsp>(cmd, GetReportByte(dpinfo.DpCmdBytes, dType,
                    (BleDoorLockDpTimeType)tType), out _, portVer, cmdInfo: dpinfo);
            }
            else
            {
                // Any object that is neither DPCmdInfo nor byte[] reaches GetReportByte as null,
                // through the as cast.
                return PortSever.SendData<byte[], BaseRsp>(cmd, GetReportByte(data as byte[], dType,
                    (BleDoorLockDpTimeType)tType), out _, portVer, cmdInfo: null);
            }
        }
        /// <summary>
        /// 发送查询MCU版本号信息
        /// </summary>
        private void SendMcuVerInfo(byte cmd)
        {
            // Empty firmware or hardware versions fall back to "1.0.0" and are logged; DataModel
            // itself is not changed.
            string version = DataModel.ProVer;
            if (string.IsNullOrEmpty(version))
            {
                version = "1.0.0";
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-发送查询MCU版本号信息时，固件版本号为空，采用默认值：1.0.0");
            }
            string hwVersion = DataModel.HardwareVer;
            if (string.IsNullOrEmpty(hwVersion))
            {
                hwVersion = "1.0.0";
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-发送查询MCU版本号信息时，硬件版本号为空，采用默认值：1.0.0");
            }

            List<byte> data = new List<byte>();
            // Each dot-separated part becomes one byte, firmware first and then hardware, e.g.
            // "1.2.3" and "1.0.0" give 01 02 03 01 00 00. A non-numeric part throws
            // FormatException before anything is sent.
            version.Split('.').ToList().ForEach(p =>
            {
                data.Add((byte)int.Parse(p));
            });
            hwVersion.Split('.').ToList().ForEach(p =>
            {
                data.Add((byte)int.Parse(p));
            });

            PortSever.SendData<byte[], BaseRsp>(cmd, data.ToArray(), out _, portVer, cmdInfo: null);
        }
    }
}
