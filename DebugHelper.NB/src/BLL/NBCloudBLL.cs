/*
 * Runs the debugging side of a serial link to an NB board: it parses frames that begin with 0x55
 * 0xAA, shows each one to the user and sends the reply the board expects. Start registers
 * DataRecieved for frames matching framePattern, hooks the port's log event, and then sends the
 * first product-info query (0x01). DataRecieved passes each frame to DataAnalysis, which picks a
 * handler by the frame's command byte. Most handlers send a reply with the same command byte
 * through PortSever, using values from DataModel. The portVer version byte is shared by frame
 * matching, error-frame checks and every outgoing frame, so SetFramePattern must run before Start
 * for the registered pattern to use the new version.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Model.Protocol;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.NB.BLL
{
    /// <summary>
    /// 协议彩板业务逻辑类
    /// </summary>
    public class NBCloudBLL : BaseDataBLL
    {
        /// <summary>
        /// 端口服务
        /// </summary>
        public NBSever PortSever;

        /// <summary>
        /// 数据模型
        /// </summary>
        public Model.NBCloudModel DataModel;

        /// <summary>
        /// Template used to recognise incoming frames. It is built from the fixed 0x55 0xAA header
        /// and the current portVer, and is rebuilt whenever the version changes.
        /// </summary>
        NBFrame framePattern;

        /// <summary>
        /// Scans raw received bytes for malformed frames. RecvServerLog uses it to turn each bad
        /// frame into a warning line.
        /// </summary>
        ProtocolCheck protocolCheck = new ProtocolCheck();

        //用户自定义数据点转换用类
        Common.BLL.DataPointBLL dataPointBLL = new Common.BLL.DataPointBLL();

        /// <summary>
        /// Defaults to protocol version 0 until SetFramePattern supplies the version reported by
        /// the firmware.
        /// </summary>
        public NBCloudBLL()
        {
            debugHelperType = Common.Enum.DebugHelperType.NB;

            // Single-byte array so the same object can be passed as the version to both the frame
            // template and every SendData call.
            portVer = new byte[] { 0 };

            // Start hands this instance to the frame handler, so replacing the field later does
            // not change an already registered pattern.
            framePattern = new NBFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer
            };
        }

        /// <summary>
        /// 设置帧协议，如通过串口指令查询到固件版本则可做相应处理，
        /// 非必须接口，如不需要可直接skip
        /// </summary>
        public void SetFramePattern(string ver)
        {
            // int.Parse throws on text that is not a number, so a bad version string leaves
            // portVer and framePattern unchanged. For example, "3" becomes version byte 0x03.
            portVer = new byte[] { (byte)int.Parse(ver) };

            // Rebuilt so that the next Start registers frames with the new version; the existing
            // registration keeps the old template.
            framePattern = new NBFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer
            };
        }

        /// <summary>
        /// 启动相关处理
        /// </summary>
        public void Start()
        {
            // Without an open port there is nothing to listen to or query, so no timer, handler or
            // query is set up.
            if (null == PortSever || !PortSever.ConnectEntity.IsOpen)
            {
                return;
            }

            //启动完成时做的一些处理
            StartCheckProInfoTimer(DataModel);

            //监听串口返回
            PortSever.FrameHandler.RegisterFrameReceivedHandler<NBFrame>(framePattern, DataRecieved);

            // Removing before adding keeps a single subscription when Start runs more than once,
            // so each received log is not checked twice.
            PortSever.ServerLogEvent -= RecvServerLog;
            PortSever.ServerLogEvent += RecvServerLog;

            // A short pause after registering, before the first frame goes out.
            System.Threading.Thread.Sleep(10);

            // Sends command 0x01 with no payload. The board's 0x01 answer reaches RecvQryPrdInfo,
            // which then asks for the network status.
            QueryProInfo();
        }

        /// <summary>
        /// 结束相关处理
        /// </summary>
        public void Stop()
        {
            // Stops the product-info check timer before the port-close request, so the timer does
            // not keep running once the port is closed.
            StopCheckProdInfoTimer();

            //关闭串口时做的相关处理
            Messenger.Default.Send<string>(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        private void RecvServerLog(object sender, Tuya.Model.ComLogInfo log)
        {
            // Only bytes read from the port are checked; entries for sent data are ignored.
            if (log.OpType != OperateType.Receive)
            {
                return;
            }

            //错误帧判断
            var errData = protocolCheck.GetErrorData(log.Data, portVer[0], false);
            // GetErrorData may return null, in which case nothing is shown; otherwise each error
            // string gives its own warning line with no frame attached.
            errData?.ForEach(p =>
            {
                var baseMsg = new NBFrameMsg()
                {
                    Data = null,
                    state = Common.Enum.DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = Common.Enum.MsgType.Waring,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };

                SendToShowControl(baseMsg);
            });
        }

        /// <summary>
        /// 接收通信端口传过来的数据，并进行处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, NBFrame frame)
        {
            try
            {
                // Rebuilds the whole frame (header through checksum) as bytes only so it can be
                // written to the log as hex.
                List<byte> bytes = CommunicationHelper.ConvertFrameToBytes(frame, Tuya.Module.FrameFieldType.All).ToList();

                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(bytes.ToArray()));

                // Any exception from parsing or replying is caught below, logged and shown as a
                // message, so it does not reach the port's receive path.
                DataAnalysis(frame);

            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send<string>(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(NBFrame frame)
        {
            // Only the first byte of CMD chooses the handler. For example, a frame with CMD 0x0B
            // goes to RecvQryNetStrength, which replies with the signal-strength settings.
            switch (frame.CMD[0])
            {
                case 0x01:
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02:
                    RecvReportNetStatus(frame);
                    break;
                case 0x03:
                    RecvResetModule(frame);
                    break;
                case 0x05:
                    RecvRealTimeReport(frame);
                    break;
                case 0x06:
                    RecvLocalTime(frame);
                    break;
                case 0x08:
                    RecvRecordReport(frame);
                    break;
                case 0x09:
                    RecvCmdDown(frame);
                    break;
                case 0x0B:
                    RecvQryNetStrength(frame);
                    break;
                case 0x10:
                    RecvGreenTime(frame);
                    break;
                case 0xB2:
                    RecvSleepLock(frame);
                    break;
                case 0xB3:
                    RecvHeartbeatInterval(frame);
                    break;
                case 0xBB:
                    RecvIsBinding(frame);
                    break;
                // Commands without a handler here go to the shared base-class handling.
                default:
                    DefaultSend(frame, Common.Enum.DebugHelperType.NB);
                    break;
            }
        }

        #region 收到模块发送来的命令的处理逻辑

        /// <summary>
        /// 协议模块查询PID信息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryPrdInfo(NBFrame frame)
        {
            // Called with the current model before the reply is shown, each time a product-info
            // frame arrives.
            OpenFunction(DataModel);
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // The payload is JSON text decoded with the system default encoding. A null payload
            // throws and is caught in DataRecieved. An empty or "null" payload deserialises to
            // null, and the message then shows blank PID and version.
            var proInfo = JsonConvert.DeserializeObject<SelectProInfo>(Encoding.Default.GetString(frame.Data));
            // Resource text Message17 is the shared caption for the frame types below; this one
            // uses Message19 followed by the PID and version.
            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + " PID:" + proInfo?.Pid + ",Version:" + proInfo?.Ver;

            SendToShowControl(baseMsg);

            //查询设备网络状态（防止板子没有上报0x02，工具软件未实现主动查询）
            QueryDevNetStatus();
        }

        /// <summary>
        /// 接收模块发送过来的设备网络状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportNetStatus(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);
        }

        /// <summary>
        /// 接收协议板发送过来的复位模块的命令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvResetModule(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            // Acknowledges the reset request with command 0x03 and an empty payload.
            PortSever.SendData(0x03, (byte[])null, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板实时数据上报
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRealTimeReport(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            //DP点解析
            bool isJsonCorrect = false;
            // The whole payload is treated as data-point records and turned into display text.
            // isJsonCorrect reports whether they match the configured DataPointInfo, and a
            // mismatch turns the message into a warning.
            var dptext = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref isJsonCorrect);
            baseMsg.msg = baseMsg.msg + "\r\n" + dptext + "\r\n";
            if (!isJsonCorrect)
            {
                baseMsg.msgType = Common.Enum.MsgType.Waring;
            }

            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            // Replies to the real-time report with one byte, 0x00.
            PortSever.SendData(0x05, (byte)0x00, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送的
        /// 协议模块查询RTC时间
        /// </summary>
        /// <param name="frame"></param>
        private void RecvLocalTime(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            List<byte> RetData = new List<byte>();
            // The reply payload is the byte 1 followed by the bytes GetDateByte produces for the
            // PC's local time.
            RetData.Add(1);
            RetData.AddRange(GetDateByte(DateTime.Now));

            BaseRsp baseRsp;
            PortSever.SendData(0x06, RetData.ToArray(), out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送过来的历史数据上报
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRecordReport(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            //DP点解析
            bool isJsonCorrect = false;
            // The first 7 payload bytes are not passed to data-point parsing; only the rest is.
            // For example, a 12-byte payload parses bytes 7 to 11. A payload shorter than 7 bytes
            // gives a negative Take count, which yields an empty array.
            var dptext = dataPointBLL.GetDpShowText(
                frame.Data.Skip(7).Take(frame.Data.Length - 7).ToArray(),
                DataPointInfo, ref isJsonCorrect);
            baseMsg.msg = baseMsg.msg + "\r\n" + dptext + "\r\n";
            if (!isJsonCorrect)
            {
                baseMsg.msgType = Common.Enum.MsgType.Waring;
            }

            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            PortSever.SendData(0x08, (byte)0x00, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送过来的指令下发
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCmdDown(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);
        }

        /// <summary>
        /// 接收协议板发送过来的查询网络信号强度
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryNetStrength(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            byte[] RetData = new byte[] { (byte)DataModel.NetStrengthResult.Key, 0x00 };
            // The strength byte is filled only when the configured result key is 1; otherwise it
            // stays 0. For example, result 1 with strength 80 sends {0x01, 0x50}, and result 0
            // sends {0x00, 0x00}.
            if (RetData[0] == 1)
            {
                RetData[1] = (byte)DataModel.NetStrength.Key;
            }

            BaseRsp baseRsp;
            PortSever.SendData(0x0B, RetData, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送过来的绿色时间模式
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGreenTime(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            List<byte> RetData = new List<byte>();
            RetData.Add(1);
            // Same layout as the local-time reply, but the time is first converted from local time
            // to GMT.
            RetData.AddRange(GetDateByte(Function.LocalToGreenwishTime(DateTime.Now)));

            BaseRsp baseRsp;
            PortSever.SendData(0x10, RetData.ToArray(), out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送的进入低功耗模式请求事件
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSleepLock(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            // Acknowledges the low-power request with command 0xB2 and no payload.
            PortSever.SendData(0xB2, (byte[])null, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板发送的设置心跳周期请求事件
        /// </summary>
        /// <param name="frame"></param>
        private void RecvHeartbeatInterval(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            byte Ret = 0x01;
            // The interval is accepted only when the payload is exactly 4 bytes and BytetoIn32
            // reads it as a non-negative number. A missing payload, a wrong length or a negative
            // value makes the reply 0x00 and adds a warning.
            if (frame.Data == null || frame.Data.Length != 4 || Function.BytetoIn32(frame.Data.Take(4).ToArray()) < 0)
            {
                Ret = 0x00;
                baseMsg.msg = baseMsg.msg + "\r\n" + SingletonInfo.GetInstance().globalresdic["HeartbeatIntervalValueErr"].ToString();
                baseMsg.msgType = Common.Enum.MsgType.Waring;
            }
            else
            {
                baseMsg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["HeartbeatIntervalValue"].ToString() +
                    Function.BytetoIn32(frame.Data.Take(4).ToArray());
            }

            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            // The reply is a single status byte: 0x01 when the interval was accepted, 0x00 when it
            // was rejected.
            PortSever.SendData(0xB3, Ret, out baseRsp, portVer);
        }

        /// <summary>
        /// 接收协议板实物按键解绑通知
        /// </summary>
        /// <param name="frame"></param>
        private void RecvIsBinding(NBFrame frame)
        {
            NBFrameMsg baseMsg = new NBFrameMsg()
            {
                Data = frame,
                state = Common.Enum.DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            baseMsg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(baseMsg);

            //发送指令
            BaseRsp baseRsp;
            // Answers the unbind notice with the binding status key chosen in the data model.
            PortSever.SendData(0xBB, (byte)DataModel.BindingStatus.Key, out baseRsp, portVer);
        }

        #endregion

        #region 模块主动下发命令的处理逻辑  

        /// <summary>
        /// 查询PID信息
        /// </summary>
        public void QueryProInfo()
        {
            BaseRsp baseRsp;
            // Command 0x01 with no payload. Start sends it once, and it can also be sent again on
            // demand.
            PortSever.SendData(0x01, (byte[])null, out baseRsp, portVer);
        }

        /// <summary>
        /// 查询设备的网络状态
        /// </summary>
        public void QueryDevNetStatus()
        {
            BaseRsp baseRsp;
            // Sends command 0x02 with the network status key currently selected in the data model
            // as its single byte.
            PortSever.SendData(0x02, (byte)DataModel.DevNetStatus.Key, out baseRsp, portVer);
        }

        #endregion

        #region 给模块发送命令处理

        /// <summary>
        /// 发送数据点信息
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="devId"></param>
        public bool SendDpInfo(object obj, string devId)
        {
            // A DPCmdInfo sends its own command bytes and is also passed to SendData alongside
            // them. Any other object is sent as a raw byte array.
            if (obj is DPCmdInfo)
            {
                var dpInfo = obj as DPCmdInfo;
                BaseRsp baseRsp;
                return PortSever.SendData(0x09, dpInfo.DpCmdBytes, out baseRsp, portVer, dpInfo);
            }
            else
            {
                // An object that is neither DPCmdInfo nor byte[] becomes null through the as cast,
                // so command 0x09 goes out without a payload. The result is whatever SendData
                // returns.
                BaseRsp baseRsp;
                return PortSever.SendData(0x09, obj as byte[], out baseRsp, portVer);
            }
        }


        #endregion
    }
}
