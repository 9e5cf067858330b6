/*
 * Plays the host side of a serial protocol with an MCU. Each received frame is logged and then
 * dispatched on its first command byte to a handler. The handler shows a message in the UI and
 * usually replies with values taken from DataModel. Start registers the frame handler and log
 * listener, starts the heartbeat timer, and sends a heartbeat and a product query right away; the
 * first heartbeat reply then triggers a single status query. Firmware upgrade and map or stream
 * transfers keep state between frames in mcuFileOffset, everyPackageSize, flowFile and mapFile.
 * Every outgoing frame goes through PortSever.SendData with a command byte and portVer.
 */
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.WiFi.BLL
{
    /// <summary>
    /// 云模组数据业务逻辑
    /// </summary>
    public class WiFiCloudBLL : CloudBaseDataBLL
    {
        /// <summary>
        /// WIFI模组通信服务
        /// </summary>
        public WiFiSever PortSever;
        /// <summary>
        /// WIFI串口模组所有数据模型
        /// </summary>
        public WiFiCloudModel DataModel;
        /// <summary>
        /// 升级文件bytes
        /// </summary>
        public byte[] UpgradeFileBytes;
        /// <summary>
        /// 传输文件bytes
        /// </summary>
        public byte[] FileBytes;
        /// <summary>
        /// 帧格式
        /// </summary>
        private WiFiFrame framePattern;
        /// <summary>
        /// 协议校验
        /// </summary>
        private ProtocolCheck protocolCheck = new ProtocolCheck();
        /// <summary>
        /// DataPoint帮助类
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// mcu升级文件偏移
        /// </summary>
        private int mcuFileOffset = 0;
        /// <summary>
        /// 多地图临时文件路径
        /// </summary>
        private string mapFile = null;
        /// <summary>
        /// 文件流临时路径
        /// </summary>
        private string flowFile = null;
        /// <summary>
        /// 控制台启动首次定时器标志
        /// </summary>
        private bool isFirst = true;
        /// <summary>
        /// 固件命令版本
        /// </summary>
        private byte mcuCmdVer = 3;
        /// <summary>
        /// 初始化
        /// </summary>
        public WiFiCloudBLL()
        {
            // portVer starts as a single zero byte and is the version argument on every SendData
            // call in this class, until SetFramePattern replaces it.
            debugHelperType = DebugHelperType.WiFi;
            portVer = new byte[] { 0 };
            // framePattern is the object Start registers with the frame handler, so it has to be
            // set before Start runs.
            framePattern = new WiFiFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer
            };
        }
        /// <summary>
        /// 设置帧格式
        /// </summary>
        /// <param name="ver"></param>
        public void SetFramePattern(string ver)
        {
            // int.Parse throws on text that is not a number, and the byte cast keeps only the low
            // 8 bits: "3" gives 0x03, while "256" gives 0x00.
            portVer = new byte[] { (byte)int.Parse(ver) };
            // The new pattern carries mcuCmdVer, which is separate from portVer used on outgoing
            // frames. Start registered the previous object, so the replacement only takes effect
            // when Start registers it again.
            framePattern = new WiFiFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { mcuCmdVer }
            };
        }

        /// <summary>
        /// 启动
        /// </summary>
        public void Start()
        {
            // Nothing is started unless a server exists and its connection is already open.
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
            {
                // The product-info check timer started here is read again in RecvQueryProInfo to
                // decide whether to follow up with a network status frame.
                StartCheckProInfoTimer(DataModel);
                PortSever.FrameHandler.RegisterFrameReceivedHandler<WiFiFrame>(framePattern, DataRecieved);
                // Removing the handler before adding it keeps exactly one subscription when Start
                // is called more than once; removing a handler that was never added does nothing.
                PortSever.ServerLogEvent -= RecvServerLog;
                PortSever.ServerLogEvent += RecvServerLog;
                // The heartbeat timer is started with 15 as its interval argument, and each tick
                // sends an empty 0x00 frame.
                StartHeartbeatTimer(15, HeartbeatTimerTick);
                // isFirst is reset so that the next heartbeat reply sends QueryStatus once. The
                // direct tick then sends a heartbeat without waiting for the first timer interval.
                isFirst = true;
                HeartbeatTimerTick(null, null);
                QueryProInfo();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        public void Stop()
        {
            // Stop only halts the timers and resets isFirst. Closing the port is left to whatever
            // listens for the CloseSerialPort message, which receives SerialPortName.
            StopCheckProdInfoTimer();
            heartbeatTimer?.Stop();
            isFirst = true;
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 接收服务log日志
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        private void RecvServerLog(object sender, Tuya.Model.ComLogInfo log)
        {
            // Only received traffic is checked for protocol errors; logs of sent data are ignored.
            if (log.OpType != OperateType.Receive) return;
            // GetErrorData may return null, in which case nothing is shown. Otherwise each
            // returned string becomes its own error message, prefixed with the McuReportErr text.
            protocolCheck.GetErrorData(log.Data, mcuCmdVer, false)?.ForEach(p =>
            {
                var msg = new WiFiFrameMsg()
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };
                SendToShowControl(msg);
            });
        }

        /// <summary>
        /// 处理串口数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private new void DataRecieved(object sender, WiFiFrame frame)
        {
            try
            {
                #region 接收数据log

                // The frame is turned back into bytes only so it can be logged as hex; the
                // dispatch below works on the parsed frame.
                byte[] bytes = CommunicationHelper.ConvertFrameToBytes(frame, (FrameFieldType)15).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(bytes));

                #endregion
                // Exceptions from the synchronous part of any handler are logged and shown in a
                // popup here, and no reply is sent for that frame. Code run inside Task.Run
                // executes on another thread and is not covered by this catch.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                //电脑打印log，并界面弹窗提示
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }
        /// <summary>
        /// 处理接收到的模组数据
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis(WiFiFrame frame)
        {
            // Only the first CMD byte selects the handler. Commands not listed here fall through
            // to DefaultSend, for example 0x06, 0x08 and 0x23, which this class itself sends.
            switch (frame.CMD[0])
            {
                case 0x00:
                    RecvHeartbeat(frame);
                    break;
                case 0x01:
                    RecvQueryProInfo(frame);
                    break;
                case 0x02:
                    RecvQueryWorkMode(frame);
                    break;
                case 0x03:
                    RecvDevNetStatus(frame);
                    break;
                case 0x04:
                    RecvReset(frame);
                    break;
                case 0x05:
                    RecvSetConfMode(frame);
                    break;
                case 0x07:
                    RecvReportStatus(frame);
                    break;
                case 0x0A:
                    RecvUpgradeStart(frame);
                    break;
                case 0x0B:
                    RecvTransFile(frame);
                    break;
                case 0x0C:
                    RecvQueryGreenTime(frame);
                    break;
                case 0x0E:
                    RecvFuncTest(frame);
                    break;
                case 0x0F:
                    RecvQueryMemory(frame);
                    break;
                case 0x1C:
                    RecvQueryLocalTime(frame);
                    break;
                case 0x20:
                    RecvOpenWeatherFunc(frame);
                    break;
                case 0x21:
                    RecvSendWeatherData(frame);
                    break;
                case 0x22:
                    RecvSyncReportStatus(frame);
                    break;
                case 0x24:
                    RecvGetSignalStrength(frame);
                    break;
                case 0x25:
                    RecvStopHeartbeat(frame);
                    break;
                case 0x26:
                    RecvOpenStreamSever(frame);
                    break;
                case 0x27:
                    RecvOpenStreamTrans(frame);
                    break;
                case 0x28:
                    RecvTransStream(frame);
                    break;
                case 0x29:
                    RecvEndStreamTrans(frame);
                    break;
                case 0x2A:
                    RecvSerialPortNet(frame);
                    break;
                case 0x2B:
                    RecvGetDevNetStatus(frame);
                    break;
                case 0x2C:
                    RecvFuncTestEx(frame);
                    break;
                case 0x2D:
                    RecvGetMac(frame);
                    break;
                case 0x2E:
                    RecvInfraredStatus(frame);
                    break;
                case 0x2F:
                    RecvInfraredTest(frame);
                    break;
                case 0x30:
                    RecvMultiMapFile(frame);
                    break;
                case 0x31:
                    RecvFileSizeNotify(frame);
                    break;
                case 0x32:
                    RecvFileTrans(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.WiFi);
                    break;
            }

        }

        /// <summary>
        /// 处理心跳指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvHeartbeat(WiFiFrame frame)
        {
            // The heartbeat reply is only shown in the UI; no answer is sent back.
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(wifiMsg);
            //控制台启动后系统首次心跳则下发查询配置状态指令
            if (isFirst)
            {
                QueryStatus();
                isFirst = false;
            }
        }

        /// <summary>
        /// 处理查询产品信息指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryProInfo(WiFiFrame frame)
        {
            // The timer state is captured before OpenFunction runs, so the follow-up decision at
            // the end uses the state as it was when the reply arrived.
            bool installFlag = IsCheckProdInfoTimerStart();
            OpenFunction(DataModel);
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString()+"\r\n"
            };
            // The frame data is read as JSON text in the system default encoding; the Pid, Ver and
            // Mode fields are appended to the displayed message.
            var info = JsonConvert.DeserializeObject<SelectProInfo>(Encoding.Default.GetString(frame.Data));
            wifiMsg.msg += "PID: " + info?.Pid + ", Version: V" + info?.Ver + ", Mode: " + GetNetMode(info.Mode);
            SendToShowControl(wifiMsg);
            // A 0x03 network status frame follows the product info only when the check timer was
            // running.
            if (installFlag)
            {
                SendDevNetStatus();
            }
        }

        /// <summary>
        /// 处理查询工作模式指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryWorkMode(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()+"\r\n";
            // The case is chosen by the value Byte2int builds from the first two length bytes. A
            // value of 0 shows the WifiModeCo text. A value of 2 shows WifiModeSf plus the two
            // data bytes as decimal GPIO numbers, so data 0x0E 0x00 reads "LedGpio: 14, ResetGpio:
            // 0". Any other value is marked as an error.
            switch (Function.Byte2int(frame.DataLength.Take(2).ToArray()))
            {
                case 0x00:
                    wifiMsg.msg += SingletonInfo.GetInstance().globalresdic["WifiModeCo"].ToString();
                    break;
                case 0x02:
                    wifiMsg.msg += SingletonInfo.GetInstance().globalresdic["WifiModeSf"].ToString()+"  ";
                    wifiMsg.msg += "LedGpio: " + frame.Data[0].ToString("d") + ", ResetGpio: " + frame.Data[1].ToString("d");
                    break;
                default:
                    wifiMsg.msg += SingletonInfo.GetInstance().globalresdic["Message9"].ToString();
                    wifiMsg.msgType = MsgType.Error;
                    break;
            }
            SendToShowControl(wifiMsg);
        }

        /// <summary>
        /// 处理设备联网状态指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvDevNetStatus(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
        }

        /// <summary>
        /// 处理模组重置指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReset(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // The reset is acknowledged with an empty 0x04 frame after it has been shown.
            PortSever.SendData<byte[], BaseRsp>(0x04, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 接收设置配网模式指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSetConfMode(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The data must be present and its first byte must be 0 or 1; anything else is shown
            // as an error and gets no acknowledgement. An empty, non-null array throws on Data[0],
            // and DataRecieved catches that.
            if (frame.Data == null || (frame.Data[0] != 0x00 && frame.Data[0] != 0x01))
            {
                wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["ConfModeErr"].ToString();
                wifiMsg.msgType = MsgType.Error;
                SendToShowControl(wifiMsg);
                return;
            }
            // A first byte of 0 shows the AtEzMode text, and 1 shows the AtApMode text.
            wifiMsg.msg = frame.Data[0] == 0x00 ? SingletonInfo.GetInstance().globalresdic["AtEzMode"].ToString(): SingletonInfo.GetInstance().globalresdic["AtApMode"].ToString();
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte[], BaseRsp>(0x05, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理状态上报指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportStatus(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            Boolean dpFlag = false;
            // GetDpShowText formats the data points against DataPointInfo and clears dpFlag when
            // they do not fit, which turns the message into an error. No reply is sent for 0x07.
            var ret = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref dpFlag);
            wifiMsg.msg += "\r\n" + ret + "\r\n";
            if (!dpFlag)
            {
                wifiMsg.msgType = MsgType.Error;
            }
            SendToShowControl(wifiMsg);
        }
       
        /// <summary>
        /// 处理升级开始指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvUpgradeStart(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_MCUStartUpgrade"].ToString();
            // The first data byte selects the packet size: 0 gives 256, 1 gives 512 and 2 gives
            // 1024. Any other value shows an error and sends no packet, so the upgrade stops
            // there.
            switch (frame.Data[0])
            {
                case 0x00:
                    everyPackageSize = 256;
                    break;
                case 0x01:
                    everyPackageSize = 512;
                    break;
                case 0x02:
                    everyPackageSize = 1024;
                    break;
                default:
                    wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["EveryPackageLenErr"].ToString();
                    wifiMsg.msgType = MsgType.Error;
                    SendToShowControl(wifiMsg);
                    return;
            }
            wifiMsg.msg += "\r\nEveryPackageLen: " + everyPackageSize + " Byte";
            SendToShowControl(wifiMsg);
            // everyPackageSize is kept in the field as well, because RecvTransFile uses it to
            // advance through the file on each later reply.
            DataModel.EveryPackageSize = everyPackageSize.ToString();
            //开始数组偏移地址
            mcuFileOffset = 0;
            // The first 0x0B packet is a 4-byte offset of 0 followed by at most one packet of file
            // bytes. A 600-byte file with 256-byte packets sends bytes 0–255, while a 100-byte
            // file sends all 100 bytes.
            Task.Run(() =>
            {
                #region 发送第一包文件不管固件包大小，最多只传输产测设定的大小

                var data = new List<byte>();
                data.AddRange(Function.Int32toByte(0));
                if (everyPackageSize >= UpgradeFileBytes.Length)
                {
                    data.AddRange(UpgradeFileBytes);
                }
                else
                {
                    data.AddRange(UpgradeFileBytes.Take(everyPackageSize).ToArray());
                }
                PortSever.SendData<byte[], BaseRsp>(0x0b, data.ToArray(), out BaseRsp rspinfo, portVer);
                #endregion
            });
        }

        /// <summary>
        /// 接收传输文件指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvTransFile(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            Task.Run(() =>
            {
                // Each 0x0B reply advances the offset by one packet before the next one is chosen.
                // With 600 bytes and 256-byte packets: the offset becomes 256 and sends bytes
                // 256–511, then 512 and sends the last 88 bytes, then 768 and sends only the
                // 4-byte length 600 as the end marker, then 1024 and sends nothing but a product
                // query.
                mcuFileOffset += everyPackageSize;
                var data = new List<byte>();
                // Once the previous offset has passed the file length, the end marker has already
                // gone out, so the upgrade ends by querying product info.
                if (mcuFileOffset - everyPackageSize >= UpgradeFileBytes.Length)
                {
                    QueryProInfo();
                    return;
                }
                // An offset at or past the length means every data byte has been sent; the frame
                // carries only the total length.
                if (mcuFileOffset >= UpgradeFileBytes.Length)
                {
                    data.AddRange(Function.Int32toByte(UpgradeFileBytes.Length));
                }
                else if (mcuFileOffset + everyPackageSize >= UpgradeFileBytes.Length)
                {
                    data.AddRange(Function.Int32toByte(mcuFileOffset));
                    // Skip and Take clamp to the array, so this branch sends the final, possibly
                    // short, packet together with its offset.
                    data.AddRange(UpgradeFileBytes.Skip(mcuFileOffset).Take(UpgradeFileBytes.Length - mcuFileOffset).ToArray());
                }
                else
                {
                    data.AddRange(Function.Int32toByte(mcuFileOffset));
                    data.AddRange(UpgradeFileBytes.Skip(mcuFileOffset).Take(everyPackageSize).ToArray());
                }
                PortSever.SendData<byte[], BaseRsp>(0x0b, data.ToArray(), out BaseRsp rspinfo, portVer);
            });
        }

        /// <summary>
        /// 返回本地时钟绿色时间
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryGreenTime(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            var data = new List<byte>();
            // The reply is a 0x01 byte followed by GetTimeByte of the current UTC time.
            // RecvQueryLocalTime uses local time and GetDateByte instead.
            data.Add(0x01);
            data.AddRange(GetTimeByte(DateTime.UtcNow));
            PortSever.SendData<byte[], BaseRsp>(0x0C, data.ToArray(), out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理联网测试指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTest(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            byte[] dataByte = new byte[2];
            // The reply has two bytes: the result key, then either the RSSI or the error key.
            dataByte[0] = (byte)DataModel.FuncResult.Key;
            // On success an empty RssiValue sends 0. Otherwise the text is parsed and its low byte
            // is sent, so "-60" becomes 0xC4. Text that is not a number throws, and no reply is
            // sent.
            dataByte[1] = DataModel.FuncResult.Key == ResultType.Success ? string.IsNullOrEmpty(DataModel.RssiValue) ? (byte)0 : (byte)int.Parse(DataModel.RssiValue) : (byte)DataModel.FuncError.Key;
            PortSever.SendData<byte[], BaseRsp>(0x0E, dataByte, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理查询模组可用内存指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryMemory(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // A null MemorySize is reported as 0, and the value goes out as the 4 bytes from
            // Int32toByte.
            int memory = DataModel.MemorySize == null ? 0 : DataModel.MemorySize.Value;
            PortSever.SendData<byte[], BaseRsp>(0x0F, Function.Int32toByte(memory), out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 返回本地时钟
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryLocalTime(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            var data = new List<byte>();
            data.Add(0x01);
            // The reply is a 0x01 byte followed by GetDateByte of the local time.
            data.AddRange(GetDateByte(DateTime.Now));
            PortSever.SendData<byte[], BaseRsp>(0x1C, data.ToArray(), out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 接收获取天气开关状态指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOpenWeatherFunc(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            wifiMsg.msg += SingletonInfo.GetInstance().globalresdic["WIFI_WtIs"].ToString();
            // The data is a run of length-prefixed strings, where each length byte is followed by
            // that many bytes of text. The bytes 04 'x' '.' 'y' 'z' yield "x.yz" and move the
            // pointer to 5.
            int pointer = 0;
            List<string> strList = new List<string>();
            while (pointer < frame.Data.Length)
            {
                strList.Add(Encoding.Default.GetString(frame.Data.Skip(pointer + 1).Take(frame.Data[pointer]).ToArray()));
                pointer += (frame.Data[pointer] + 1);
            }
            wifiMsg.msg += string.Join(", ",strList.ToArray());
            SendToShowControl(wifiMsg);
            byte[] dataByte = new byte[2];
            // The answer is the configured result key, then 0 on success or the configured error
            // key on failure.
            dataByte[0] = (byte)DataModel.OpenWeatherResult.Key;
            dataByte[1] = DataModel.OpenWeatherResult.Key == ResultType.Success ? (byte)0 : (byte)DataModel.OpenWeatherErr.Key;
            PortSever.SendData<byte[], BaseRsp>(0x20, dataByte, out BaseRsp rspinfo, portVer);
            // The weather data frame (0x21) is pushed right after a successful answer; a failed
            // answer ends the exchange here.
            if (DataModel.OpenWeatherResult.Key != ResultType.Success)
            {
                return;
            }
            PortSever.SendData<byte[], BaseRsp>(0x21, GetWeatherBytes(strList), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 拼接天气数据
        /// </summary>
        /// <param name="weather"></param>
        /// <returns></returns>
        private byte[] GetWeatherBytes(List<string> weather)
        {
            // The layout is 0x00 plus the error key on any failure, or 0x01 followed, for each
            // requested name, by a length byte, the UTF-8 name, and a typed value chosen by the
            // name's entry in Weather.json.
            var data = new List<byte>();
            if (DataModel.SendWeatherResult.Key == ResultType.Fail)
            {
                data.Add(0x00);
                data.Add((byte)DataModel.SendWeatherErr.Key);
                return data.ToArray();
            }
            SelectDataJsonModel model = null;
            // The lookup table is read from ConfData\Weather.json under the application base
            // directory. A missing file or an empty Data list produces the failure form.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfData\\Weather.json");
            if (File.Exists(file))
            {
                model = Function.JsonDiserialData<SelectDataJsonModel>(file);
            }
            if (model == null || model.Data == null || model.Data.Count <= 0)
            {
                data.Add(0x00);
                data.Add((byte)DataModel.SendWeatherErr.Key);
                return data.ToArray();
            }
            data.Add(0x01);
            foreach (var item in weather)
            {
                byte[] dpValue = Encoding.UTF8.GetBytes(item);
                // The length is cast to a byte, so a name longer than 255 UTF-8 bytes gets a
                // wrapped length prefix.
                data.Add((byte)dpValue.Length);
                data.AddRange(dpValue);
                // The part after the first dot is the lookup key. A name without a dot makes
                // Split('.')[1] throw, which DataRecieved catches before any reply is sent.
                var temp = model.Data.FirstOrDefault(t => item.Split('.')[1] == t.Key);
                if (temp == null)
                {
                    // Any unknown key discards everything built so far and returns the failure
                    // form.
                    data.Clear();
                    data.Add(0x00);
                    data.Add((byte)DataModel.SendWeatherErr.Key);
                    return data.ToArray();
                }
                if (temp.Value == "0")
                {
                    // A configured value of "0" appends type 0, length 4 and four zero bytes.
                    data.Add(0x00);
                    data.Add(0x04);
                    data.AddRange(new byte[4]);
                }
                else if (temp.Value == "1")
                {
                    // A configured value of "1" appends type 1, length 3 and three fixed bytes.
                    data.Add(0x01);
                    data.Add(0x03);
                    data.AddRange(new byte[] { 0xE6, 0x99, 0xB4 });
                }
                else
                {
                    // Any other configured value also resets the whole reply to the failure form.
                    data.Clear();
                    data.Add(0x00);
                    data.Add((byte)DataModel.SendWeatherErr.Key);
                    return data.ToArray();
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// 处理发送天气数据指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSendWeatherData(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
        }

        /// <summary>
        /// 处理状态同步上报指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSyncReportStatus(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            Boolean dpFlag = false;
            var ret = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref dpFlag);
            wifiMsg.msg += "\r\n" + ret + "\r\n";
            // The reply to a 0x22 report uses command 0x23 and carries 1 when the data points were
            // valid and 0 when they were not.
            byte isSuccess = 1;
            if (!dpFlag)
            {
                wifiMsg.msgType = MsgType.Error;
                isSuccess = 0;
            }
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte, BaseRsp>(0x23, isSuccess, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理获取wifi信号强度指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetSignalStrength(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // The answer is 0 when the configured result is not a success, and also when
            // SignalStrength is 0 or above or below -255. Otherwise its low byte is sent, so -60
            // goes out as 0xC4.
            byte dataByte = DataModel.SignalStrengthResult.Key != ResultType.Success 
                ? (byte)0 : (DataModel.SignalStrength >= 0 || DataModel.SignalStrength < -255) ? (byte)0 : (byte)(0xFF & DataModel.SignalStrength);
            PortSever.SendData<byte, BaseRsp>(0x24, dataByte, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理停止心跳指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvStopHeartbeat(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // The timer is stopped only after the acknowledgement has been sent, and it stays
            // stopped until Start runs again.
            PortSever.SendData<byte[], BaseRsp>(0x25, null, out BaseRsp rspinfo, portVer);
            heartbeatTimer?.Stop();
        }

        /// <summary>
        /// 处理开启文件流服务器指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOpenStreamSever(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // The stream server request is always answered with 0x00.
            PortSever.SendData<byte, BaseRsp>(0x26, 0x00, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理开启文件流传输
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOpenStreamTrans(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()+"\r\n";
            // The first two data bytes are shown as the stream ID.
            wifiMsg.msg += "ID: " + Function.Byte2int(frame.Data.Take(2).ToArray());
            SendToShowControl(wifiMsg);
            // The reply is the configured OpenTransStreamResult key.
            PortSever.SendData<byte, BaseRsp>(0x27, (byte)DataModel.OpenTransStreamResult.Key, out BaseRsp rspinfo, portVer);
        }
        
        /// <summary>
        /// 处理传输文件流
        /// </summary>
        /// <param name="frame"></param>
        private void RecvTransStream(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The layout is a 2-byte ID, a 4-byte offset and then the payload.
            int id = Function.Byte2int(frame.Data.Take(2).ToArray());
            int offset = Function.BytetoIn32(frame.Data.Skip(2).Take(4).ToArray());
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()+"\r\n";
            wifiMsg.msg += "ID: " + id + ", Offset: " + offset;
            SendToShowControl(wifiMsg);
            // The configured result is sent unless the file write fails, in which case 0x04 is
            // sent instead.
            byte isTrans = (byte)DataModel.TransStreamResult.Key;
            try
            {
                // An offset of 0 starts a new file named after the ID and a timestamp. Every later
                // frame appends to that same flowFile, whatever its ID or offset. If the first
                // frame has a nonzero offset, flowFile is still null, File.Open throws, and 0x04
                // is sent.
                if (offset == 0)
                {
                    flowFile = Path.Combine(generalDir, "map_" + id + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                }
                using (BinaryWriter writer = new BinaryWriter(File.Open(flowFile, FileMode.Append)))
                {
                    // Only the bytes after the 6-byte header are written. A frame shorter than 6
                    // bytes makes the count negative, the write throws, and 0x04 is sent.
                    writer.Write(frame.Data, 6, frame.Data.Length - 6);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                isTrans = 0x04;
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-单地图写入文件失败：" + ex);
            }
            PortSever.SendData<byte, BaseRsp>(0x28, isTrans, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理结束传输文件流指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvEndStreamTrans(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()+"\r\n";
            // The ID and total offset are only displayed; they are not compared with what was
            // written.
            wifiMsg.msg += "ID: " + Function.Byte2int(frame.Data.Take(2).ToArray()) + ", TotalOffset: " + Function.BytetoIn32(frame.Data.Skip(2).Take(4).ToArray());
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte, BaseRsp>(0x29, (byte)DataModel.EndTransStreamResult.Key, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理串口上传联网信息指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSerialPortNet(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // A null result from the JSON (for example for empty data) is answered with 0x02. Text
            // that is not valid JSON throws, so no reply is sent. Otherwise the SSID, password and
            // token are shown and the configured key is sent back.
            var info = JsonConvert.DeserializeObject<SerialPortConfNetInfo>(Encoding.Default.GetString(frame.Data));
            if (info == null)
            {
                wifiMsg.msgType = MsgType.Error;
                SendToShowControl(wifiMsg);
                PortSever.SendData<byte, BaseRsp>(0x2A, 0x02, out BaseRsp rspinfoX, portVer);
                return;
            }
            wifiMsg.msg += "\r\nssid: " + info.SSID + ", password: " + info.Password + ", token: " + info.Token;
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte, BaseRsp>(0x2A, (byte)DataModel.SerialPortNetResult.Key, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理获取联网状态指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetDevNetStatus(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte, BaseRsp>(0x2B, (byte)DataModel.DevNetStatus.Key, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理联网测试指令(增强)
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTestEx(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            var info = JsonConvert.DeserializeObject<FuncTestInfo>(Encoding.Default.GetString(frame.Data));
            byte rs = 0x01;
            // The answer is 1 only when both SSID and password are present, and 0 otherwise.
            if (info == null || string.IsNullOrEmpty(info.SSID) || string.IsNullOrEmpty(info.Password))
            {
                rs = 0x00;
                wifiMsg.msgType = MsgType.Error;
            }
            else
            {
                wifiMsg.msg += "\r\nSSID: " + info.SSID + ", password: " + info.Password;
            }
            SendToShowControl(wifiMsg);
            PortSever.SendData<byte, BaseRsp>(0x2C, rs, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理获取设备mac地址指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetMac(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            List<byte> mac = new List<byte>();
            try
            {
                //获取本机所有网络接口的信息
                System.Net.NetworkInformation.NetworkInterface[] interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
                // Only the first interface returned by GetAllNetworkInterfaces is used. If its
                // address is empty, mac stays empty and the failure form is sent.
                foreach (System.Net.NetworkInformation.NetworkInterface ni in interfaces)
                {
                    //取第一个网络接口的MAC地址
                    mac.AddRange(ni.GetPhysicalAddress().GetAddressBytes());
                    break;
                }
            }
            catch (Exception ex)
            {
                mac.Clear();
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-获取MAC错误：" + ex);
            }
            if (mac.Count > 0)
            {
                // On success the reply is 0x00 followed by the address bytes; on failure it is
                // 0x01 followed by six zero bytes.
                mac.Insert(0, 0x00);
            }
            else
            {
                mac.Add(0x01);
                mac.AddRange(new byte[] { 0, 0, 0, 0, 0, 0 });
            }
            PortSever.SendData<byte[], BaseRsp>(0x2D, mac.ToArray(), out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理红外模块状态指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvInfraredStatus(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Infrared status frames are only shown; no answer is sent.
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
        }

        /// <summary>
        /// 处理上报mcu红外产测结果指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvInfraredTest(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // The infrared test result is always acknowledged with 0x00, whatever it contains.
            PortSever.SendData<byte, BaseRsp>(0x2F, 0x00, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理多地图文件指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMultiMapFile(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The layout is the version in byte 0, a 2-byte session in bytes 1–2, the sub-map ID
            // in byte 3, the processing mode in byte 4, a 4-byte offset in bytes 5–8, and the
            // payload from byte 9 on.
            string mapVer = frame.Data[0].ToString("d");
            string session = Function.Byte2int(frame.Data.Skip(1).Take(2).ToArray()).ToString();
            string subMap = frame.Data[3].ToString("d");
            string processMode = frame.Data[4].ToString("d");
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()+"\r\n";
            wifiMsg.msg += "Map_Version: " + mapVer + ", Session_Id: " + session + ", Sub_Map_Id: " + subMap + ", Processing_Mode: " + processMode;
            SendToShowControl(wifiMsg);
            byte isTrans = 0x00;
            try
            {
                // An offset of 0 opens a new file whose name carries all four header values and a
                // timestamp. Every later chunk appends to mapFile.
                if (Function.BytetoIn32(frame.Data.Skip(5).Take(4).ToArray()) == 0)
                {
                    mapFile = Path.Combine(generalDir, "map_" + mapVer + "_" + session + "_" + subMap + "_" + processMode + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                }
                using (BinaryWriter writer = new BinaryWriter(File.Open(mapFile, FileMode.Append)))
                {
                    writer.Write(frame.Data, 9, frame.Data.Length - 9);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                // A failed write, including one with no file started yet, answers 0x01 instead of
                // 0x00.
                isTrans = 0x01;
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-多地图写入文件失败：" + ex);
            }
            PortSever.SendData<byte, BaseRsp>(0x30, isTrans, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 处理文件大小通知指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFileSizeNotify(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
            // A first byte of 1 selects 512 bytes per packet and 2 selects 1024. Any other value
            // falls back to 256, whereas RecvUpgradeStart rejects unknown values.
            int everyLen = 256;
            if (frame.Data[0] == 0x01)
            {
                everyLen = 512;
            }
            else if (frame.Data[0] == 0x02)
            {
                everyLen = 1024;
            }
            // The whole file is pushed on a background task in one loop, rather than one packet
            // per reply as in the upgrade path. Each 0x32 frame is a 4-byte offset plus a chunk. A
            // 1300-byte file at 512 sends chunks at offsets 0, 512 and 1024 (the last one 276
            // bytes), then a frame holding only the length 1300.
            Task.Run(() => 
            {
                int pack = FileBytes.Length / everyLen;
                int left = FileBytes.Length % everyLen;
                List<byte> data = new List<byte>();
                for (int i = 0; i < pack; i++)
                {
                    data.AddRange(Function.Int32toByte(i * everyLen));
                    data.AddRange(FileBytes.Skip(i * everyLen).Take(everyLen).ToArray());
                    PortSever.SendData<byte[], BaseRsp>(0x32, data.ToArray(), out BaseRsp rspX, portVer);
                    data.Clear();
                }
                data.Clear();
                // A length that is an exact multiple of the packet size sends no short chunk. An
                // empty file sends only the closing frame with length 0.
                if (left > 0)
                {
                    data.AddRange(Function.Int32toByte(pack * everyLen));
                    data.AddRange(FileBytes.Skip(pack * everyLen).Take(left).ToArray());
                    PortSever.SendData<byte[], BaseRsp>(0x32, data.ToArray(), out BaseRsp rsp, portVer);
                }
                data.Clear();
                PortSever.SendData<byte[], BaseRsp>(0x32, Function.Int32toByte(FileBytes.Length), out BaseRsp rspz, portVer);
            });
        }

        /// <summary>
        /// 处理mcu传输文件指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFileTrans(WiFiFrame frame)
        {
            var wifiMsg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // 0x32 frames from the MCU are only shown; no answer is sent.
            wifiMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(wifiMsg);
        }
        #region 主动下发

        /// <summary>
        /// 处理心跳timer事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeartbeatTimerTick(object sender, EventArgs e)
        {
            // The heartbeat is an empty 0x00 frame; the reply comes back through RecvHeartbeat.
            PortSever.SendData<byte[], BaseRsp>(0x00, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        public void QueryProInfo()
        {
            // The reply is handled by RecvQueryProInfo. RecvTransFile also calls this once the
            // upgrade packets are done.
            PortSever.SendData<byte[], BaseRsp>(0x01, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 查询工作方式
        /// </summary>
        public void QueryWorkMode()
        {
            PortSever.SendData<byte[], BaseRsp>(0x02, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 发送设置设备联网状态
        /// </summary>
        public void SendDevNetStatus()
        {
            // The configured DevNetStatus key goes out as a single-byte 0x03 payload.
            PortSever.SendData<byte, BaseRsp>(0x03, (byte)DataModel.DevNetStatus.Key, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 查询配置状态
        /// </summary>
        public void QueryStatus()
        {
            // No case in DataAnalysis handles the reply to 0x08, so it is passed to DefaultSend.
            PortSever.SendData<byte[], BaseRsp>(0x08, null, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 请求mcu升级
        /// </summary>
        public void StartUpgrade()
        {
            // The shown packet size is cleared until RecvUpgradeStart fills it in.
            // UpgradeFileBytes must be set first, because its length is sent as 4 bytes.
            DataModel.EveryPackageSize = "";
            PortSever.SendData<byte[], BaseRsp>(0x0A, Function.Int32toByte(UpgradeFileBytes.Length), out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        ///发送红外模块状态
        /// </summary>
        public void NotifyInfraredStatus()
        {
            // The configured InfraredStatus key is sent as a one-byte 0x2E payload.
            PortSever.SendData<byte, BaseRsp>(0x2E, (byte)DataModel.InfraredStatus.Key, out BaseRsp rspinfo, portVer);
        }

        /// <summary>
        /// 开始文件下载
        /// </summary>
        public void StartDownload()
        {
            // FileBytes must be set first. The MCU's 0x31 answer reaches RecvFileSizeNotify, which
            // then sends the file.
            PortSever.SendData<byte[], BaseRsp>(0x31, Function.Int32toByte(FileBytes.Length), out BaseRsp rspinfo, portVer);
        }
        /// <summary>
        /// 发送dp指令到wifi模组
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="devId"></param>
        /// <returns></returns>
        public Boolean SendDpInfo(object obj, string devId)
        {
            // A DPCmdInfo object sends its DpCmdBytes and is also passed to SendData as an extra
            // argument. For any other object, "as byte[]" yields null unless it is already a byte
            // array. The method returns whatever SendData returns.
            if (obj is DPCmdInfo)
            {
                DPCmdInfo c = obj as DPCmdInfo;
                return PortSever.SendData<byte[], BaseRsp>(0x06, c.DpCmdBytes, out BaseRsp cmdRsp, portVer, c);
            }
            return PortSever.SendData<byte[], BaseRsp>(0x06, obj as byte[], out BaseRsp rspinfo, portVer);
        }
        #endregion
    }
}
