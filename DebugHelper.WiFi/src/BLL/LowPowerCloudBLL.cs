/*
 * Runs a serial-port debugging session for a low-power Wi-Fi device. Frames with header 0x55 0xAA
 * and a version byte are registered with the port server, and each received frame is dispatched on
 * its command byte to a handler that shows it and, for some commands, replies. SetFramePattern
 * must run before Start, because Start registers framePattern and every send passes ProtocolVer.
 * Start also subscribes to the server log so MCU error reports are shown, then sends the first
 * product query. Outgoing commands all go through PortSever.SendData with a command code and
 * ProtocolVer, and the OTA image transfer runs on a background task that clears
 * DataModel.IsTransferringFile when it ends.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.WiFi.BLL
{
    public class LowPowerCloudBLL : CloudBaseDataBLL
    {
        public WiFiSever PortSever;
        public DpModel DataPoint;

        public string Pid;

        public string ProVer;

        public byte[] ProtocolVer;

        public LowPowerCloudModel DataModel;

        public byte[] OtaBinByte => otaFileBytes;

        /// <summary>
        /// 传输数据包
        /// </summary>
        private WiFiFrame framePattern;

        private ProtocolCheck protocolCheck = new ProtocolCheck();

        private DataPointBLL dataPointBLL = new DataPointBLL();

        public LowPowerCloudBLL()
        {
            debugHelperType = DebugHelperType.WiFi;
        }

        /// <summary>
        /// 根据协议版本设置解析频帧模式
        /// </summary>
        /// <param name="ver">协议版本号</param>
        public void SetFramePattern(string ver)
        {
            // int.Parse throws on a non-numeric version string, and the parsed value is kept as a
            // single byte, for example "3" becomes { 0x03 }.
            ProtocolVer = new byte[] { (byte)int.Parse(ver) };
            framePattern = new WiFiFrame
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = ProtocolVer,
            };
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // If there is no server or its connection is not open, nothing is started and no error
            // is reported.
            if (null != PortSever && PortSever.ConnectEntity.IsOpen)
            {
                //开启查询产品信息定时器
                StartCheckProInfoTimer(DataModel);

                isFirstStart = true;

                //注册帧 发送一帧等待一帧，收发配对，没有延迟时间
                PortSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);

                // Removing the handler before adding it keeps one subscription across repeated
                // Start calls, so each log entry produces one error message and not several.
                PortSever.ServerLogEvent -= RecvServerLog;
                PortSever.ServerLogEvent += RecvServerLog;

                Thread.Sleep(10);
                QueryProInfo();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            //关闭查询产品信息定时器
            StopCheckProdInfoTimer();

            // Stop only halts the timer and sends a message asking for the port to close; the
            // frame handler and log subscription added in Start are not removed here.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// mcu解析json字符串异常上报处理
        /// </summary>
        private void RecvServerLog(object sender, ComLogInfo log)
        {
            // Only received traffic is checked for MCU error reports; sent frames are ignored.
            if (log.OpType != OperateType.Receive)
            {
                return;
            }
            // If GetErrorData returns null, the ?. skips all display; otherwise each returned item
            // becomes its own error message with the localized prefix.
            protocolCheck.GetErrorData(log.Data, ProtocolVer[0], false)?.ForEach(p =>
            {
                var model = new WiFiFrameMsg
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };
                SendToShowControl(model);
            });
        }

        private void DataRecieved(object sender, WiFiFrame frame)
        {
            // Any exception from logging or dispatch is logged and shown as a common message, so
            // it does not propagate back into the frame handler.
            try
            {
                // The frame is turned back into bytes only for the hex log line; dispatch uses the
                // frame object.
                byte[] arrRec = CommunicationHelper.ConvertFrameToBytes(frame).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(arrRec));

                DataAnalysis(frame);
            }
            catch (Exception e)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + e);
                Messenger.Default.Send(e.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(WiFiFrame frame)
        {
            // Only the first command byte selects the handler; 0x0F and any other unlisted code go
            // to Default, and an empty CMD throws, which DataRecieved catches.
            switch (frame.CMD[0])
            {
                case 0x01:
                    RecvQueryProInfo(frame, PortSever, ProtocolVer, DataModel);
                    break;
                case 0x02:
                    RecvReportDevNetStatus(frame);
                    break;
                case 0x03:
                    RecvResetWiFi(frame, PortSever, ProtocolVer);
                    break;
                case 0x04:
                    RecvConfMoudle(frame, PortSever, ProtocolVer);
                    break;
                case 0x05:
                    RecvRealTimeDataReport(frame);
                    break;
                case 0x06:
                    RecvGetLocalTime(frame, PortSever, ProtocolVer);
                    break;
                case 0x07:
                    RecvFuncTest(frame, PortSever, ProtocolVer, DataModel);
                    break;
                case 0x08:
                    RecvRecordDataReport(frame);
                    break;
                case 0x09:
                    RecvCmdDown(frame);
                    break;
                case 0x0A:
                    RecvWiFiFirmwareUpdate(frame, PortSever, ProtocolVer, DataModel);
                    break;
                case 0x0B:
                    RecvQueryRssi(frame, PortSever, ProtocolVer, DataModel);
                    break;
                case 0x0C:
                    RecvFirmwareUpdate(frame, PortSever, ProtocolVer, DataModel);
                    break;
                case 0x0D:
                    RecvFirmwareUpdateStart(frame, PortSever, ProtocolVer);
                    break;
                case 0x0E:
                    RecvFirmwareUpdateTrans(frame, PortSever, ProtocolVer);
                    break;
                case 0x10:
                    RecvGetDpCache(frame);
                    break;
                default:
                    Default(frame);
                    break;
            }
        }

        /// <summary>
        /// 接收实时数据上报
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRealTimeDataReport(WiFiFrame frame)
        {
            var model = new WiFiFrameMsg() { Data = frame, state = DataState.Receive, timestamp = Function.Gettimestamp() }; ;
            model.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            var state = false;
            // GetDpShowText reports success through the ref flag; false marks the displayed
            // message as an error.
            var msg = dataPointBLL.GetDpShowText(frame.Data, DataPoint, ref state);
            model.msg += "\r\n" + msg + "\r\n";

            if (!state)
            {
                model.msgType = MsgType.Error;
            }

            SendToShowControl(model);

            BaseRsp rspData;
            // The acknowledgement is command 0x05 with payload 0x00 and is sent whether or not the
            // DP data parsed.
            PortSever.SendData(0x05, (byte)0x00, out rspData, ProtocolVer);
        }

        /// <summary>
        /// 接受历史数据上报（记录类型数据）
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRecordDataReport(WiFiFrame frame)
        {
            var model = new WiFiFrameMsg() { Data = frame, state = DataState.Receive, timestamp = Function.Gettimestamp() }; ;
            model.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            // A first byte of 0x01 means the frame carries a time, which GetTime formats for
            // display.
            if(frame.Data[0] == 0x01)
            {
                model.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString() + ": " + GetTime(frame);
            }

            var state = false;
            // The first 7 bytes are skipped whatever the first byte is, for example a 10-byte Data
            // passes bytes 7 to 9; with fewer than 7 bytes Take gets a negative count and the DP
            // data is empty.
            var msg = dataPointBLL.GetDpShowText(frame.Data.Skip(7).Take(frame.Data.Length-7).ToArray(), DataPoint, ref state);
            model.msg += "\r\n" + msg + "\r\n";

            if (!state)
            {
                model.msgType = MsgType.Error;
            }

            SendToShowControl(model);

            BaseRsp rspData;
            PortSever.SendData(0x08, (byte)0x00, out rspData, ProtocolVer);
        }

        /// <summary>
        /// 接收MCU查询dp点数据缓存
        /// </summary>
        private void RecvGetDpCache(WiFiFrame frame)
        {
            var model = new WiFiFrameMsg() { Data = frame, state = DataState.Receive, timestamp = Function.Gettimestamp() }; ;
            model.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            SendToShowControl(model);

            //界面显示
            var cacheInfo = new List<int>();
            // Data[0] counts the bytes that follow, for example { 2, 0x05, 0x07 } yields [5, 7]; a
            // count larger than the data throws, and DataRecieved catches it. No reply frame is
            // sent for this command.
            for (int i = 0; i < frame.Data[0]; i++)
            {
                cacheInfo.Add(frame.Data[1 + i]);
            }

            // The message token is the control name plus "_GetData", so only the DP list control
            // with that name receives the cache list.
            Messenger.Default.Send(cacheInfo, DataModel.DataPointListControlName + "_GetData");
        }

        /// <summary>
        /// 发送产品查询命令
        /// </summary>
        public void QueryProInfo()
        {
            BaseRsp rspData;
            // The product query carries no payload.
            PortSever.SendData(0x01, (object)null, out rspData, ProtocolVer);
        }

        /// <summary>
        /// 发送网络状态
        /// </summary>
        public void SendDevNetStatus(int status)
        {
            BaseRsp rspData;
            // The status is cast to byte, so only its low 8 bits are sent.
            PortSever.SendData(0x02, (byte)status, out rspData, ProtocolVer);
        }

        /// <summary>
        /// 启动OTA升级
        /// </summary>
        public void StartOtaUpgrade()
        {
            //每个传输包数据大小
            everyPackageSize = int.Parse(DataModel.EveryPackageSize);

            // TransOtaFile parses DataModel.EveryPackageSize again on its own and does not read
            // the everyPackageSize value stored here.
            BaseRsp rspData;
            // Announces the upgrade by sending the 4-byte length of the image TransOtaFile sends.
            PortSever.SendData(0x0D, Function.Int32toByte(otaFileBytes.Length), out rspData, ProtocolVer);
        }

        /// <summary>
        /// 传输升级包
        /// </summary>
        public void TransOtaFile()
        {
            // An empty or missing image is rejected before any task starts, and the transferring
            // flag is cleared here just as the finally block clears it after a started transfer.
            if (OtaBinByte == null || OtaBinByte.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                DataModel.IsTransferringFile = false;
                return;
            }

            var task = new Task(() =>
            {
                try
                {
                    var data = new List<byte>();
                    // A size of zero makes the next line throw DivideByZeroException, which the
                    // catch below logs and shows.
                    int everyPacketSize = int.Parse(DataModel.EveryPackageSize);
                    // Example: a 1000-byte image with size 256 gives packetCount 3 and
                    // lastPacketSize 232, so chunks go at offsets 0, 256 and 512, then 232 bytes
                    // at 768, then the final 1000 frame.
                    int packetCount = OtaBinByte.Length / everyPacketSize;
                    int lastPacketSize = OtaBinByte.Length % everyPacketSize;

                    BaseRsp rspData;
                    for (int packetSeq = 0; packetSeq < packetCount; packetSeq++)
                    {
                        data.Clear();
                        // Each packet payload is the 4-byte offset of the chunk followed by the
                        // chunk bytes.
                        data.AddRange(Function.Int32toByte(packetSeq * everyPacketSize));
                        data.AddRange(OtaBinByte.Skip(packetSeq * everyPacketSize).Take(everyPacketSize));
                        PortSever.SendData(0x0E, data.ToArray(), out rspData, ProtocolVer);
                        // Full packets are separated by a 5 ms pause; the partial packet and the
                        // final frame follow without one.
                        Thread.Sleep(5);
                    }

                    data.Clear();
                    if (lastPacketSize > 0)
                    {
                        data.AddRange(Function.Int32toByte(packetCount * everyPacketSize));
                        data.AddRange(OtaBinByte.Skip(packetCount * everyPacketSize).Take(lastPacketSize));
                        PortSever.SendData(0x0E, data.ToArray(), out rspData, ProtocolVer);
                    }

                    //发送100%并升级
                    data.Clear();
                    // The closing 0x0E frame carries only the total image length and no file
                    // bytes.
                    data.AddRange(Function.Int32toByte(OtaBinByte.Length));
                    PortSever.SendData(0x0E, data.ToArray(), out rspData, ProtocolVer);
                }
                catch (Exception e)
                {
                    CommonPara.Log.Error(SingletonInfo.GetInstance().globalresdic["WiFiLowPowerCloud"].ToString() + "-升级包传输失败：" + e);
                    Messenger.Default.Send(e.Message, MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    // The flag is cleared on success and on failure alike.
                    DataModel.IsTransferringFile = false;
                }
            });
            // The method returns at once; callers learn that the transfer has ended only through
            // IsTransferringFile.
            task.Start();
        }

        /// <summary>
        /// 发送dp点数据缓存
        /// </summary>
        /// <param name="dpInfo"></param>
        public void SendDpCache(List<byte[]> dpInfo)
        {
            var data = new List<byte>();
            // The payload is 0x01, then the entry count in one byte, then every entry's bytes
            // concatenated in list order.
            data.Add(0x01);
            data.Add((byte)dpInfo.Count);
            dpInfo.ForEach(p =>
            {
                data.AddRange(p.ToArray());
            });

            BaseRsp rspData;
            PortSever.SendData(0x10, data.ToArray(), out rspData, ProtocolVer);
        }

        public bool SendDpInfo(Object obj, string devId)
        {
            // A DPCmdInfo is sent with its command bytes and passed to SendData as an extra
            // argument; any other object is cast with as byte[], which gives null for other types,
            // and SendData's result is returned either way.
            if (obj is DPCmdInfo)
            {
                var info = obj as DPCmdInfo;
                BaseRsp rspData;
                return PortSever.SendData(0x09, info.DpCmdBytes, out rspData, ProtocolVer, info);
            }
            else
            {
                BaseRsp rspData;
                return PortSever.SendData(0x09, obj as byte[], out rspData, ProtocolVer);
            }
        }
    }
}
