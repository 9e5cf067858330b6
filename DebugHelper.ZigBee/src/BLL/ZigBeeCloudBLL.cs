/*
 * Acts as the serial peer of a device MCU. It registers a handler for frames that start with 0x55
 * 0xAA and carry the configured version byte, sends each decoded frame by its command byte to a
 * handler, and each handler shows a message and often replies with the same command and the
 * frame's serial number. State shared across calls: portVer, framePattern, keysNum (button count),
 * isFirstStart, DataModel and the loaded OTA bytes. Start must run after PortSever and DataModel
 * are set and the port is open. The OTA flow runs ImportOtaFile, then StartUpgrade (0x0B), the
 * device's 0x0B reply (answered with 0x0C), repeated 0x0D content requests served from the file,
 * and a final 0x0E result that is acknowledged.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.ZigBee.BLL
{
    /// <summary>
    /// Outgoing frames go through PortSever.SendData with portVer. Incoming ones arrive in
    /// DataRecieved on whatever thread the frame handler uses.
    /// </summary>
    public class ZigBeeCloudBLL : BaseDataBLL
    {
        /// <summary>
        /// Every send goes through this object. Only Start checks it for null or a closed port, so
        /// the other public methods assume Start has already succeeded.
        /// </summary>
        public ZigBeeSever PortSever;
        /// <summary>
        /// Holds the user-edited values that replies are built from: Pid, ProVer, DevNetStatus,
        /// FuncResult, FuncError, RssiValue and the OTA file path.
        /// </summary>
        public ZigBeeCloudModel DataModel;

        private ProtocolCheck protocolCheck = new ProtocolCheck();
        private DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// The header and version that incoming frames are matched against. It is rebuilt by the
        /// constructor and by SetFramePattern.
        /// </summary>
        private ZigbeeFrame framePattern;
        /// <summary>
        /// The button count from the last 0x09 reply. Start resets it to 0, so every scene-wake id
        /// is rejected until a 0x09 reply arrives.
        /// </summary>
        private int keysNum;

        public ZigBeeCloudBLL()
        {
            debugHelperType = DebugHelperType.ZigBee;
            // Version byte 0x02 is the default until SetFramePattern changes it.
            portVer = new byte[] { 0x02 };
            framePattern = new ZigbeeFrame
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = portVer
            };
        }

        public void SetFramePattern(string ver)
        {
            // The string must be a decimal number, or int.Parse throws FormatException. The new
            // pattern object only reaches the frame handler the next time Start registers it.
            portVer = new byte[] { (byte)int.Parse(ver) };
            framePattern = new ZigbeeFrame
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = portVer
            };
        }

        /// <summary>
        /// 初始化操作
        /// </summary>
        public void Start()
        {
            // Does nothing at all when there is no server or its port is closed.
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
            {
                //开启查询产品信息定时
                StartCheckProInfoTimer(DataModel);

                keysNum = 0;
                PortSever.FrameHandler.RegisterFrameReceivedHandler<ZigbeeFrame>(framePattern, DataRecieved);
                // Removing the handler before adding it keeps repeated Start calls from logging
                // each error twice.
                PortSever.ServerLogEvent -= RecvServerLog;
                PortSever.ServerLogEvent += RecvServerLog;
                // Set before the query so that the first 0x01 reply after Start also sends the
                // network status.
                isFirstStart = true;
                Thread.Sleep(10);
                QueryProInfo();
            }
        }

        /// <summary>
        /// 停止操作
        /// </summary>
        public void Stop()
        {
            // The timer is stopped before the close request is sent on the Messenger channel under
            // SerialPortName.
            StopCheckProdInfoTimer();
            //关闭其他APP已占用的串口
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        private void RecvServerLog(object sender, ComLogInfo log)
        {
            // Only received bytes are checked for malformed frames. Sent data is ignored here.
            if (log.OpType != OperateType.Receive)
            {
                return;
            }

            byte version = portVer[0];
            // Each entry returned by GetErrorData becomes its own error message. A null result
            // shows nothing.
            var receiveStr = protocolCheck.GetErrorData(log.Data, version, true);
            receiveStr?.ForEach(p =>
            {
                //发送到显示控件
                var zigbeeFrameMsg = new ZigbeeFrameMsg
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };
                SendToShowControl(zigbeeFrameMsg);
            });
        }

        private void DataRecieved(object sender, ZigbeeFrame frame)
        {
            try
            {
                // The frame is turned back into bytes, with its length and checksum fields
                // recomputed, only for the hex log line.
                var frameBytes = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Len | FrameFieldType.CheckSum).ToArray();

                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(frameBytes));

                // Any exception from a handler (bad JSON, a short Data array, an unparsable
                // version) is caught below, logged and shown. It never reaches the frame handler.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(ZigbeeFrame frame)
        {
            // Only the first CMD byte picks the handler. Commands not listed, including 0x04, go
            // to DefaultSend with the ZigBee type.
            switch (frame.CMD[0])
            {
                case 0x01:
                    //产品信息查询
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02:
                    RecvReportNetStatus(frame);
                    break;
                case 0x03:
                    RecvConfModule(frame);
                    break;
                case 0x05:
                    RecvPassiveReportStatus(frame);
                    break;
                case 0x06:
                    RecvActiveReportStatus(frame);
                    break;
                case 0x08:
                    RecvFuncTest(frame);
                    break;
                case 0x09:
                    RecvQueryBtnInfo(frame);
                    break;
                case 0x0A:
                    RecvSceneWake(frame);
                    break;
                case 0x0B:
                    RecvOtaVersionReq(frame);
                    break;
                case 0x0C:
                    RecvOtaUpgradeNotify(frame);
                    break;
                case 0x0D:
                    RecvOtaContentReq(frame);
                    break;
                case 0x0E:
                    RecvOtaUpgradeResult(frame);
                    break;
                case 0x24:
                    RecvSyncTime(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.ZigBee);
                    break;
            }
        }

        private void RecvQryPrdInfo(ZigbeeFrame frame)
        {
            OpenFunction(DataModel);

            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The payload is read as JSON text. If it deserializes to null, the null-conditionals
            // below print an empty PID and version rather than throwing.
            var selectProInfo = JsonConvert.DeserializeObject<SelectProInfo>(Encoding.Default.GetString(frame.Data));
            //包含pid信息
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + "\r\n";
            zigbeeFrameMsg.msg += "PID: " + selectProInfo?.Pid + ", Version: V" + selectProInfo?.Ver;
            SendToShowControl(zigbeeFrameMsg);

            // Only the first product-info reply after Start triggers the 0x02 network-status send.
            // Later replies (for example from the check timer) only display.
            if (isFirstStart)
            {
                SendDevNetStatus();
                isFirstStart = false;
            }
        }

        private void RecvReportNetStatus(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(zigbeeFrameMsg);
        }

        private void RecvConfModule(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(zigbeeFrameMsg);

            // Acknowledges the 0x03 with an empty payload and echoes the device's serial number.
            PortSever.SendData((byte)0x03, (byte[])null, out BaseRsp _, portVer, frame.SerialNumber);
        }

        //被动上报
        private void RecvPassiveReportStatus(ZigbeeFrame frame)
        {
            RecvReportStatus(0x05, frame);
        }

        //主动上报
        private void RecvActiveReportStatus(ZigbeeFrame frame)
        {
            RecvReportStatus(0x06, frame);
        }

        /// <summary>
        /// Shared by 0x05 and 0x06. The reply reuses the incoming command byte.
        /// </summary>
        private void RecvReportStatus(byte cmd, ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            bool result = false;
            // GetDpShowText decodes the DP bytes against DataPointInfo and clears result when
            // decoding fails. That flag sets both the error colour and the reply byte: 0x01 when
            // decoding worked, 0x00 when it failed.
            var ret = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref result);
            zigbeeFrameMsg.msg += "\r\n" + ret + "\r\n";
            if (!result)
            {
                zigbeeFrameMsg.msgType = MsgType.Error;
            }

            SendToShowControl(zigbeeFrameMsg);

            //响应设备
            PortSever.SendData(cmd, result ? (byte)0x01 : (byte)0x00, out BaseRsp _, portVer, frame.SerialNumber);
        }

        private void RecvFuncTest(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] is shown as an unsigned decimal. For example, 0x0F is shown as 15.
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["ModuleFuncTestTip"] + frame.Data[0].ToString("d");

            //检测信号强度值是否正常：11-26
            bool isErrSignalStrength = frame.Data[0] < 11 || frame.Data[0] > 26;
            // Values below 11 or above 26 are out of range. For example, 10 and 27 both fail,
            // while 11 and 26 pass.
            if (isErrSignalStrength)
            {
                zigbeeFrameMsg.msgType = MsgType.Error;
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["Cmd_ChannelValueOut"];
            }

            SendToShowControl(zigbeeFrameMsg);

            //响应设备
            byte[] bytes = new byte[2];
            if (isErrSignalStrength)
            {
                // An out-of-range value is answered with 00 00 whatever the test settings are.
                bytes[0] = 0x00;
                bytes[1] = 0x00;
            }
            else
            {
                bytes[0] = (byte)DataModel.FuncResult.Key;
                // The second byte depends on the first. On success it is RssiValue parsed as an
                // int (empty gives 0). Otherwise it is the FuncError key. A non-numeric RssiValue
                // throws and is caught in DataRecieved.
                bytes[1] = (DataModel.FuncResult.Key == ResultType.Success) ? String.IsNullOrEmpty(DataModel.RssiValue) ? (byte)0 : (byte)int.Parse(DataModel.RssiValue) : (byte)DataModel.FuncError.Key;
            }
            PortSever.SendData(0x08, bytes, out BaseRsp _, portVer, frame.SerialNumber);
        }

        private void RecvQueryBtnInfo(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Stores the button count so later 0x0A wake ids can be checked against it.
            keysNum = frame.Data[0];
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["BtnTotalNum"] + $"{keysNum}";
            SendToShowControl(zigbeeFrameMsg);
        }

        private void RecvSceneWake(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            var btnId = frame.Data[0];
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["WakeId"] + $"{btnId}";
            SendToShowControl(zigbeeFrameMsg);

            //响应设备
            byte ret = 0x01;
            // btnId is a byte, so only 0 fails the lower bound. With keysNum 4, ids 1 to 4 get
            // 0x01, while 0 and 5 get 0x00.
            if (btnId <= 0 || btnId > keysNum)
            {
                ret = 0x00;
            }
            PortSever.SendData(0x0A, ret, out BaseRsp _, portVer, frame.SerialNumber);
        }

        private void RecvOtaVersionReq(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            var ver = frame.Data[0];
            var result = Function.GetVersionByByte(ver); //模组返回的ota文件版本

            //0B指令添加OTA是否已为最新判定
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Cmd_OtaVersionReq"] + "\r\nCurrent_Version: " + result;
            // Both strings go through System.Version, so a ProVer that does not parse throws and
            // is caught in DataRecieved. For example, module 1.0.2 against file 1.0.1 counts as up
            // to date, and no 0x0C is sent.
            if (new Version(result) >= new Version(DataModel.ProVer)) //模组返回的版本大于等于当前文件版本，不升级
            {
                zigbeeFrameMsg.msg += ", " + SingletonInfo.GetInstance().globalresdic["Cmd_OtaIsNew"];
                SendToShowControl(zigbeeFrameMsg);
            }
            else
            {
                SendToShowControl(zigbeeFrameMsg);

                // The payload is built on a worker task. It summing up to 64 KiB of file bytes.
                // The reply goes out as command 0x0C, not 0x0B, and still echoes this frame's
                // serial number.
                Task.Run(() =>
                {
                    //响应设备
                    var resList = new List<byte>();
                    //PID
                    resList.AddRange(Encoding.UTF8.GetBytes(DataModel.Pid));
                    //升级文件版本
                    resList.Add(Function.GetVersionByStr(DataModel.ProVer));
                    //升级文件大小 4bit（byte）
                    resList.AddRange(Function.Int32toByte(otaFileBytes.Length));
                    //总和 4bit（byte） 总和 % 34 代表升级包内容此包校验，升级包内容 %34
                    int sum = 0;
                    ((byte[])otaFileBytes.Clone()).ToList().ForEach(p => sum += p);
                    // Example: a file of bytes 0x10 and 0x20 sums to 48, and 48 % 34 = 14, which
                    // is sent as four bytes. The largest sum, 65536 × 255, still fits in an int.
                    resList.AddRange(Function.Int32toByte(sum % 34));

                    PortSever.SendData(0x0C, resList.ToArray(), out BaseRsp _, portVer, frame.SerialNumber);
                });
            }
        }

        private void RecvOtaUpgradeNotify(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //模组返回0则启动升级
            if (frame.Data[0] == 0x00)
            {
                // A first byte of 0x00 means the module accepted the upgrade. Any other value is
                // shown as an error. No reply is sent.
                zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeNotifySuc"].ToString();
            }
            else
            {
                zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeNotifyErr"].ToString();
                zigbeeFrameMsg.msgType = MsgType.Error;
            }
            SendToShowControl(zigbeeFrameMsg);
        }

        private void RecvOtaContentReq(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Request layout: bytes 0–7 are the PID, byte 8 is the version, bytes 9–12 are the
            // offset and byte 13 is the package length. A shorter payload throws and is caught in
            // DataRecieved.
            var pid = Encoding.Default.GetString(frame.Data.Take(8).ToArray());
            var ver = Function.GetVersionByByte(frame.Data[8]);
            var offset = Function.BytetoIn32(frame.Data.Skip(9).Take(4).ToArray());
            var everyPackageLen = frame.Data[13];
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Cmd_OtaContentReq"] + "\r\n";
            zigbeeFrameMsg.msg += "Pid: " + pid + ", UpgradeVer: " + ver + ", Offset: " + offset + ", EveryPackageLen: " + everyPackageLen;

            // Starts as a failure, with status 0x01 and the error colour. Only the first failing
            // check is reported. Status 0x00 is set only when every check passes.
            byte ret = 0x01;
            zigbeeFrameMsg.msgType = MsgType.Error;
            //校验pid
            if (pid != DataModel.Pid)
            {
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["InconsistentPid"];
            }
            else if (ver != DataModel.ProVer)//校验版本
            {
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["Cmd_OtaVerDifferent"];
            }
            else if (offset > otaFileBytes.Length)//校验偏移量
            {
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["Cmd_OtaOffsetOut"];
            }
            else if (everyPackageLen > 50)//校验包长度，需小于等于50
            {
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["Cmd_OtaEveryLenOut"] + ": 50";
            }
            else if (offset + everyPackageLen > otaFileBytes.Length) //校验偏移量+包长度，超出文件大小
            {
                zigbeeFrameMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["Cmd_OtaGetDataOut"];
            }
            else//校验通过
            {
                zigbeeFrameMsg.msgType = MsgType.Success;
                ret = 0x00;
            }
            SendToShowControl(zigbeeFrameMsg);

            Task.Run(() =>
            {
                //响应设备
                var resList = new List<byte>();
                // Reply layout: the status byte, then the first 13 request bytes echoed (PID,
                // version, offset), then the file slice only on success.
                resList.Add(ret);
                resList.AddRange(frame.Data.Take(13));

                if (offset != otaFileBytes.Length && ret == 0)
                {
                    resList.AddRange(otaFileBytes.Skip(offset).Take(everyPackageLen));
                }

                // Unlike the other replies, this one uses a fixed serial number of 00 00 instead
                // of echoing the request's.
                PortSever.SendData(0x0D, resList.ToArray(), out BaseRsp _, portVer, new byte[] { 0x00, 0x00 });
            });
        }

        private void RecvOtaUpgradeResult(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Payload layout: byte 0 is the result (0 means success), bytes 1–8 are the PID and
            // byte 9 is the upgraded version.
            var result = frame.Data[0];
            var pid = Encoding.Default.GetString(frame.Data.Skip(1).Take(8).ToArray());
            var upgradeVer = Function.GetVersionByByte(frame.Data[9]);

            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Cmd_OtaUpgradeResult"].ToString();
            zigbeeFrameMsg.msg += " \r\nResult: ";
            var errMsg = "";
            // Defaults to the error colour. It turns to success only when the result is 0 and both
            // PID and version match DataModel.
            zigbeeFrameMsg.msgType = MsgType.Error;
            if (result != 0)
            {
                zigbeeFrameMsg.msg += SingletonInfo.GetInstance().globalresdic["Fail"];
            }
            else
            {
                zigbeeFrameMsg.msg += SingletonInfo.GetInstance().globalresdic["Success"];

                //校验上报的pid和版本号是否和实际的一致
                if (pid != DataModel.Pid)
                {
                    errMsg = SingletonInfo.GetInstance().globalresdic["InconsistentPid"].ToString();
                }
                else if(upgradeVer != DataModel.ProVer)
                {
                    errMsg = SingletonInfo.GetInstance().globalresdic["Cmd_OtaVerDifferent"].ToString();
                }
                else
                {
                    zigbeeFrameMsg.msgType = MsgType.Success;
                }
            }
            zigbeeFrameMsg.msg += ", Pid: " + pid + ", UpgradeVer: " + upgradeVer;
            if (!string.IsNullOrEmpty(errMsg))
            {
                zigbeeFrameMsg.msg += "\r\n" + errMsg;
            }
            SendToShowControl(zigbeeFrameMsg);

            //响应设备
            byte ret = result == 0 && pid == DataModel.Pid && upgradeVer == DataModel.ProVer ? (byte)0x00 : (byte)0x01;
            PortSever.SendData(0x0E, ret, out BaseRsp _, portVer, frame.SerialNumber);
        }

        private void RecvSyncTime(ZigbeeFrame frame)
        {
            //发送到显示控件
            var zigbeeFrameMsg = new ZigbeeFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            zigbeeFrameMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(zigbeeFrameMsg);

            //响应设备
            var utcDateTime = DateTime.UtcNow;
            // Seconds since the Unix epoch, counted from the current UTC time.
            var utcTime = (int)(utcDateTime - new DateTime(1970, 1, 1, 0, 0, 0)).TotalSeconds;
            // Local time is the UTC seconds plus the machine's UTC offset. For example, on a UTC+8
            // machine it is 28800 seconds ahead.
            var localTime = utcTime + (int)(utcDateTime.ToLocalTime() - utcDateTime).TotalSeconds;
            var bytes = new List<byte>();
            var utcBytes = BitConverter.GetBytes(utcTime);
            // BitConverter uses machine byte order, so reversing gives big-endian bytes on
            // little-endian machines. The 8-byte payload is the UTC value followed by the local
            // value.
            Array.Reverse(utcBytes);
            var localBytes = BitConverter.GetBytes(localTime);
            Array.Reverse(localBytes);
            bytes.AddRange(utcBytes);
            bytes.AddRange(localBytes);

            PortSever.SendData(0x24, bytes.ToArray(), out BaseRsp _, portVer, frame.SerialNumber);
        }

        /// <summary>
        /// 产品信息查询
        /// </summary>
        public void QueryProInfo()
        {
            // Each device-bound command gets a new serial number from Function.GetSeq. Replies
            // instead echo the device's number.
            PortSever.SendData(0x01, (byte[])null, out BaseRsp _, portVer, Function.GetSeq());
        }

        /// <summary>
        /// 设备联网状态
        /// </summary>
        public void SendDevNetStatus()
        {
            // Sends the selected network-status key as a single payload byte.
            PortSever.SendData((byte)0x02, (byte)DataModel.DevNetStatus.Key, out BaseRsp _, portVer, Function.GetSeq());
        }

        public void QueryBtnInfo()
        {
            // The device's 0x09 answer sets keysNum, which RecvSceneWake uses to check ids.
            PortSever.SendData(0x09, (byte[])null, out BaseRsp _, portVer, Function.GetSeq());
        }

        #region ota升级

        public void ImportOtaFile()
        {
            var file = FileHelp.BrowseFilePath();
            // An empty path, as when browsing is cancelled, keeps any file already loaded.
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            // Cleared before validation, so a rejected file leaves no file loaded, not the
            // previous one.
            otaFileBytes = null;
            DataModel.OtaUpgradeFilePath = null;
            var binContent = FileHelp.GetBinContent(file);
            if (binContent == null || binContent.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // Files up to exactly 65536 bytes are accepted.
            if (binContent.Length > 65536)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Exceed64K"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            DataModel.OtaUpgradeFilePath = file;
            otaFileBytes = binContent;
        }

        /// <summary>
        /// 发起升级
        /// </summary>
        public void StartUpgrade()
        {
            // The checks run in order, and the first failure is shown and stops the upgrade: a PID
            // is required, the PID must be exactly 8 characters (matching the 8-byte PID in the
            // 0x0D and 0x0E frames), and a version is required.
            if (string.IsNullOrEmpty(DataModel.Pid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (DataModel.Pid.Length != 8)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidLentNot8"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (string.IsNullOrEmpty(DataModel.ProVer))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The version must parse as System.Version, or this throws. For example, 3.3.15
            // passes, while 3.3.16 and 3.4.0 are rejected.
            if (new Version(DataModel.ProVer) > new Version("3.3.15"))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["VerOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (otaFileBytes == null || otaFileBytes.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OtaFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            //发送0B，获取模组OTA文件版本信息
            PortSever.SendData(0x0B, (byte[])null, out BaseRsp _, portVer, Function.GetSeq());
        }

        #endregion

        /// <summary>
        /// 发送dp下发数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool SendDpInfo(object obj, string devId)
        {
            // A DPCmdInfo sends its prepared bytes and also passes the object to SendData.
            // Anything else is sent as a byte array, and a value that is not a byte[] becomes a
            // null payload. The return value is SendData's result.
            if (obj is DPCmdInfo info)
            {
                return PortSever.SendData((byte)0x04, info.DpCmdBytes, out BaseRsp _, portVer, Function.GetSeq(), info);
            }
            else
            {
                return PortSever.SendData((byte)0x04, obj as byte[], out BaseRsp _, portVer, Function.GetSeq());
            }
        }
    }
}
