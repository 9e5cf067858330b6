/*
 * Drives a debug session with a serial-connected module that speaks frames starting with 0x55 0xAA
 * plus a one-byte protocol version. Start registers DataRecieved with the port's frame handler.
 * Each received frame is logged, then sent by its first command byte to a handler that builds a
 * localized display message; a few handlers also send an answer frame on the same command. Public
 * methods send module commands and data reports through PortSever, always tagging frames with the
 * shared portVer byte. PortSever and DataModel must be assigned before frames arrive or commands
 * are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tuya.Module;
using Tuya.Util;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Model.Protocol;
using DebugHelper.NB.Model;

namespace DebugHelper.NB.BLL
{
    /// <summary>
    /// Relies on inherited members for shared state and display: portVer, SerialPortName,
    /// DataPointInfo, SendToShowControl, DefaultSend, GetDateStr and GetRemoveNullJosnStr all come
    /// from BaseDataBLL.
    /// </summary>
    public class NBMcuBLL : BaseDataBLL
    {
        /// <summary>
        /// Connection used both to register the receive handler and to send every frame. It is
        /// assigned by the caller, and only Start checks it for null.
        /// </summary>
        public NBSever PortSever;

        /// <summary>
        /// Supplies the product id, version, sleep mode and heartbeat interval. These are read when
        /// the module asks for product info and by the setter commands.
        /// </summary>
        public NBMcuModel DataModel;

        /// <summary>
        /// Template that the port's frame handler matches incoming frames against. Its Version is
        /// the same array object that portVer held when the template was built.
        /// </summary>
        private NBFrame framePattern;

        /// <summary>
        /// Turns the data point bytes of 0x09 frames into display text.
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// Until SetFramePattern runs, the version byte is 0x00, because new byte arrays are
        /// zero-filled.
        /// </summary>
        public NBMcuBLL() : base()
        {

            portVer = new byte[1];
            framePattern = new NBFrame
            {
                Header = new byte[]{ 0x55, 0xaa },
                Version = portVer,
            };
        }

        public void SetFramePattern(string ver)
        {
            // Parses the version text as an integer and keeps its low byte, so "3" gives 0x03.
            // Non-numeric text makes int.Parse throw before any assignment, which leaves both
            // portVer and the old pattern in place.
            portVer = new byte[] { (byte)int.Parse(ver) };
            // Start passes whatever framePattern object is held at that moment. Replacing it here
            // after Start does not change the pattern already registered, so call this method
            // first.
            framePattern = new NBFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = portVer,
            };
        }

        /// <summary>
        /// 开启 先注册到串口连接对象中
        /// </summary>
        public void Start()
        {
            // If PortSever is null or the port is closed, nothing is registered. No frames reach
            // DataRecieved until Start is called again after the port opens.
            if (PortSever !=null && PortSever.ConnectEntity.IsOpen)
            {
                //只有串口开启的情况下  注册解析
                PortSever.FrameHandler.RegisterFrameReceivedHandler<NBFrame>(framePattern, DataRecieved);
            }
            
        }

        /// <summary>
        /// Stopping only asks for the port to be closed; this class neither unregisters the handler
        /// nor touches PortSever itself.
        /// </summary>
        public void Stop()
        {
            // The close request goes through the messenger with SerialPortName as the payload and
            // CloseSerialPort as the token.
            Messenger.Default.Send<string>(SerialPortName, MessengerCmd.CloseSerialPort);
            
        }

        private void DataRecieved(object sender, NBFrame frame)
        {
            // Any exception thrown while handling a frame is caught here, logged and shown to the
            // user instead of reaching the frame handler. Examples are indexing past the end of an
            // empty data field, or reading a null DataModel.
            try
            {
                // The frame is rebuilt into bytes only for the log line.
                byte[] bytes = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Len | FrameFieldType.Version | FrameFieldType.Cmd | FrameFieldType.Data).ToArray();
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-接收的串口数据为：" + Function.ByteToHexStr(bytes));
                DataAnalysis(frame);
            }
            catch (Exception e)
            {
                CommonPara.Log.Error(CommonPara.DebugMcuName + "-接收串口数据异常：" + e);
                Messenger.Default.Send<string>(e.Message, MessengerCmd.SendCommonMessageShow);

            }

        }

        private void DataAnalysis(NBFrame frame)
        {
            // Only the first command byte selects the handler. Handlers for 0x01, 0x02 and 0x09
            // answer the module; the others only display. Unknown commands fall through to
            // DefaultSend for plain display.
            switch (frame.CMD[0])
            {
                case 0x01: //启动查询产品信息
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02: //报告模块状态
                    RecvReportNetStatus(frame);
                    break;
                case 0x03: //复位指令
                    RecvReset(frame);//模块复位 收到这指令代表串口复位过了 发送复位时用命令0x03来区分
                    break;
                case 0x05: //实时数据上报 非可靠性
                    RecvRealTimeReport(frame);
                    break;
                case 0x06: //获取本地时间信息
                    RecvLocalTime(frame);
                    break;
                case 0x08://历史数据 可靠性上报
                    RecvRecoredReport(frame);
                    break;
                case 0x09: //指令下发处理
                    RecvCmdDown(frame);
                    break;
                case 0x0B: //查询信号强度值
                    RecvNetStrength(frame);
                    break;
                case 0x10: //主机请求格林时间
                    RecvGreenTime(frame);
                    break;
                case 0xB2: // 休眠唤醒方式
                    RecvSleepLock(frame);
                    break;
                case 0xB3://设置心跳包发送间隔
                    RecvHeartBeats(frame);
                    break;
                case 0xBB: // 查询绑定状态
                    RecvBindingInfo(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.NB);//其他都默认发送到显示框
                    break;
            }

        }

        /// <summary>
        /// 收到0x01 模块发来的查询产品信息 此时要返回产品信息 pid ver
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryPrdInfo(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message12"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            SendToShowControl(msg);

            // The reply payload is the JSON text of the product id and version taken from
            // DataModel. If DataModel is null this line throws and the query goes unanswered.
            SelectProInfo pinfo = new SelectProInfo { Pid = this.DataModel.Pid, Ver = this.DataModel.ProVer };

            BaseRsp res;
            // The answer goes out on the same command 0x01 as the query.
            PortSever.SendData(0x01, GetRemoveNullJosnStr(pinfo), out res, portVer);
        }

        /// <summary>
        /// 收到0x02 模块发来的报告模块状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportNetStatus(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            // Only 0x01 to 0x04 are known states. Any other first data byte is flagged as an error
            // but is still acknowledged below.
            if (frame.Data[0] == 0x01) //正在搜网中
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["SearchingNet"].ToString();

            }
            else if (frame.Data[0] == 0x02) //搜网到了
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["SearchedNet"].ToString();

            }
            else if (frame.Data[0] == 0x03) //连接上网络 但是未绑定
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ConnectedNotBinding"].ToString();
            }
            else if (frame.Data[0] == 0x04) //连接上网络 连接云端了 是绑定了
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ConnectedCalrebex"].ToString();
            }
            else //未知
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                msg.msgType = MsgType.Error;
            }


            SendToShowControl(msg);


            // The acknowledgement carries an empty payload and is sent whatever state byte
            // arrived.
            BaseRsp res;
            //发送报告模块状态应答帧
            PortSever.SendData(0x02, (byte[])null, out res, portVer);
        }

        /// <summary>
        /// 收到0x03 模块发来的复位应答
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReset(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0x05 模块发来的实时数据上报 非可靠性
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRealTimeReport(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0x06 模块发来的获取本地时间应答
        /// </summary>
        /// <param name="frame"></param>
        private void RecvLocalTime(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };
            // Status 0x01 means success, and the time fields are the eight bytes after the status
            // byte. Take(8) yields fewer bytes if the frame is shorter, and that short array is
            // passed to GetDateStr.
            if (frame.Data[0] == 0x01) //正常
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString() + "\r\n";
                msg.msg += GetDateStr(frame.Data.Skip(1).Take(8).ToArray());
            }
            else //未知
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeFailed"].ToString();
                msg.msgType = MsgType.Error;
            }



            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0x08：历史数据可靠性上报 模块发来的历史数据可靠性上报
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRecoredReport(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            SendToShowControl(msg);
        }
        /// <summary>
        /// 收到0x09：指令下发 模块发来的指令下发 要解析 最后还要返回应答的
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCmdDown(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };
            // b starts true, and GetDpShowText may clear it through the ref parameter. A false
            // value turns the message into an error message.
            bool b = true;
            // Decoding uses DataPointInfo from the base class, so the data point definitions must
            // be loaded for the text to be meaningful.
            string dpMsg = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref b);
            msg.msg += "\r\n"+dpMsg;
            if (!b)
            {
                msg.msgType = MsgType.Error;
            }


            SendToShowControl(msg);
            BaseRsp res;
            // The 0x09 acknowledgement is sent with an empty payload even when decoding reported a
            // failure.
            PortSever.SendData(0x09, (byte[])null, out res, portVer);
        }

        /// <summary>
        /// 收到0x0B: 查询信号强度值 模块发过来信号强度值
        /// </summary>
        /// <param name="frame"></param>
        private void RecvNetStrength(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };
            // Any status other than 0x01 is a failure. On success the second data byte is the
            // strength, printed in decimal, so 0x1F appears as 31.
            if (frame.Data[0] != 0x01)//表示失败
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["NetStrengthErr"].ToString();
                msg.msgType = MsgType.Error;
            }
            else //正确时数据为信号强度
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["NetStrengthVal"].ToString();
                msg.msg += frame.Data[1].ToString("d");
            }

            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0x10：主机请求格林时间 收到模块发过来的格林时间
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGreenTime(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };
            // Same layout as the local time answer: a status byte of 0x01, then eight time bytes
            // that go to GetDateStr.
            if (frame.Data[0] != 0x01) //失败
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["GreenTimeFailed"].ToString();
                msg.msgType = MsgType.Error;
            }
            else //正确
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString() + "\r\n";
                msg.msg += GetDateStr(frame.Data.Skip(1).Take(8).ToArray());
                
            }



            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0xB2：设置休眠唤醒方式
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSleepLock(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0xB3：设置心跳包休眠间隔
        /// </summary>
        /// <param name="frame"></param>
        private void RecvHeartBeats(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            // 0x01 means the interval was accepted; any other value is reported as an error.
            if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["NetHeartbeatSuc"].ToString();
            }
            else 
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["NetHeartbeatErr"].ToString();
                msg.msgType = MsgType.Error;
            }
           


            SendToShowControl(msg);
        }

        /// <summary>
        /// 收到0xBB:查询绑定状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvBindingInfo(NBFrame frame)
        {
            NBFrameMsg msg = new NBFrameMsg
            {
                Data = frame,
                state = DataState.Send,
                timestamp = Function.Gettimestamp(),
            };

            // Unlike the other status replies, 0x00 here is a valid state (not bound). Only values
            // above 0x01 count as unknown.
            if (frame.Data[0] == 0x00) //未绑定
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ModuleNotBinding"].ToString();

            }
            else if (frame.Data[0] == 0x01) //已绑定 绑定成功
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ModuleBinding"].ToString();
            }
            else//未知状态
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ModuleBindingUnknown"].ToString();
                msg.msgType = MsgType.Error;
            }


            SendToShowControl(msg);
        }


        #region 超级帧测试 发送方法
        /// <summary>
        /// These senders only transmit the request. Any answer the module sends comes back through
        /// DataRecieved and is handled by the Recv method for the same command.
        /// </summary>
        public void ResetModule()
        {
            BaseRsp res;
            PortSever.SendData(0x03, (byte[])null, out res, portVer);
        }

        public void GetLocalTime()
        {
            BaseRsp res;
            PortSever.SendData(0x06, (byte[])null, out res, portVer);
        }

        public void GetGreenTime()
        {
            BaseRsp res;
            PortSever.SendData(0x10, (byte[])null, out res, portVer);
        }
        /// <summary>
        /// 0x0B： 查询信号强度
        /// </summary>
        public void QueryNetStrength()
        {
            BaseRsp res;
            PortSever.SendData(0x0B, (byte[])null, out res, portVer);
        }

        /// <summary>
        /// 0xBB: 查询模块绑定状态
        /// </summary>
        public void QueryBindingStatus()
        {
            BaseRsp res;
            PortSever.SendData(0xBB, (byte[])null, out res, portVer);
        }

        /// <summary>
        /// 0xB2： 设置模块休眠工作方式
        /// </summary>
        public void SetSleepLock()
        {
             
            BaseRsp res;
            // The payload is the single byte cast from the Key of the selected sleep mode.
            PortSever.SendData(0xb2, (byte)DataModel.SleepLock.Key, out res, portVer);
        }

        /// <summary>
        /// 0xB3： 心跳包发送时间间隔
        /// </summary>
        public void SetHeartbeatInterval()
        {
            // Empty input is rejected with a user message before anything is sent.
            if (string.IsNullOrEmpty(DataModel.HeartbeatInterval))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["HeartbeatIntervalNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Text that fails the IsNumber check is also rejected with its own message, so
            // int.Parse below only sees text that passed both checks.
            if (!DataModel.HeartbeatInterval.IsNumber())
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["HeartbeatIntervalErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            BaseRsp res;
            // The interval text is parsed as an int and turned into bytes by Function.Int32toByte
            // before sending on 0xB3.
            PortSever.SendData(0xb3,Function.Int32toByte(int.Parse(DataModel.HeartbeatInterval)), out res, portVer);
        }

        #endregion

        #region 命令类发送
        /// <summary>
        /// 合并数据区 并发送数据
        /// </summary>
        /// <param name="data">发送的数据 含协议头 可以是dp帧对象 也可以是字节数组</param>
        /// <returns></returns>
        public bool ReportCmd(object data, DpDataType dType,int tType, string devId)
        {
            // Normal data goes out as the 0x05 real-time report, and every other DpDataType goes
            // out as the 0x08 history report. The method returns the result of SendData.
            byte cmd = dType == DpDataType.Normal? (byte)0x05: (byte)0x08;
            // A DPCmdInfo contributes its DpCmdBytes and is also handed to SendData as an extra
            // argument. Any other value is cast to byte[].
            if (data is DPCmdInfo)
            {
                DPCmdInfo dpInfo = data as DPCmdInfo;
                BaseRsp res;
                return PortSever.SendData(cmd, GetReportByte(dpInfo.DpCmdBytes, dType), out res, portVer, dpInfo);
            }
            else
            {
                BaseRsp res;
                // A value that is not a byte array becomes null through the as cast. For Normal
                // data that null is passed on as the payload; for other types AddRange in
                // GetReportByte throws ArgumentNullException.
                return PortSever.SendData(cmd, GetReportByte(data as byte[], dType), out res, portVer);
            }
        }
        #endregion

        /// <summary>
        /// For Normal data it returns the input array itself. Otherwise it builds a new array with
        /// seven 0x00 bytes in front, so a 4-byte data point payload becomes 11 bytes.
        /// </summary>
        private byte[] GetReportByte(byte[] bytes, DpDataType dType)
        {
            if (dType == DpDataType.Normal)
            {
                return bytes;
            }
            else
            {
                List<byte> bs = new List<byte>();
                for (int i = 0; i < 7; i++)//追加7个字节 0x00
                {
                    bs.Add(0x00);
                }
                bs.AddRange(bytes);
                return bs.ToArray();
            }
        }
    }
}
