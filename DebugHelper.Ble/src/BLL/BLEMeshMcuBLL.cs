/*
 * Acts as the MCU end of a serial link to a Bluetooth mesh module. Frames that match the 0x55 0xAA
 * header and the current version byte reach DataRecieved, are logged as hex and are routed by
 * their command byte in DataAnalysis to one handler per command. Each handler posts a BLEFrameMsg
 * to the display through SendToShowControl, and most also answer through PortSever.SendData with
 * the same version byte. portVer and framePattern are shared state set by the constructor or
 * SetFramePattern, so SetFramePattern must run before Start for a new version to be matched.
 * isFirstStart, set by Start, makes the first heartbeat reply differ from later ones.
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
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.Ble.BLL
{
    public class BLEMeshMcuBLL : BLEBaseBLL
    {
        /// <summary>
        /// Supplies ProVer for the product info reply; RecvQryPrdInfo reads it without a null
        /// check, so it must be set before a 0x01 frame arrives.
        /// </summary>
        public BLEMeshMcuModel DataModel;
        /// <summary>
        /// Carries every reply; Start registers nothing while this is null or its connection is not
        /// open.
        /// </summary>
        public BLESever PortSever;

        /// <summary>
        /// Only Header and Version are filled in; this object is handed to the frame handler as the
        /// pattern for incoming frames when Start runs.
        /// </summary>
        private BLEDoorLockFrame framePattern = null;
        DataPointBLL dataPointBLL = new DataPointBLL();

        public BLEMeshMcuBLL()
        {
            // Version byte 0x00 is used both for matching and for every reply until
            // SetFramePattern replaces it.
            portVer = new byte[] { 0x00 };
            framePattern = new BLEDoorLockFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = portVer
            };
        }

        /// <summary>
        /// 设置数据解析体
        /// </summary>
        public void SetFramePattern(string ver)
        {
            // ver must be decimal text, since int.Parse throws otherwise; for example "3" gives
            // the version byte 0x03.
            portVer = new[] { (byte)int.Parse(ver) };

            // A new pattern object is built rather than the old one being changed, so a handler
            // already registered by Start keeps the earlier pattern.
            framePattern = new BLEDoorLockFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = portVer
            };
        }

        public void Start()
        {
            if (PortSever != null && PortSever.ConnectEntity.IsOpen == true)
            {
                // Resetting isFirstStart here makes the next heartbeat after each Start reply with
                // 0.
                PortSever.FrameHandler.RegisterFrameReceivedHandler<BLEDoorLockFrame>(framePattern, DataRecieved);
                isFirstStart = true;
            }
        }
        public void Stop()
        {
            // Only asks, through the messenger, for the port named SerialPortName to be closed;
            // the frame handler registration is left as it is.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 串口数据处理
        /// </summary>
        void DataRecieved(object sender, BLEDoorLockFrame frame)
        {
            // Exceptions from any handler, such as a missing resource key or an empty Data array,
            // are logged and shown here instead of reaching the frame handler.
            try
            {
                // The selected fields are turned back into bytes only for the hex log line below;
                // the handlers work on the frame object itself.
                byte[] bytes = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Header |
                                                                         FrameFieldType.Version |
                                                                         FrameFieldType.Cmd |
                                                                         FrameFieldType.Len).ToArray();
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-接收的串口数据为：{Function.ByteToHexStr(bytes)}");

                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}-接收串口数据异常：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 数据解析
        /// </summary>
        void DataAnalysis(BLEDoorLockFrame frame)
        {
            // Only the first CMD byte picks the handler; unlisted commands such as 0x02 or 0x05 go
            // to DefaultSend.
            switch (frame.CMD[0])
            {
                #region 通用指令
                case 0x00:
                    RecvHeartbeat(frame);
                    break;
                //查询产品信息
                case 0x01:
                    RecvQryPrdInfo(frame);
                    break;
                //查询蓝牙工作状态
                case 0x03:
                    RecvModuleWorkStatus(frame);
                    break;
                //重置蓝牙模块
                case 0x04:
                    RecvResetModule(frame);
                    break;
                #endregion

                #region DOWN指令
                //下发DP指令
                case 0x06:
                    RecvCmdDown(frame);
                    break;
                //状态上报
                case 0x08:
                    RecvQueryStatus(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.Ble);
                    break;
                    #endregion
            }
        }

        /// <summary>
        /// 蓝牙重置Wi-Fi心跳包
        /// </summary>
        /// <param name="frame"></param>
        void RecvHeartbeat(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["BLE_Beats"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(msg);

            // Reply payload is 0 for the first heartbeat after Start and 1 afterwards: Start, beat
            // gives 0x00, the next beat gives 0x01.
            int type;
            if (isFirstStart)
            {
                type = 0;
                isFirstStart = false;
            }
            else
            {
                type = 1;
            }

            // The reply reuses command 0x00; the returned rsp is not used.
            PortSever.SendData<byte, BaseRsp>(0x00, (byte)type, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        void RecvQryPrdInfo(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["Message4"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            SendToShowControl(msg);

            // Payload is the Pro_Key bytes followed directly by the ProVer bytes, with no
            // separator, both in the system default encoding.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(Encoding.Default.GetBytes(DataPointInfo.Pro_Key));
            bytes.AddRange(Encoding.Default.GetBytes(DataModel.ProVer));

            PortSever.SendData<byte[], BaseRsp>(0x01, bytes.ToArray(), out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 查询模块工作状态
        /// </summary>
        void RecvModuleWorkStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
            };
            // Data[0] of 0x00 shows unbound and 0x02 shows bound and connected; any other value,
            // 0x01 included, is shown as unknown and flagged as an error.
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["BLE_Unbound"].ToString();
            }
            else if (frame.Data[0] == 0x02)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["BLE_BindedConnected"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);

            // Answers 0x03 with no payload, which SendData sends with a zero length field.
            PortSever.SendData<byte[], BaseRsp>(0x03, null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 重置模块
        /// </summary>
        void RecvResetModule(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
            };
            // The reset request is only shown; no reply is sent from here.
            SendToShowControl(msg);
        }

        /// <summary>
        /// 蓝牙主机通过Wi-Fi模组透传DP指令
        /// </summary>
        /// <param name="frame"></param>
        void RecvCmdDown(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };

            bool flag = true;
            // flag starts true, and GetDpShowText can set it to false, which marks the whole
            // message as an error.
            string dpStr = dataPointBLL.GetDpShowText(frame.Data, DataPointInfo, ref flag);
            msg.msg += "\r\n" + dpStr;
            if (flag == false)
            {
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);

            //回应
            PortSever.SendData<byte[], BaseRsp>(0x07, frame.Data, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 状态上报处理
        /// </summary>
        void RecvQueryStatus(BLEDoorLockFrame frame)
        {
            BLEFrameMsg msg = new BLEFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString()
            };
            SendToShowControl(msg);

            // Runs on a worker thread so the receive callback returns at once; each obj-type DP
            // not marked down-only is then sent as its own 0x07 frame, one after another, each
            // waiting in SendData.
            Task.Run(() =>
            {
                //发送状态数据
                if (DataPointInfo != null && DataPointInfo.Dp_Data != null && DataPointInfo.Dp_Data.Count > 0)
                {
                    DataPointInfo.Dp_Data.ForEach((DataItem) =>
                    {
                        if (DataItem.Type == "obj" && DataItem.Mode != CommonPara.DpOnlyDown)
                        {
                            // A null value means the DP has no data to report; it is logged by id
                            // and name and skipped.
                            byte[] dpData = dataPointBLL.GetObjDpValue(DataItem);
                            if (dpData != null)
                            {
                                PortSever.SendData<byte[], BaseRsp>(0x07, dpData, out BaseRsp rsp, portVer);
                            }
                            else
                            {
                                CommonPara.Log.Info(string.Format(CommonPara.DebugMcuName + "-状态上报时，DP数据为空，dp_id：{0},dp_name：{1}", DataItem.Id, DataItem.Name));
                            }
                        }
                    });
                }
            });
        }

        //重置模块
        public void ResetModule()
        {
            // Asks the module to reset with command 0x04 and an empty payload.
            PortSever.SendData<byte[], BaseRsp>(0x04, null, out BaseRsp rsp, portVer);
        }

        /// <summary>
        /// 上报DP指令
        /// </summary>
        public bool ReportCmd(object data, DpDataType dType, int tType, string devId)
        {
            // A DPCmdInfo sends its DpCmdBytes and passes itself on so SendData can show the DP
            // details; any other object is sent as byte[], and one that is not a byte[] becomes a
            // null payload. The result is true only when a reply frame arrived.
            if (data is DPCmdInfo)
            {
                DPCmdInfo cmdInfo = data as DPCmdInfo;
                return PortSever.SendData<byte[], BaseRsp>(0x07, cmdInfo.DpCmdBytes, out BaseRsp cmdRsp, portVer, cmdInfo);
            }
            return PortSever.SendData<byte[], BaseRsp>(0x07, data as byte[], out BaseRsp rsp, portVer);
        }
    }
}
