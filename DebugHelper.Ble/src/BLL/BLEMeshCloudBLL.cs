/*
 * Runs a serial debugging session with a BLE mesh module, using frames that start with 0x55 0xAA
 * and carry a one-byte version. Start registers a frame handler and a log listener on the shared
 * BLESever, starts a 10-second heartbeat and asks for product info. Each received frame is routed
 * by its first command byte to a handler that builds a display message and sometimes sends a
 * reply. The first heartbeat reply after Start triggers a status query, and a product-info reply
 * triggers sending the working status. Stop halts both timers and asks, through the messenger, for
 * the serial port to be closed.
 */
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Text;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Ble.BLL
{
    public class BLEMeshCloudBLL : BLEBaseBLL
    {
        public BLEMeshCloudModel DataModel;
        public BLESever PortSever;
        private ProtocolCheck protocolCheck = new ProtocolCheck();
        /// <summary>
        /// Template passed to the frame handler so that it can pick out incoming frames with this
        /// header and version.
        /// </summary>
        private BLEDoorLockFrame framePattern;
        private DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// While true, the next heartbeat received sends one status query. It is cleared after that
        /// query and by Stop, and set again by Start.
        /// </summary>
        private bool isSendStatus = true;

        public BLEMeshCloudBLL()
        {
            this.debugHelperType = DebugHelperType.Ble;
            // A new one-byte array is zero, so version 0 is used until SetFramePattern is called.
            portVer = new byte[1];
            framePattern = new BLEDoorLockFrame() { Header = new byte[] { 0x55, 0xAA }, Version = this.portVer };
        }


        /// <summary>
        /// Parses ver as a decimal integer and casts it to one byte, so "3" gives 0x03; non-numeric
        /// text makes int.Parse throw. The new pattern takes effect only when Start registers it
        /// again.
        /// </summary>
        public void SetFramePattern(string ver)
        {
            portVer = new byte[] { (byte)int.Parse(ver) };
            framePattern = new BLEDoorLockFrame() { Header = new byte[] { 0x55, 0xAA }, Version = this.portVer };
        }

        public void Start()
        {
            // Does nothing unless a server is set and its connection is open.
            if (PortSever != null && PortSever.ConnectEntity.IsOpen)
            {
                StartCheckProInfoTimer(DataModel);
                PortSever.FrameHandler.RegisterFrameReceivedHandler<BLEDoorLockFrame>(framePattern, DataRecieved);
                // Removing the handler before adding it keeps repeated Start calls from
                // subscribing RecvServerLog more than once.
                PortSever.ServerLogEvent -= RecvServerLog;
                PortSever.ServerLogEvent +=RecvServerLog;
                // The timer is created once and reused across Stop and Start cycles.
                if (heartbeatTimer == null)
                {
                    heartbeatTimer = new System.Windows.Threading.DispatcherTimer();
                    heartbeatTimer.Tick += HeartbeatTimerTick;
                    heartbeatTimer.Interval = new TimeSpan(0, 0, 10);
                }
                // Sends one heartbeat at once instead of waiting for the first 10-second tick.
                HeartbeatTimerTick(null, null);
                heartbeatTimer.Start();
                isSendStatus = true;
                QueryProInfo();
            }
        }

        public void Stop()
        {
            StopCheckProdInfoTimer();
            heartbeatTimer?.Stop();
            isSendStatus = false;
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }
        
        private void RecvServerLog(object sender, ComLogInfo log)
        {
            // Only received traffic is checked for protocol errors.
            if (log.OpType != OperateType.Receive)
            {
                return;
            }
            // Each error string returned for the received bytes and current version becomes its
            // own error message; a null result shows nothing.
            protocolCheck.GetErrorData(log.Data, portVer[0], false)?.ForEach(p => {
                BLEFrameMsg msg = new BLEFrameMsg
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
        /// Exceptions from decoding or from the command handlers are logged and shown to the user,
        /// so they do not reach the frame handler.
        /// </summary>
        private void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            try
            {
                // Rebuilds the frame's bytes, including header, length and checksum, only to log
                // them as hex.
                var Bdata = frame.ConvertFrameToBytes(FrameFieldType.Header | FrameFieldType.Len | FrameFieldType.CheckSum).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" +
                                    Function.ByteToHexStr(Bdata));
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        private void DataAnalysis(BLEDoorLockFrame frame)
        {
            // Commands without a case here, such as 0x02, go to DefaultSend.
            switch (frame.CMD[0])
            {
                case 0x00:
                    RecvHeartbeat(frame);
                    break;
                case 0x01:
                    RecvQryPrdInfo(frame);
                    break;
                case 0x03:
                    RecvWorkStatus(frame);
                    break;
                case 0x04:
                    RecvResetModule(frame);
                    break;
                case 0x07:
                    RecvReportStatus(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.Ble);
                    break;
            }
        }

        private void RecvHeartbeat(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(msg);
            // Only the first heartbeat after Start triggers QueryStatus.
            if (isSendStatus)
            {
                QueryStatus();
                isSendStatus = false;
            }
        }

        private void RecvQryPrdInfo(BLEDoorLockFrame frame)
        {
            OpenFunction(DataModel);
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // The first 8 data bytes are read as the PID and the rest as the version, using the
            // system default encoding. With fewer than 8 bytes, the PID gets what is there and the
            // version is empty.
            string pid = Encoding.Default.GetString(frame.Data.Take(8).ToArray());
            string version = Encoding.Default.GetString(frame.Data.Skip(8).Take(frame.Data.Length - 8).ToArray());
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString() + " PID:" + pid + ",Version:" + version;
            SendToShowControl(msg);
            // Answers the product-info reply by sending the selected working status.
            SendWorkStatus();
        }

        private void RecvWorkStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(msg);
        }

        private void RecvResetModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(msg);
            // Sends command 0x04 back with no payload as the reply to the reset.
            PortSever.SendData<byte[], BaseRsp>(0x04, null,out _, portVer);
        }
        
        private void RecvReportStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            bool tag = false;
            // GetDpShowText sets tag through ref; if it stays false, the message is shown as an
            // error.
            string mes = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref tag);
            msg.msg += "\r\n" + mes + "\r\n";
            if (!tag)
            {
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);
        }

        private void HeartbeatTimerTick(object sender, EventArgs e)
        {
            PortSever.SendData<byte[], BaseRsp>(0x00, null,out _, portVer);
        }
        
        public void QueryProInfo()
        {
            PortSever.SendData<byte[], BaseRsp>(0x01, null, out _, portVer);
        }

        public void SendWorkStatus()
        {
            // The working status key is cast to int and then to a single byte, which is sent as
            // the only payload byte.
            PortSever.SendData<byte, BaseRsp>(0x03, (byte)(int)DataModel.WorkStatus.Key, out _, portVer);
        }

        public void QueryStatus()
        {
            // Command 0x08 with no payload asks the module for its current status.
            PortSever.SendData<byte[], BaseRsp>(0x08, null, out _, portVer);
        }

        /// <summary>
        /// A DPCmdInfo sends its command bytes and is also passed to SendData. Any other object is
        /// sent as byte[], so a non-array becomes a null payload. The method returns what SendData
        /// returns.
        /// </summary>
        public bool SendDpInfo(object obj, string devId)
        {
            if (obj is DPCmdInfo dp)
            {
                return PortSever.SendData<byte[], BaseRsp>(0x06, dp.DpCmdBytes, out _, portVer,dp);               
            }
            else
            {
                return PortSever.SendData<byte[], BaseRsp>(0x06, obj as byte[], out _, portVer);
            }
        }
    }
}
