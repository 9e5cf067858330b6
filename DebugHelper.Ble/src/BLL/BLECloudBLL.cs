/*
 * Runs one side of a framed BLE serial conversation. Start registers DataRecieved for frames with
 * header 0x55 0xAA and the current version byte, sends a heartbeat every 3 seconds and sends the
 * first queries. Each received frame is routed by its first command byte to a Recv handler, which
 * builds a BLEFrameMsg for display and, for many commands, sends a reply. The OTA exchange chains
 * requests and replies: 0xEA, 0xEB, 0xEC, then one 0xED per packet, then 0xEE. Its progress lives
 * in maxPackageLen, otaFileOffset and otaTransNo, which the receive handlers and the background
 * packet sender share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Threading;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Ble.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Ble.BLL
{
    /// <summary>
    /// 云串口的业务控制类
    /// </summary>
    public class BLECloudBLL:BLEBaseBLL
    {
        /// <summary>
        /// 整帧转换的字段类型
        /// </summary>
        private const FrameFieldType WholeFrame = (FrameFieldType)15;

        /// <summary>
        /// 端口通讯的控制对象
        /// </summary>
        public BLESever PortSever;

        /// <summary>
        /// 端口参数相关
        /// </summary>
        public BLECloudModel DataModel;

        /// <summary>
        /// 协议校验的类
        /// </summary>
        private ProtocolCheck protocolCheck = new ProtocolCheck();

        /// <summary>
        /// 设置帧格式的模板
        /// </summary>
        private BLEDoorLockFrame framePattern;

        /// <summary>
        /// 给控制器发送数据点的工具类
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();

        /// <summary>
        /// 单次最大传输长度
        /// </summary>
        private int maxPackageLen = 0;

        /// <summary>
        /// ota文件起始偏移
        /// </summary>
        private int otaFileOffset = 0;

        /// <summary>
        /// ota升级第几个包
        /// </summary>
        private int otaTransNo = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public BLECloudBLL()
        {
            // Marks this business object as the BLE variant for the base class logic that reads
            // debugHelperType.
            debugHelperType = DebugHelperType.Ble;

            // Version byte 0x00 is the default until SetFramePattern is called. Every SendData
            // call in this class passes portVer, so it also sets the version of outgoing frames.
            portVer = new byte[] { 0x00 };
            // Start registers the pattern object that exists at the time it runs, so
            // SetFramePattern must run before Start for a new version to take part in that
            // registration.
            framePattern = new BLEDoorLockFrame() { Header = new byte[] { 0x55, 0xAA }, Version = portVer };
        }

        /// <summary>
        /// 设置帧格式
        /// </summary>
        /// <param name="ver"></param>
        public void SetFramePattern(string ver)
        {
            // The text must parse as an int or int.Parse throws. In the default unchecked context
            // the byte cast keeps only the low 8 bits, so "3" becomes 0x03 and "256" becomes 0x00.
            portVer = new byte[] { (byte)int.Parse(ver) };
            // Rebuilds the pattern with the same 0x55 0xAA header so it matches the version that
            // outgoing frames now carry.
            framePattern = new BLEDoorLockFrame() { Header = new byte[] { 0x55, 0xAA }, Version = portVer };
        }

        /// <summary>
        /// 启动数据流通
        /// </summary>
        public void Start()
        {
            //启动BLE
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
            {
                //调用封装的方法，开始检测产品信息文件是否更新的定时器
                StartCheckProInfoTimer(DataModel);

                // RecvQryPrdInfo reads this flag. It runs the follow-up queries only when the
                // first product-info reply after Start arrives, then clears the flag.
                isFirstStart = true;//启动后第一个标志设值，函数调用成功后，改变状态

                //先要注册帧解析方法
                PortSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);

                // Uses the server's current send message id as the id for displayed messages.
                ShowMessageId = PortSever.SendMessageId;

                // Removing the handler before adding it keeps a repeated Start from subscribing
                // RecvServerLog twice and showing every error twice.
                PortSever.ServerLogEvent -= RecvServerLog;
                // Protocol errors in received raw data are reported through RecvServerLog,
                // separately from the frames that DataRecieved parses.
                PortSever.ServerLogEvent += RecvServerLog;
                
                //定时发送心跳包
                if (heartbeatTimer == null)
                {
                    // The timer is created only once and kept across Stop and Start, so the Tick
                    // handler is attached only once.
                    heartbeatTimer = new DispatcherTimer();
                    heartbeatTimer.Tick += HeartbeatTimerTick;
                    // Heartbeat period of 3 seconds.
                    heartbeatTimer.Interval = new TimeSpan(0, 0, 3);
                }

                // A DispatcherTimer first ticks after one full interval, so one heartbeat is sent
                // now to avoid a 3-second gap at start.
                HeartbeatTimerTick(null, null);
                // The heartbeat keeps running until a product-info reply (0x01) reaches
                // RecvQryPrdInfo or until Stop runs. After GetMcuInfo below sends 0x01, that reply
                // is normally what ends the heartbeats.
                heartbeatTimer.Start();

                //先查询模块信息
                GetMcuInfo();
            }
        }

        /// <summary>
        /// 停止(关闭串口)
        /// </summary>
        public void Stop()
        {
            //关闭
            StopCheckProdInfoTimer();

            //心跳取消启动
            if (heartbeatTimer != null)
            {
                // The timer is only stopped, not released, so a later Start can restart the same
                // instance.
                heartbeatTimer.Stop();
            }

            // The port itself is closed by whichever receiver handles CloseSerialPort, keyed by
            // SerialPortName.
            Messenger.Default.Send<string>(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 处理接收服务端记录的【log】信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        private void RecvServerLog(object sender, Tuya.Model.ComLogInfo log)
        {
            // Only data coming from the peer is checked. Logs of sent data are ignored.
            if (log.OpType != Tuya.Module.OperateType.Receive) { return; }

            // 校验是否为私有协议数据包
            List<string> result = protocolCheck.GetErrorData(log.Data, portVer[0], false);
            // GetErrorData may return null, which the null-conditional skips. Otherwise each
            // returned string is shown as its own red error entry.
            result?.ForEach(p =>
            {
                // Data is null because the error text refers to raw bytes, not a parsed frame.
                BLEFrameMsg msg = new BLEFrameMsg()
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };

                // Shown through the same display path as the parsed frames.
                SendToShowControl(msg);
            });
        }

        /// <summary>
        /// 接收数据回调方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            // Any exception thrown while converting or analysing a frame stops here, so a
            // malformed frame is logged and shown instead of reaching the frame handler.
            try
            {
                //先显示到底层发送的数据到页面
                byte[] buff = CommunicationHelper.ConvertFrameToBytes(frame, WholeFrame).ToArray();
                // WholeFrame asks ConvertFrameToBytes for the complete frame, so the log shows all
                // of its bytes in hex.
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(buff));

                //数据分析
                DataAnalysis(frame);
            }
            catch (Exception ee)
            {
                // Handlers index frame.Data directly, so a frame whose payload is too short
                // usually ends here as an IndexOutOfRangeException. Exceptions inside the Task.Run
                // in TransUpgradeFile happen on another thread and do not reach this catch.
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ee);
                // Also shows only the exception message to the user through the common message
                // channel.
                Messenger.Default.Send<string>(ee.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 返回解析
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis(BLEDoorLockFrame frame)
        {
            // Only the first CMD byte picks the handler. Some commands only update the display,
            // and others also send a reply.
            switch (frame.CMD[0])
            {
                case 0x00:// 终端心跳指令
                    RecvHeartbeat(frame);
                    break;
                case 0x01:// 查询产品信息指令
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02:// 查询工作模式指令
                    RecvWorkMode(frame);
                    break;
                case 0x03:// 查询网络指令
                    RecvWorkStatus(frame);
                    break;
                case 0x04:// 重置模块指令
                    RecvResetModule(frame);
                    break;
                case 0x07:// 设备上报当前状态指令
                    RecvReportStatus(frame);
                    break;
                case 0x09:// 模块解绑指令
                    RecvModuleUnbound(frame);
                    break;
                case 0x0A:// 查询ble连接状态
                    RecvQueryConnectStatus(frame);
                    break;
                case 0x0E:// RF测试指令
                    RecvRfTest(frame);
                    break;
                case 0xE0:// 断网续传标志位回传&设置
                    RecvOfflineFlash(frame, PortSever);
                    break;
                case 0xE1:// 设备请求实时时间指令
                    RecvRealTime(frame);
                    break;
                case 0xE2:// 设置广播间隔指令
                    RecvModifyBroadcastInterval(frame);
                    break;
                case 0xE4:// 关断模块首次联网计时
                    RecvCloseCalcTime(frame);
                    break;
                case 0xE5:// ble低功耗使能控制指令
                    RecvEnableLowPower(frame);
                    break;
                case 0xE7:// 断开ble连接指令
                    RecvDisconnectBluetooth(frame);
                    break;
                case 0xE8:// 查询mcu版本信息指令
                    RecvMcuVersion(frame);
                    break;
                case 0xE9:// 无线模块主动读取mcu版本信息，连接后就会自动发送 E9 00
                    RecvAutoMcuVersion(frame);
                    break;
                case 0xEA:// ota请求通知指令
                    RecvOtaUpgradeReq(frame);
                    break;
                case 0xEB:// ota文件信息指令
                    RecvOtaUpgradeFileInfo(frame);
                    break;
                case 0xEC:// ota文件传输起始偏址指令
                    RecvOtaUpgradeOffsetReq(frame);
                    break;
                case 0xED:// ota升级数据传输指令
                    RecvOtaUpgradeData(frame);
                    break;
                case 0xEE:// ota升级固件数据传输完成，请求启动mcu升级指令
                    RecvOtaUpgradeEnd(frame);
                    break;
                default:// 其他
                    // Any command byte not listed, for example 0x06, goes to the base class
                    // DefaultSend.
                    DefaultSend(frame, DebugHelperType.Ble);
                    break;
            }
        }

        #region 接收控制器上报事件处理
        /// <summary>
        /// 接收终端心跳指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvHeartbeat(BLEDoorLockFrame frame)
        {
            // A heartbeat from the peer is only displayed. No reply is sent.
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(msg);
        }

        /// <summary>
        /// 接收查询产品信息指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryPrdInfo(BLEDoorLockFrame frame)
        {
            //功能可以点击启动
            OpenFunction(DataModel);

            //取消启动
            heartbeatTimer?.Stop();

            // Reaching this handler is also what stops the heartbeat above and enables the UI
            // functions through OpenFunction.
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The first 8 payload bytes are the PID. Take(8) returns fewer bytes without error
            // when the payload is shorter.
            string devicePid = Encoding.Default.GetString(frame.Data.Take(8).ToArray());//设备PID
            // The rest of the payload is the firmware version text. For a 13-byte payload, bytes 8
            // to 12 give a 5-character version. If the payload is under 8 bytes, Take gets a
            // negative count and returns nothing.
            string deviceVer = Encoding.Default.GetString(frame.Data.Skip(8).Take(frame.Data.Length - 8).ToArray());//设备固件版本
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + "\r\nPID:" + devicePid + ",Version:" + deviceVer;
            SendToShowControl(msg);
            // Only the first product-info reply after Start sends work-mode (0x02), network status
            // (0x03) and status query (0x08). Later replies to GetMcuInfo are only displayed.
            if(isFirstStart)
            {
                GetWorkMode(); //获取工作模式
                ReportWorkStatus();//上报网络状态
                QueryStatus();//请求设备信息
                isFirstStart = false;//仅仅首次启动查询模块信息
            }
        }

        /// <summary>
        /// 接收查询工作模式指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvWorkMode(BLEDoorLockFrame frame)
        {
            // Display only. No reply is sent for 0x02.
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
        }
        /// <summary>
        /// 接收设备查询和通知wifi状态指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvWorkStatus(BLEDoorLockFrame frame)
        {
            // Display only. No reply is sent for 0x03.
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            SendToShowControl(msg);
        }
        /// <summary>
        /// 接收重置模块指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvResetModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString()
            };
            // After display, 0x04 is acknowledged with an empty payload.
            SendToShowControl(msg);

            //应答
            PortSever.SendData((byte)0x04, (byte[])null, out BaseRsp rsp, portVer);
        }
        /// <summary>
        /// 接收设备上报当前状态指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            // The reply byte is 0x00 for success and 0x01 when the data points cannot be parsed.
            byte result = 0; //默认成功
            bool dataError = false;//dataError=false 代表失败
            // GetDpShowText sets dataError to true on success, despite its name. It is matched
            // against the DataPointInfo definitions.
            string dpText = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref dataError);
            msg.msg += "\r\n" + dpText + "\r\n";//数据点解析只有成功和失败，没办法说明详细的原因

            // On a parse failure the entry turns red and the reply becomes 0x01. The reply to 0x07
            // is sent in both cases.
            if (!dataError)
            {
                msg.msgType = MsgType.Error;//界面显示红色
                result = 0x01;
            }

            // The 0x07 reply below carries the single result byte.
            SendToShowControl(msg);

            //应答
            PortSever.SendData((byte)0x07, result, out BaseRsp rsp, portVer);
        }
        /// <summary>
        /// 接收模块解绑指令数据分析
        /// </summary>
        /// <param name="frame"></param>
        private void RecvModuleUnbound(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Unbinding is always acknowledged with 0x09 and payload 0x00.
            SendToShowControl(msg);

            //应答
            PortSever.SendData((byte)0x09, (byte)0x00, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 蓝牙连接状态请求
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQueryConnectStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // The reply uses command 0x03 and carries the network status byte selected in the UI
            // (DataModel.WorkStatus.Key), the same value ReportWorkStatus sends.
            SendToShowControl(msg);

            //应答
            PortSever.SendData((byte)0x03, (byte)DataModel.WorkStatus.Key, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// rf测试
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRfTest(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(msg);

            //应答
            RfTestInfo rfInfo = new RfTestInfo();
            // If the RSSI result chosen in the UI is success, the reply JSON carries Ret true and
            // the RSSI text, or "0" when RssiValue is null.
            if (DataModel.RssiResult.Key== ResultType.Success)
            {
                rfInfo.Ret = true;
                rfInfo.Rssi = DataModel.RssiValue ?? "0";
                PortSever.SendData((byte)0x0E, JsonConvert.SerializeObject(rfInfo), out BaseRsp rsp, portVer);
            }
            else
            {
                rfInfo.Ret = false;
                // On failure only Ret is set, and NullValueHandling.Ignore leaves null-valued
                // properties out of the JSON.
                PortSever.SendData((byte)0x0E, JsonConvert.SerializeObject(rfInfo, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), out BaseRsp rsp, portVer);
            }
        }

        /// <summary>
        /// 设备请求实时时间指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRealTime(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(msg);

            //应答
            List<byte> data = new List<byte>();
            // Data[0] selects the time format. Reply 0x00 0x02 is followed by year minus 2000,
            // month, day, hour, minute, second and DayOfWeek (Sunday is 0), then the time zone
            // bytes from Int2ByteArray.
            if (frame.Data[0] == 0x00)
            {
                data.Add((byte)0x00);
                data.Add((byte)0x02);
                DateTime now = DateTime.Now;
                data.Add((byte)(now.Year - 2000));
                data.Add((byte)(now.Month));
                data.Add((byte)(now.Day));
                data.Add((byte)(now.Hour));
                data.Add((byte)(now.Minute));
                data.Add((byte)(now.Second));
                data.Add((byte)(now.DayOfWeek));
                data.AddRange(Function.Int2ByteArray(Function.GetCurrentTimeZone()));
            }
            else if (frame.Data[0] == 0x01)
            {
                // Format 0x01 replies 0x00 0x01, then the milliseconds between local now and the
                // Unix epoch converted to local time, as decimal text in the default encoding,
                // then the time zone bytes. Any other format value gets the single byte 0x01.
                data.Add((byte)0x00);
                data.Add((byte)0x01);
                data.AddRange(Encoding.Default.GetBytes(((long)(DateTime.Now - TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1))).TotalMilliseconds).ToString()));
                data.AddRange(Function.Int2ByteArray(Function.GetCurrentTimeZone()));
            }
            else { data.Add(0x01); }

            // An empty payload makes Data[0] above throw, and the catch in DataRecieved reports it
            // without sending a reply.
            PortSever.SendData((byte)0xE1, data.ToArray(), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 修改ble广播间隔
        /// </summary>
        /// <param name="frame"></param>
        private void RecvModifyBroadcastInterval(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            byte result = 0;
            // The requested interval is shown as its decimal byte value, for example 0x32 shows as
            // 50.
            msg.msg = SingletonInfo.GetInstance().globalresdic["BroadcastInterval"].ToString() + frame.Data[0].ToString("d");
            // A byte is never negative, so only values above 100 are refused. For example 120 is
            // shown in red and answered with 0x01.
            if (frame.Data[0] > 100 || frame.Data[0] < 0)
            {
                msg.msgType = MsgType.Error;
                result = 0x01;
            }
            SendToShowControl(msg);

            //应答
            PortSever.SendData((byte)0xE2, result, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 关断模块首次联网器
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCloseCalcTime(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            byte result = 0;
            // 0x00 turns off the module's first-networking timer and 0x01 turns it on. Any other
            // value is shown as unknown and answered with 0x01.
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["CloseModuleCalc"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OpenModuleCalc"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                msg.msgType = MsgType.Error;
                result = 0x01;
            }
            SendToShowControl(msg);
            PortSever.SendData((byte)0xE4, result, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// ble低功耗使能控制指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvEnableLowPower(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            byte result = 0;
            // Same rules as 0xE4: 0x00 disables low power, 0x01 enables it, and anything else is
            // refused with result 0x01.
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["CloseLowPower"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OpenLowPower"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                msg.msgType = MsgType.Error;
                result = 0x01;
            }
            SendToShowControl(msg);
            PortSever.SendData((byte)0xE5, result, out BaseRsp rsp, portVer);

        }

        /// <summary>
        /// 断开ble连接指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvDisconnectBluetooth(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(msg);
            // Disconnect requests are always acknowledged with 0xE7 and payload 0x00.
            PortSever.SendData((byte)0xE7, (byte)0x00, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 查询mcu版本信息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMcuVersion(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Needs at least 6 payload bytes. Bytes 0 to 2 are the firmware version and bytes 3 to
            // 5 the hardware version, so 01 02 03 shows as V1.2.3.
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // The "d" format prints each byte as a plain decimal number.
            msg.msg += "MCU_Firmware_Version: V" + frame.Data[0].ToString("d") + "." + frame.Data[1].ToString("d") + "." + frame.Data[2].ToString("d");
            msg.msg += ",  ";
            msg.msg += "MCU_Hardware_Version: V" + frame.Data[3].ToString("d") + "." + frame.Data[4].ToString("d") + "." + frame.Data[5].ToString("d");
            SendToShowControl(msg);
        }

        /// <summary>
        /// 无线模块主动读取mcu版本信息，连接后就会自动发送 E9 00
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAutoMcuVersion(BLEDoorLockFrame frame)
        {
            // A display failure is caught here rather than in DataRecieved, so the peer still gets
            // a 0xE9 reply, with 0x01 instead of 0x00.
            byte result = 0;
            try
            {
                // 0xE8 replies go through the same parser without sending any reply.
                RecvMcuVersion(frame);
            }
            catch(Exception ee)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收MCU主动发送的MCU版本信息失败：" + ee);
                result = 0x01;
            }
            PortSever.SendData((byte)0xE9, result, out BaseRsp rsp, portVer);
        }

        /// <summary>
        ///  ota请求通知指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeReq(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Data[0] of 0x00 means the peer accepts the upgrade. Bytes 1 to 3 are its version and
            // bytes 4 to 5 its maximum packet length.
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            if (frame.Data[0] == 0x00)
            {
                // The peer's maximum length, not the value entered for SendOtaUpgradeReq, becomes
                // maxPackageLen. Both TransUpgradeFile and the completion check in
                // RecvOtaUpgradeData split the file by it.
                maxPackageLen = Function.Byte2int(frame.Data.Skip(4).Take(2).ToArray());
                DataModel.OtaTransEveryLen = maxPackageLen.ToString();
                msg.msg += SingletonInfo.GetInstance().globalresdic["AllowUpgrade"].ToString() + "   ";
                msg.msg += "MCU_Version: V" + frame.Data[1].ToString("d") + "." + frame.Data[2].ToString("d") + "." + frame.Data[3].ToString("d") + ", ";
                msg.msg += "MCU_MaxLen: " + maxPackageLen;
            }
            else
            {
                msg.msg += SingletonInfo.GetInstance().globalresdic["RefusedToUpgrade"].ToString();
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);

            //发送OTA升级的文件信息
            if (frame.Data[0] == 0x00)
            {
                // Only an accepted request continues with the file info (0xEB). If
                // SendUpgradeFileInfo fails one of its checks, it shows a message and sends
                // nothing, so the exchange stops there.
                SendUpgradeFileInfo();
            }
        }

        /// <summary>
        ///  ota文件信息指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeFileInfo(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Starts as an error. Only status 0x00 turns it into success. For the other codes
            // msg.msg is still null, so += leaves just the resource text.
            msg.msgType = MsgType.Error;
            int savedLen = 0;//已保存的长度
            uint savedCrc32 = 0;//crc32值
            if(frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["NormalUpgrade"].ToString() + "\r\n";
                // Status 0x00 layout: bytes 1 to 4 are the length the peer already saved, bytes 5
                // to 8 its CRC32, and bytes 9 to 24 a 16-byte MD5 shown as compact hex.
                savedLen = Function.BytetoIn32(frame.Data.Skip(1).Take(4).ToArray());
                msg.msg += "MCU_SavedLen: " + savedLen;
                savedCrc32 = Function.ByteToUint(frame.Data.Skip(5).Take(4).ToArray());
                msg.msg += ", MCU_SavedCrc32: " + savedCrc32;
                msg.msg += ", MCU_SavedMd5: " + Function.ByteToHexStr(frame.Data.Skip(9).Take(16).ToArray()).Trim().Replace(" ", "");
                msg.msgType = MsgType.Success;
            }
            else if(frame.Data[0] == 0x01)
            {
                msg.msg += SingletonInfo.GetInstance().globalresdic["InconsistentPid"].ToString();
            }
            else if(frame.Data[0] == 0x02)
            {
                msg.msg += SingletonInfo.GetInstance().globalresdic["CurrentVerNew"].ToString();
            }
            else if (frame.Data[0] == 0x03)
            {
                msg.msg += SingletonInfo.GetInstance().globalresdic["FileLenOut"].ToString();
            }
            else
            {
                msg.msg += SingletonInfo.GetInstance().globalresdic["OtherErr"].ToString();
            }
            SendToShowControl(msg);

            //启动后续发数据
            if (frame.Data[0] == 0x00)
            {
                // The saved length and CRC decide in SendUpgradeOffsetReq whether the transfer
                // resumes or starts over.
                SendUpgradeOffsetReq(savedLen, savedCrc32);
            }
        }

        /// <summary>
        /// ota文件传输起始偏址指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeOffsetReq(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The peer's chosen start offset is in the first 4 payload bytes.
            int offset = Function.BytetoIn32(frame.Data.Take(4).ToArray());
            msg.msg = SingletonInfo.GetInstance().globalresdic["OtaFileOffsetReq"].ToString() + "\r\n";
            msg.msg += SingletonInfo.GetInstance().globalresdic["Offset"].ToString() + ": " + offset;
            // SendUpgradeData then either starts sending packets from this offset or, if it is at
            // or past the end, requests the upgrade start at once.
            SendToShowControl(msg);

            //启动后续发数据
            SendUpgradeData(offset);
        }

        /// <summary>
        ///  ota升级数据传输指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeData(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Any non-zero status is shown in red, and nothing is resent or continued, so the
            // transfer stops at that packet.
            msg.msgType = MsgType.Error;
            if (frame.Data[0] == 0x00)
            {
                //继续发下一包数据
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaDataTransSuc"].ToString();
                msg.msgType = MsgType.Success;
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaPackageNoErr"].ToString();
            }
            else if (frame.Data[0] == 0x02)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaErrLen"].ToString();
            }
            else if (frame.Data[0] == 0x03)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaCrcErr"].ToString();
            }
            else if (frame.Data[0] == 0x04)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaOtherErr"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUnkonowErr"].ToString();
            }
            SendToShowControl(msg);

            //启动后续发数据
            if (frame.Data[0] == 0x00)
            {
                // The acknowledged packet covered up to otaFileOffset + (otaTransNo + 1) *
                // maxPackageLen. For a 1000-byte file, offset 0 and length 256, packets 0 to 2
                // reach 768 and continue. Packet 3 reaches 1024, which is at least 1000, so 0xEE
                // is sent instead of another packet.
                FileInfo fileInfo = new FileInfo(DataModel.OtaFilePath);
                //如果文件传输完毕了 就发数据传输完毕指令
                if (otaFileOffset + (otaTransNo + 1) * maxPackageLen >= fileInfo.Length)
                {
                    SendEndUpgrade();
                    return;
                }
                // The packet number is raised before TransUpgradeFile starts, because the
                // background task reads otaTransNo to choose both the sequence number and the file
                // position.
                otaTransNo = otaTransNo + 1;

                // Each acknowledgement schedules exactly one next packet.
                TransUpgradeFile();                
            }
        }

        /// <summary>
        ///  ota升级固件数据传输完成，请求启动mcu升级指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvOtaUpgradeEnd(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msgType = MsgType.Error;
            if (frame.Data[0] == 0x00)
            {
                // The final upgrade result is only displayed. No reply is sent and the OTA fields
                // are left as they are.
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeSuc"].ToString();
                msg.msgType = MsgType.Success;
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeLenErr"].ToString();
            }
            else if (frame.Data[0] == 0x02)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeCrcErr"].ToString();
            }
            else if (frame.Data[0] == 0x03)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeOtherErr"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["OtaUpgradeUnkonwErr"].ToString();
            }
            SendToShowControl(msg);
        }
        #endregion

        #region 终端给模块发送数据点

        /// <summary>
        /// 发送心跳包
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeartbeatTimerTick(object sender, EventArgs e)
        {
            // Called both by the timer and directly from Start, which passes null sender and args.
            // The heartbeat is command 0x00 with no payload.
            PortSever.SendData((byte)0x00, (byte[])null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 获取模块相关信息，包括产品信息和MCU版本信息
        /// </summary>
        public void GetMcuInfo()
        {
            // The reply to 0x01 reaches RecvQryPrdInfo, which stops the heartbeat and, on the
            // first start, sends the follow-up queries. 0xE8 is sent right after.
            PortSever.SendData((byte)0x01, (byte[])null, out BaseRsp rsp, portVer);
            QueryMcuVersion();
        }

        /// <summary>
        /// 获取模块工作模式
        /// </summary>
        public void GetWorkMode()
        {
            PortSever.SendData((byte)0x02, (byte[])null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 设备上报无线设备网络状态
        /// </summary>
        public void ReportWorkStatus()
        {
            // The byte cast keeps only the low 8 bits of WorkStatus.Key.
            PortSever.SendData((byte)0x03, (byte)DataModel.WorkStatus.Key, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 查询设备状态
        /// </summary>
        public void QueryStatus()
        {
            // Asks for the current status. The answers come back as 0x07 reports, which
            // RecvReportStatus parses and acknowledges.
            PortSever.SendData((byte)0x08, (byte[])null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 发送数据点
        /// </summary>
        public bool SendDpInfo(object obj, string devId)
        {
            // A DPCmdInfo sends its DpCmdBytes and also passes the info object to SendData. Any
            // other object is sent as a byte array, or as null if it is not one. The result of
            // SendData is returned.
            if (obj is DPCmdInfo)
            {
                DPCmdInfo info = obj as DPCmdInfo;
                return PortSever.SendData((byte)0x06, info.DpCmdBytes, out BaseRsp rsp, portVer, info);
            }
            else
            {
                return PortSever.SendData((byte)0x06, obj as byte[], out BaseRsp rsp, portVer);
            }
        }

        /// <summary>
        /// 查询mcu版本
        /// </summary>
        public void QueryMcuVersion()
        {
            PortSever.SendData((byte)0xE8, (byte[])null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 发送ota升级请求
        /// </summary>
        public void SendOtaUpgradeReq()
        {
            //首先校验最大单包传输长度是否为空
            if (string.IsNullOrEmpty(DataModel.MaxSinglePackageLen))
            {
                // An empty setting shows a prompt and sends nothing.
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["EnterMaxSinglePackageLen"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            int len = 0;
            try
            {
                // Text that does not parse is logged and shown as an error, and no request is
                // sent.
                len = int.Parse(DataModel.MaxSinglePackageLen);
            }
            catch (Exception ee)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-OTA升级请求时最大单包长度校验失败：" + ee);
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["MaxSinglePackageLenErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Only 1 to 65535 is accepted. The length is then encoded by Int2ByteArray as the 0xEA
            // payload.
            if(len <= 0 || len > 65535)
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["MaxSinglePackageLenOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            PortSever.SendData((byte)0xEA, Function.Int2ByteArray(len), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 发送ota升级文件信息
        /// </summary>
        public void SendUpgradeFileInfo()
        {
            if (string.IsNullOrEmpty(DataModel.Pid))
            {
                // Each check below shows its own message and returns without sending. Missing PID,
                // missing version, missing path, missing file and empty file are checked in that
                // order.
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(DataModel.ProVer))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(DataModel.OtaFilePath))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["EnterUpgradeFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (!File.Exists(DataModel.OtaFilePath))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["NoUpgradeFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            FileInfo fileInfo = new FileInfo(DataModel.OtaFilePath);
            long fileLen = fileInfo.Length;
            if (fileLen <= 0)
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["UpgradeFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            List<byte> data = new List<byte>();
            //升级文件的PID
            data.AddRange(Encoding.UTF8.GetBytes(DataModel.Pid));

            //升级文件的固件版本
            DataModel.ProVer.Split('.').ToList().ForEach(p =>
            {
                // Each dotted part of the version becomes one byte, so "1.2.3" adds 01 02 03. A
                // non-numeric part makes int.Parse throw, and when this is reached from
                // RecvOtaUpgradeReq the catch in DataRecieved reports it.
                data.Add((byte)int.Parse(p));
            });

            // The MD5 hex text is converted back into raw bytes for the payload, after the version
            // bytes and before the file length and CRC32.
            string fileMd5 = Function.GetFileMd5(DataModel.OtaFilePath).Trim();
            //MD5
            data.AddRange(Function.HexStringToBytes(fileMd5));

            //升级文件长度
            data.AddRange(Function.Int32toByte((int)fileLen));

            //升级文件crc32
            uint crc32 = Function.GetFileCrc32Value(DataModel.OtaFilePath);
            // Payload order: PID (UTF-8), version bytes, MD5, file length, CRC32. The peer's 0xEB
            // reply is handled by RecvOtaUpgradeFileInfo.
            data.AddRange(Function.UintToByte(crc32));

            PortSever.SendData((byte)0xEB, data.ToArray(), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 发送文件传输起始偏址
        /// </summary>
        public void SendUpgradeOffsetReq(int len, uint crc32)
        {
            int offset = 0;
            //如果已保存的长度是大于0的
            if(len > 0)
            {
                // Runs only when the peer reports saved data. With len 0 or below the offset stays
                // 0 and the whole file is sent.
                int fileLen = (int)(new FileInfo(DataModel.OtaFilePath).Length);
                uint fileCrc32 = Function.GetFileCrc32Value(DataModel.OtaFilePath, len);
                //校验升级文件是否一致
                if(fileCrc32 == crc32)
                {
                    // When the CRC32 that GetFileCrc32Value gives for the saved length matches the
                    // peer's value, the transfer resumes there, capped at the file length. Saved
                    // 512 with matching CRC gives offset 512. A mismatch leaves 0.
                    offset = len > fileLen ? fileLen : len; 
                }
            }
            PortSever.SendData((byte)0xEC, Function.Int32toByte(offset), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 发送ota数据
        /// </summary>
        public void SendUpgradeData(int offset)
        {
            // The file is measured again here, so its length must not change during the OTA
            // exchange.
            int fileLen = (int)(new FileInfo(DataModel.OtaFilePath).Length);
            if (offset >= fileLen)
            {
                // Nothing is left to send, so the upgrade start request (0xEE) goes out without
                // any data packets.
                SendEndUpgrade();
                return;
            }

            // Sets the packet base offset and restarts numbering at packet 0. Every later packet
            // position is otaFileOffset + otaTransNo * maxPackageLen.
            otaFileOffset = offset;
            otaTransNo = 0;
            TransUpgradeFile();
        }

        /// <summary>
        /// 请求启动mcu升级
        /// </summary>
        public void SendEndUpgrade()
        {
            // Sent after the last packet or when nothing is left to send. The peer's reply arrives
            // as 0xEE and is handled by RecvOtaUpgradeEnd.
            PortSever.SendData((byte)0xEE, (byte[])null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 传送升级文件
        /// </summary>
        private void TransUpgradeFile()
        {
            // The file is read and the packet sent on a thread-pool thread, using the shared OTA
            // fields as they are when the task runs.
            Task.Run(() =>
            {
                // Packet layout: sequence number, data length, CRC16 of the data, then the data
                // itself.
                List<byte> data = new List<byte>();
                
                //读取文件
                int fileLen = (int)(new FileInfo(DataModel.OtaFilePath).Length);
                //数据包的递增序号，从第 0 包数据开始
                data.AddRange(Function.Int2ByteArray(otaTransNo));
                //长度
                int len = otaFileOffset + (otaTransNo + 1) * maxPackageLen > fileLen ? (fileLen - otaTransNo * maxPackageLen - otaFileOffset) : maxPackageLen;
                // The length is maxPackageLen unless the packet would pass the end of the file.
                // For 1000 bytes, offset 0 and 256 per packet, packet 3 carries 1000 - 3 * 256 - 0
                // = 232 bytes.
                data.AddRange(Function.Int2ByteArray(len));
                byte[] byteBuff;
                using (FileStream fs = new FileStream(DataModel.OtaFilePath, FileMode.Open, FileAccess.Read))
                {
                    byteBuff = new byte[len];
                    // Seeks to the start of this packet in the file.
                    fs.Seek(otaFileOffset + otaTransNo * maxPackageLen, SeekOrigin.Begin);//从指定位置开始读
                    fs.Read(byteBuff, 0, byteBuff.Length);//读取
                    fs.Close();//关闭流
                }
                
                //crc 
                byte[] crc = BitConverter.GetBytes(Function.GetCrc16Value(byteBuff)).Reverse().ToArray();
                // The CRC16 bytes from BitConverter are reversed, so on a little-endian machine
                // the most significant byte comes first.
                data.AddRange(crc);
                data.AddRange(byteBuff);

                // The peer acknowledges with 0xED, and RecvOtaUpgradeData then schedules the next
                // packet or the end request.
                PortSever.SendData((byte)0xED, data.ToArray(), out BaseRsp rsp, portVer);
            });
        } 
        #endregion
    }
}
