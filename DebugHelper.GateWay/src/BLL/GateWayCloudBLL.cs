/*
 * Runs a gateway debugging session over a serial port. It listens for incoming gateway frames on
 * PortSever, decodes each one by its command byte, shows a text summary through SendToShowControl,
 * and answers the frames that need a reply with PortSever.SendData. Start needs an open PortSever
 * and an assigned DataModel; it starts the info timer, hooks the frame and log handlers and asks
 * for product info, and the first product-info reply then sends the network status once. Frames
 * that need a decision from elsewhere go out on Messenger under the public ...MsgId tokens, and
 * the public Sen...Result methods send the later answers. Firmware transfer state (otaFileBytes,
 * everyTransLen, fileOffset) is shared by the MCU and sub-device upgrade paths, which each move
 * forward one packet per acknowledgement.
 */
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.CommunicationService;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.GateWay.Model;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.GateWay.BLL
{
    /// <summary>
    /// 网关串口的相关操作处理类
    /// </summary>
    public class GateWayCloudBLL : BaseDataBLL
    {
        /// <summary>
        /// Serial service used for every send and for frame and log registration. Start does
        /// nothing while it is null or its connection is closed, but the handlers and public
        /// methods call it directly without a null check.
        /// </summary>
        public GateWaySever PortSever;                                                              //串口服务相关操作类
        /// <summary>
        /// Bound UI state that replies are built from: network status, test result, RSSI, memory
        /// size, sub-device list, upgrade file paths and the current sub-device ID. It must be
        /// assigned before Start or before any frame arrives, because handlers read it without null
        /// checks.
        /// </summary>
        public GateWayCloudModel DataModel;                                                        //界面和模块绑定的数据
        /// <summary>
        /// Scans the raw received bytes for protocol errors in RecvServerLog, separately from the
        /// frame decoding in DataAnalysis.
        /// </summary>
        readonly ProtocolCheck protocolCheck = new ProtocolCheck();
        /// <summary>
        /// Turns the DP part of a status report into display text for RecvReportStatus and
        /// RecvReportRecordDp, and also reports whether a DP was ignored.
        /// </summary>
        readonly DataPointBLL dataPointBLL = new DataPointBLL();
        /// <summary>
        /// Header pattern registered with the frame handler in Start. The constructor sets its
        /// Version to the same array object as portVer, while SetFramePattern replaces it with a
        /// pattern that has only the header.
        /// </summary>
        GateWayFrame framePattern;

        /// <summary>
        /// Messenger tokens assigned by the owner of this object. Each handler below that forwards
        /// a decoded payload sends it under one of these strings, so a listener must register with
        /// the same string to receive it.
        /// </summary>
        public string AddSubDevMsgId;
        public string DelSubDevMsgId;
        public string AddGroupSubDevMsgId;
        public string DelGroupSubDevMsgId;
        public string UpdateHeartbeatMsgId;
        public string BatchAddSubDevMsgId;
        public string RestoreFactorySettingsMsgId;
        public string LocalDelSubDevMsgId;
        public string UpdateSubDevVerMsgId;
        public string QuerySubDevListMsgId;
        public string UpdateSubDevNetStatusMsgId;
        /// <summary>
        /// IDs collected by DelSubDev for the latest deletion batch. RecvDelSubDev forwards this
        /// same list object on DelSubDevMsgId, so the list holds whatever the last DelSubDev call
        /// has added.
        /// </summary>
        List<string> delSubDevList = new List<string>();

        /// <summary>
        /// Compared with the version byte of every received frame. When the two are equal,
        /// DataAnalysis hands every command except 0x01 to DefaultSend, and RecvQryPrdInfo adds the
        /// PID to its text. The value is also passed together with 1 to the error scan in
        /// RecvServerLog.
        /// </summary>
        byte otherCmd = 1;          //ver 03 2.0.4 新增
        /// <summary>
        /// Packet size in bytes, chosen from the size code in the latest upgrade-start reply
        /// (0→256, 1→512, 2→1024, 3→128). It keeps its previous value when the code is unknown.
        /// </summary>
        int everyTransLen;
        /// <summary>
        /// Byte offset of the packet sent most recently in the current transfer. It is reset to 0
        /// when a transfer starts and grows by everyTransLen with each transfer acknowledgement.
        /// </summary>
        int fileOffset;

        /// <summary>
        /// Builds the default pattern with header 55 AA and a one-byte version array of value 0.
        /// Because Version and portVer are the same array, writing into portVer's element also
        /// changes the pattern; assigning a new array to portVer does not.
        /// </summary>
        public GateWayCloudBLL ()
        {
            debugHelperType = DebugHelperType.Gateway;
            portVer = new byte[1];
            framePattern = new GateWayFrame
            {
                Header = new byte[2] { 0x55, 0xAA },
                Version = portVer
            };
        }

        /// <summary>
        /// 主动获取模组信息的时候才设置这个方法，对方会根据版本来返回数据
        /// </summary>
        /// <param name="ver"></param>
        public void SetFramePattern (string ver)
        {
            // int.Parse throws FormatException on text that is not a number. In the default
            // unchecked context the byte cast keeps only the low eight bits, so "3" gives 3 and
            // "259" gives 3 as well.
            portVer = new byte[1] { (byte)int.Parse(ver) };
            // The new pattern has only the header. It takes effect only if SetFramePattern runs
            // before Start, because Start is where framePattern is registered.
            framePattern = new GateWayFrame
            {
                Header = new byte[2] { 0x55, 0xAA },
            };
        }

        public void Start ()
        {
            // With no serial service or a closed port, nothing is started: no timer, no frame
            // handler and no first query.
            if (PortSever == null || !PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            //1.启动检测模组信息的定时器，放在这儿是为了最后启动
            StartCheckProInfoTimer(DataModel);                                      

            //2、注册帧监听
            PortSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);//开始监听
            //增加记录通讯记录的接口
            PortSever.ServerLogEvent -= RecvServerLog;
            // Removing the handler first keeps repeated Start calls from subscribing RecvServerLog
            // more than once. Without it, each detected error would be shown once per
            // subscription.
            PortSever.ServerLogEvent += RecvServerLog;

            //3.第一次启动需要模组上报信息
            isFirstStart = true;
            // Short pause after the listener is registered and before the first product-info
            // query. The isFirstStart flag set just above makes the first reply also send the
            // network status once.
            Thread.Sleep(10);
            QueryProInfo();
        }

        public void Stop ()
        {
            StopCheckProdInfoTimer();

            // The port is not closed here. Its name is sent on Messenger under CloseSerialPort, so
            // whoever owns the port must act on that message.
            Messenger.Default.Send(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 服务端发送日志信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="log"></param>
        private void RecvServerLog (object sender, ComLogInfo log)
        {
            // 发送日志
            if (log.OpType != OperateType.Receive)
            {
                // Only received bytes are scanned; outgoing traffic is ignored.
                return;
            }

            // GetErrorDataEx gets the raw bytes, the current version byte, false, and a list
            // holding one byte pair. It returns one text per problem found, or null.
            List<string> errList = protocolCheck.GetErrorDataEx(log.Data, portVer[0], false, new List<byte[]>
            {
                new byte[]{1,otherCmd}
            });
            // The null-conditional call means a null result shows nothing. Otherwise each problem
            // text becomes its own error entry, placed under the MCU report error text.
            errList?.ForEach(p =>
            {
                GateWayFrameMsg frameMsg = new GateWayFrameMsg()
                {
                    Data = null,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error,
                    msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n" + p
                };
                SendToShowControl(frameMsg);
            });
        }

        /// <summary>
        /// 处理接收到的数据
        /// </summary>
        private void DataRecieved (object sender, GateWayFrame frame)
        {
            // Every handler runs inside this try. An exception from any of them is logged and
            // shown as a general message instead of leaving the frame callback: for example a
            // payload too short for the positions it indexes, invalid JSON, or a failing send.
            try
            {
                //回复数据转化为byte
                byte[] value = CommunicationHelper.ConvertFrameToBytes(frame, (FrameFieldType)15).ToArray();
                // Logs the frame, turned back into bytes, in hex before decoding starts. The raw
                // frame is therefore recorded even when decoding later throws.
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(value));

                //处理接收到的数据  
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-接收串口数据异常：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 串口返回数据解析
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis (GateWayFrame frame)
        {
            //ver:03下且CMD不为0x01
            if (frame.Version[0] == otherCmd && frame.CMD[0] != 0x01)
            {
                // A frame whose version byte equals otherCmd skips the switch unless its command
                // is 0x01, which still goes to RecvQryPrdInfo.
                DefaultSend(frame, DebugHelperType.Gateway);
                return;
            }

            // Dispatch on the command byte. Commands without a case, such as 0x0B, 0x0C, 0x18 or
            // 0x29, fall to DefaultSend in the same way as the otherCmd frames above.
            switch (frame.CMD[0])
            {
                case 0x01:  //应答产测命令
                    RecvQryPrdInfo(frame);
                    break;
                case 0x02:  //应答查询工作模式
                    RecvQryWorkMode(frame);
                    break;
                case 0x03:  //应答上报网关配网状态
                    RecvReportDevNetStatus(frame);
                    break;
                case 0x04:  //应答重置WIFI
                    RecvResetWifi(frame);
                    break;
                case 0x05:  //应答网关状态切换
                    RecvSetMode(frame);
                    break;
                case 0x06:  //应答通知开启子设备配网
                    RecvCanAddSubDev(frame);
                    break;
                case 0x07:  //应答通知关闭子设备配网
                    RecvForbidAddSubDev(frame);
                    break;
                case 0x08:  //应答子设备加网成功
                    RecvAddSubDev(frame);
                    break;
                case 0x09:  //应答请求删除子设备
                    RecvDelSubDev(frame);
                    break;
                case 0x0A:  //收到心跳
                    RecvCheckHeartbeat(frame);
                    break;
                case 0x0D:  //收到子设备状态上报
                    RecvReportStatus(frame);
                    break;
                case 0x0E:  //应答将子设备添加到某群组
                    RecvGroupAddDev(frame);
                    break;
                case 0x0F:  //应答将子设备从群组中移除
                    RecvGroupDelDev(frame);
                    break;
                case 0x10:  //单向获取绿色时间
                    RecvGreenTime(frame);
                    break;
                case 0x11:  //单向获取本地时间
                    RecvLocalTime(frame);
                    break;
                case 0x12:  //应答批量添加子设备
                    RecvBatchAddSubDev(frame);
                    break;
                case 0x13:  //应答批量添加子设备的结果
                    RecvAddSubDevResult(frame);
                    break;
                case 0x14:  //应答控制群组
                    RecvControlGroup(frame);
                    break;
                case 0x15:  //应答功能测试
                    RecvFuncTest(frame);
                    break;
                case 0x16:  //单向获取配网状态
                    RecvGetWifiStatus(frame);
                    break;
                case 0x17:  //应答恢复出厂设置
                    RecvRestoreFactorySettings(frame);
                    break;
                case 0x19:  //应答从本地删除子设备
                    RecvLocalDelSubDev(frame);
                    break;
                case 0x1A:  //应答查询可添加/删除子设备的状态
                    RecvCanAddOrDelSubDev(frame);
                    break;
                case 0x1B:  //单向上报模块总内存
                    RecvGetModuleMemory(frame);
                    break;
                case 0x1C:  //应答上报已添加的子设备列表
                    RecvQuerySubDevList(frame);
                    break;
                case 0x1D:  //应答MCU发起升级
                    RecvMcuUpgrade(frame);
                    break;
                case 0x1E:  //应答传输MCU文件
                    RecvTransMcuFile(frame);
                    break;
                case 0x1F:  //应答子设备发起升级
                    RecvSubDevUpgrade(frame);
                    break;
                case 0x20:  //应答传输子设备升级文件
                    RecvTransSubFile(frame);
                    break;
                case 0x21:  //收到子设备版本
                    RecvQrySubDevVer(frame);
                    break;
                case 0x22:  //控制子设备组
                    RecvControlSubIdGroup(frame);
                    break;
                case 0x23:  //串口透传配网信息
                    RecvPortConfNet(frame);
                    break;
                case 0x24:  //网关应答串口配网信息
                    RecvSendBroadcastPackage(frame);
                    break;
                case 0x25:  //设备向网关发送配网信息
                    RecvSendNetConfInfo(frame);
                    break;
                case 0x26:  //网关上传设备的配网信息
                    RecvReportNetConfInfo(frame);
                    break;
                case 0x27:  //模块通知模块连接状态
                    RecvMcuConnectStatus(frame);
                    break;
                case 0x28:  //局域网内部设备请求模块断开连接
                    RecvActiveDisconnect(frame);
                    break;
                case 0x2A:  //应答更新子设备网络状态
                    RecvUpdateNetStatus(frame);
                    break;
                case 0x2B:  //收到获取MAC
                    RecvGetMac(frame);
                    break;
                case 0x2C:  //收到上报带时间的DP点数据
                    RecvReportRecordDp(frame);
                    break;               
                case 0x80:  //收到查询网络信息
                    RecvGetNetInfo(frame);
                    break;
                case 0x81:  //应答申请网络节点
                    RecvApplyNode(frame);
                    break;
                case 0x82:  //应答SigMesh设备同步
                    RecvSyncSigMeshDev(frame);
                    break;
                case 0x83:  //应答添加SigMesh设备
                    RecvAddSigMeshDev(frame);
                    break;
                case 0x84:  //应答查询NodeId
                    RecvGetNodeId(frame);
                    break;
                case 0x85:  //应答查询DevKey
                    RecvGetDevKey(frame);
                    break;
                case 0x86:  //应答清除SubId的特定信息
                    RecvCleanSubDevInfo(frame);
                    break;
                case 0x87:  //获取Local ID
                    RecvGetLocalId(frame);
                    break;
                case 0x88:  //更新组播地址
                    RecvUpdateGroupAddress(frame);
                    break;
                case 0xA0:  //应答SubDevInfo更新
                    RecvSyncSubDev(frame);
                    break;
                default:
                    DefaultSend(frame, DebugHelperType.Gateway);
                    break;
            }
        }

        /// <summary>
        /// 收到产测命令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryPrdInfo (GateWayFrame frame)
        {
            //打开按钮
            OpenFunction(DataModel);

            // Each handler starts from the same display record: the received frame, the Receive
            // direction and the current timestamp. The text and type are filled in afterwards, and
            // an unset type counts as not an error in the checks below.
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            GatewayPrdInfo prdInfo = JsonConvert.DeserializeObject<GatewayPrdInfo>(Encoding.Default.GetString(frame.Data));

            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message19"].ToString();
            // A payload of JSON null gives a null object, and only the error line is shown.
            // Invalid JSON throws inside DeserializeObject and ends in the catch of DataRecieved,
            // after OpenFunction has already run.
            if (prdInfo == null)
            {
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
               
                return;
            }

            //转化为模式
            dataFrame.msg += "\r\n";
            dataFrame.msg += "MCU_Version: V" + prdInfo.Ver + ", ";
            dataFrame.msg += "Mode: " + GetNetConfMode(prdInfo.Mode) + ", ";
            dataFrame.msg += "Sub_Dev_Type: " + GetSubDevType(prdInfo.SubType);
            // The PID is listed only for frames whose version byte equals otherCmd.
            if (frame.Version[0] == otherCmd)
            {
                dataFrame.msg += ", PID: " + prdInfo.Pid;
            }
            dataFrame.msg += "\r\n" + GetCapability(prdInfo.Capability);
            SendToShowControl(dataFrame);

            // Runs once per Start. The first product-info reply after Start reports the network
            // status; later replies, such as the one asked for after a finished MCU transfer, do
            // not.
            if (isFirstStart)
            {
                SendDevNetStatus();
                isFirstStart = false;
            }
        }

        /// <summary>
        /// 收到查询工作模式指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQryWorkMode (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // An empty or missing payload is shown as one mode. Any payload at all is read as four
            // bytes in the other branch.
            if (frame.Data == null || frame.Data.Length == 0)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["WifiModeCo"].ToString();
            }
            else
            {
                // Bytes 0–1 are the LED port and pin, and bytes 2–3 are the reset port and pin.
                // For example, 01 05 02 07 shows "LED: PB_5, Reset: PC_7". A payload of one to
                // three bytes throws IndexOutOfRangeException.
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["WifiModeSf"].ToString() +
                              ", LED: P" + GetPortStr(frame.Data[0]) + "_" + frame.Data[1].ToString("d") +
                              ", Reset: P" + GetPortStr(frame.Data[2]) + "_" + frame.Data[3].ToString("d");
            }

            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 上报网关配网状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportDevNetStatus (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only; this command gets no reply.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 重置WIFI
        /// </summary>
        /// <param name="frame"></param>
        private void RecvResetWifi (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            //应答重置WIFI
            BaseRsp brsp;
            // Acknowledges first with an empty CMD_RESET_WIFI frame, then sends status byte 0x02
            // under CMD_RESTORE_FACTORY_SETTINGS. RecvSetMode sends the same pair after a valid
            // mode switch.
            PortSever.SendData((byte)GateWayGroup.CMD_RESET_WIFI, (byte[])null, out brsp, portVer);

            //发送状态
            PortSever.SendData((byte)GateWayGroup.CMD_RESTORE_FACTORY_SETTINGS, (byte)0x02, out brsp, portVer);
        }

        /// <summary>
        /// 设置网关状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSetMode (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // Mode codes 0 and 1 are the only accepted values. Any other value is shown as an
            // error, and neither the acknowledgement nor the status frame is sent. An empty
            // payload throws at Data[0].
            if (frame.Data[0] == 0)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["AtEzMode"].ToString();
            }
            else if (frame.Data[0] == 1)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["AtApMode"].ToString();
            }
            else
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_ConfModeErr"].ToString() + frame.Data[0].ToString("d");
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                return;
            }
            SendToShowControl(dataFrame);

            //应答网关状态切换
            BaseRsp brsp;
            // Reached only for a valid mode: the acknowledgement comes first, then the 0x02
            // status.
            PortSever.SendData((byte)GateWayGroup.CMD_SET_MODE, (byte[])null, out brsp, portVer);

            //发送状态
            PortSever.SendData((byte)GateWayGroup.CMD_RESTORE_FACTORY_SETTINGS, (byte)0x02, out brsp, portVer);
        }

        /// <summary>
        /// 允许子设备配网
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCanAddSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only; the module gets no answer to this command.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 关闭子设备配网
        /// </summary>
        /// <param name="frame"></param>
        private void RecvForbidAddSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only, like the open-joining reply above.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 子设备加网成功
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAddSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            // The payload text is decoded with Encoding.Default and forwarded on AddSubDevMsgId
            // without any check, so listeners can receive null. This handler sends no reply
            // itself; SenAddSubDevResult is the method that sends the add result.
            AddSubDevInfo devInfo = JsonConvert.DeserializeObject<AddSubDevInfo>(recvJson);

            Messenger.Default.Send(devInfo, AddSubDevMsgId);
        }

        /// <summary>
        /// 请求 子设备纯本地移除
        /// </summary>
        /// <param name="frame"></param>
        private void RecvDelSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            // Forwards the IDs recorded by the last DelSubDev call. Nothing is read from this
            // frame's payload.
            Messenger.Default.Send(delSubDevList, DelSubDevMsgId);
        }

        /// <summary>
        /// 收到心跳
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCheckHeartbeat (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            HeartbeatInfo heartbeatInfo = JsonConvert.DeserializeObject<HeartbeatInfo>(recvJson);
            // A non-empty SubId is required. Otherwise only an error line is shown, and nothing is
            // forwarded on UpdateHeartbeatMsgId.
            if (heartbeatInfo == null || string.IsNullOrEmpty(heartbeatInfo.SubId))
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                return;
            }

            //子设备ID
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            dataFrame.msg += "Sub_ID: " + heartbeatInfo?.SubId + ", Heartbeat_Time: " + heartbeatInfo?.HeartbeatTime;
            SendToShowControl(dataFrame);

            Messenger.Default.Send(heartbeatInfo, UpdateHeartbeatMsgId);
        }

        /// <summary>
        /// 上报子设备状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportStatus (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // Payload layout: byte 0 is the ID length n, bytes 1..n are the ID, and the rest is DP
            // data. For a 10-byte payload starting with 04, the ID is bytes 1–4 and the DP part is
            // the last 10 − 1 − 4 = 5 bytes.
            string subId = Encoding.Default.GetString(frame.Data.Skip(1).Take(frame.Data[0]).ToArray());
            dataFrame.msg += "Sub_ID: " + subId + "\r\n";

            DpModel dataPoint = null;
            bool isIgnoreDataPoint = false;
            // The ID "0000" selects the gateway's own DP definitions. Any other ID is looked up in
            // SubDevDpList, and an ID that is not listed gives null, so GetDpShowText gets no
            // definition.
            if (subId.Equals("0000"))
            {
                dataPoint = DataPointInfo;
            }
            else
            {
                dataPoint = DataModel.SubDevDpList.FirstOrDefault(p => p.SubId == subId)?.DataPoint;
            }

            // Skip and Take cut out the bytes after the ID. The ignore flag is filled in, but this
            // command sends no reply.
            dataFrame.msg += dataPointBLL.GetDpShowText(frame.Data.Skip(1 + frame.Data[0]).Take(frame.Data.Length - 1 - frame.Data[0]).ToArray(), dataPoint, ref isIgnoreDataPoint);

            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 应答将子设备添加到某群组
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGroupAddDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            // {"GroupId":"123456","IdList":["12345678","0000003FAN01","0000003FAN02"]}
            DevGroupInfo groupInfo = JsonConvert.DeserializeObject<DevGroupInfo>(recvJson);
            // The reply is accepted only when both lists exist, IdList is not empty and both lists
            // have the same length, because entry i of RetList is the result for entry i of
            // IdList.
            if (groupInfo == null || groupInfo.IdList == null || groupInfo.RetList == null || groupInfo.IdList.Count <= 0 || groupInfo.IdList.Count != groupInfo.RetList.Count)
            {
                dataFrame.msgType = MsgType.Error;
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_AddGroupDataErr"].ToString();
            }
            else
            {
                dataFrame.msg += "Group_ID: " + groupInfo.GroupId + "\r\n";
                for (int i = 0; i < groupInfo.IdList.Count; i++)
                {
                    dataFrame.msg += "Sub_ID: " + groupInfo.IdList[i] + "\r\n";
                    dataFrame.msg += "Result: " + GetGroupAddDevResult(groupInfo.RetList[i]) + "\r\n\r\n";
                }
            }

            SendToShowControl(dataFrame);

            // Listeners hear only about well-formed replies; an error reply is shown but not
            // forwarded.
            if (dataFrame.msgType != MsgType.Error)
            {
                Messenger.Default.Send(groupInfo, AddGroupSubDevMsgId);
            }
        }

        /// <summary>
        /// 应答将子设备从群组中移除
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGroupDelDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            // {"GroupId":"123456","IdList":["12345678","0000003FAN01","0000003FAN02"]}
            DevGroupInfo groupInfo = JsonConvert.DeserializeObject<DevGroupInfo>(recvJson);
            // Same validation and index pairing as RecvGroupAddDev, and the results use the same
            // text lookup. Each pair is separated by a single line break here.
            if (groupInfo == null || groupInfo.IdList == null || groupInfo.RetList == null || groupInfo.IdList.Count <= 0 || groupInfo.IdList.Count != groupInfo.RetList.Count)
            {
                dataFrame.msgType = MsgType.Error;
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_DelGroupDataErr"].ToString();
            }
            else
            {
                dataFrame.msg += "Group_ID: " + groupInfo.GroupId + "\r\n";
                for (int i = 0; i < groupInfo.IdList.Count; i++)
                {
                    dataFrame.msg += "Sub_ID: " + groupInfo.IdList[i] + "\r\n";
                    dataFrame.msg += "Result: " + GetGroupAddDevResult(groupInfo.RetList[i]) + "\r\n";
                }
            }

            SendToShowControl(dataFrame);

            if (dataFrame.msgType != MsgType.Error)
            {
                // As with adding, only a valid reply reaches DelGroupSubDevMsgId.
                Messenger.Default.Send(groupInfo, DelGroupSubDevMsgId);
            }
        }

        /// <summary>
        /// 获取绿色时间
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGreenTime (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            // The reply starts with 0x01, followed by the time bytes that GetTimeByte builds from
            // the current UTC time.
            List<byte> req = new List<byte>();
            req.Add(0x01);
            req.AddRange(GetTimeByte(DateTime.UtcNow));
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_GREEN_TIME, req.ToArray(), out brsp, portVer);
        }

        /// <summary>
        /// 获取本地时间
        /// </summary>
        /// <param name="frame"></param>
        private void RecvLocalTime (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            // Same reply shape as RecvGreenTime, but built with GetDateByte from local time
            // instead of UTC.
            List<byte> req = new List<byte>();
            req.Add(0x01);
            req.AddRange(GetDateByte(DateTime.Now));
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_LOCAL_TIME, req.ToArray(), out brsp, portVer);
        }

        /// <summary>
        /// 应答批量添加子设备
        /// </summary>
        /// <param name="frame"></param>
        private void RecvBatchAddSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            BatchAddSubDevInfo info = JsonConvert.DeserializeObject<BatchAddSubDevInfo>(recvJson);
            BaseRsp brsp;
            // A payload missing the PID, the version or a non-empty ID list is answered with 0x01
            // at once. A valid request gets no reply here; SenBatchAddSubDevResult sends the batch
            // result later.
            if (info == null || string.IsNullOrEmpty(info.Pid) || string.IsNullOrEmpty(info.Version) || info.IdList == null || info.IdList.Count <= 0)
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                PortSever.SendData((byte)GateWayGroup.CMD_BATCH_ADD_SUB_DEV, (byte)0x01, out brsp, portVer);
                return;
            }

            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            dataFrame.msg += "\r\nPID: " + info.Pid + ", Version: V" + info.Version;
            dataFrame.msg += "\r\nSub_IDS: " + string.Join(", ", info.IdList);
            SendToShowControl(dataFrame);

            // Forwarded only when valid; the error path has already returned.
            Messenger.Default.Send(info, BatchAddSubDevMsgId);
        }

        /// <summary>
        /// 应答批量添加子设备的结果
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAddSubDevResult (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only; the result of a batch add is not parsed here.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 应答控制子设备组
        /// </summary>
        /// <param name="frame"></param>
        private void RecvControlSubIdGroup (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 应答控制群组
        /// </summary>
        /// <param name="frame"></param>
        private void RecvControlGroup (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only; no group state is changed here.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 进行功能测试
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTest (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            dataFrame.msg += "\r\n";
            SendToShowControl(dataFrame);

            //发送查询是否成功
            BaseRsp brsp;
            // Two-byte reply. Byte 0 is the test result code. Byte 1 is the RSSI on success, with
            // negative values sent as 0, or the error code otherwise. For example, success with
            // RssiValue 60 gives [success key, 60], and success with −5 gives [success key, 0].
            byte[] src = new byte[2];
            src[0] = (byte)DataModel.FuncResult.Key;
            src[1] = DataModel.FuncResult.Key == ResultType.Success ? (byte)(DataModel.RssiValue < 0 ? 0 : DataModel.RssiValue) : (byte)DataModel.FuncError.Key;
            //发送0x15
            PortSever.SendData((byte)GateWayGroup.CMD_REPORT_FUNC_TEST, src, out brsp, portVer);
        }

        /// <summary>
        /// 发送查询配网状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetWifiStatus (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            dataFrame.msg += "\r\n";
            SendToShowControl(dataFrame);

            //发送
            BaseRsp brsp;
            // Replies with the single status byte from DataModel.DevNetStatus, the same frame that
            // SendDevNetStatus sends.
            PortSever.SendData((byte)GateWayGroup.CMD_QUERY_DEV_NET_STATUS, (byte)DataModel.DevNetStatus.Key, out brsp, portVer);
        }

        /// <summary>
        /// 应答恢复出厂设置
        /// </summary>
        /// <param name="frame"></param>
        private void RecvRestoreFactorySettings (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            // Listeners get an empty string as a signal on RestoreFactorySettingsMsgId before the
            // module is answered with 0x00.
            Messenger.Default.Send("", RestoreFactorySettingsMsgId);

            //回復成功
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_RESTORE_FACTORY_SETTINGS, (byte)0x00, out brsp, portVer);
        }

        /// <summary>
        /// 应答从本地删除子设备
        /// </summary>
        /// <param name="frame"></param>
        private void RecvLocalDelSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Invalid JSON throws here and is handled by DataRecieved. In that case no 0x01 answer
            // is sent.
            DelSubDevInfo info = JsonConvert.DeserializeObject<DelSubDevInfo>(Encoding.Default.GetString(frame.Data));
            BaseRsp brsp;
            // A missing or empty SubId is answered with 0x01 at once. A valid request gets no
            // reply here; SenLocalDelSubDevResult sends that result.
            if (info == null || string.IsNullOrEmpty(info.SubId))
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                PortSever.SendData((byte)GateWayGroup.CMD_LOCAL_DEL_SUB_DEV, (byte)0x01, out brsp, portVer);
                return;
            }
            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            dataFrame.msg += "\r\nSub_ID: " + info.SubId;
            SendToShowControl(dataFrame);

            Messenger.Default.Send(info.SubId, LocalDelSubDevMsgId);
        }

        /// <summary>
        /// 收到查询子设备是否可以加减入网
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCanAddOrDelSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //发送
            BaseRsp brsp;
            string tip = "Req_Type: ";
            byte resultType = 0x00;

            // Byte 0 is the request type: 0 closes and 1 opens sub-device joining. Any other value
            // is shown as an error and sets the reply to 0x01.
            if (frame.Data[0] == 0x00)
            {
                tip += SingletonInfo.GetInstance().globalresdic["Dict_CloseSubDevAdd"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                tip += SingletonInfo.GetInstance().globalresdic["Dict_CanSubDevAdd"].ToString();
            }
            else
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString() + "\r\n";
                dataFrame.msg += tip + SingletonInfo.GetInstance().globalresdic["Tip_UnkonwData"].ToString() + frame.Data[0].ToString("d");
                dataFrame.msgType = MsgType.Error;
                resultType = 0x01;
            }

            if (dataFrame.msgType != MsgType.Error)
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
                // Only for a known type: bytes 1–2 are converted by Function.Byte2int into the
                // time value shown.
                dataFrame.msg += tip + ", Time: " + Function.Byte2int(frame.Data.Skip(1).Take(2).ToArray());
            }
            SendToShowControl(dataFrame);

            // A reply is always sent: 0x00 for a known type and 0x01 otherwise.
            PortSever.SendData((byte)GateWayGroup.CMD_REPORT_CAN_SUBDEV_ADD_OR_DEL, resultType, out brsp, portVer);
        }

        /// <summary>
        /// 发送模块总内存
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetModuleMemory (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            //Memory_Size
            BaseRsp brsp;
            // The reply is the four bytes that Int32toByte makes from MemorySize, with negative
            // sizes sent as 0.
            PortSever.SendData((byte)GateWayGroup.CMD_GET_MEMORY_SIZE, Function.Int32toByte(DataModel.MemorySize < 0 ? 0 : DataModel.MemorySize), out brsp, portVer);
        }

        /// <summary>
        /// 应答查询已添加的子设备列表
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQuerySubDevList (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            // Only signals listeners with an empty string. The list frames themselves are built
            // and sent by QuerySubDevList.
            Messenger.Default.Send("", QuerySubDevListMsgId);
        }

        /// <summary>
        /// 告诉主设备，发起升级
        /// </summary>
        /// <param name="frame">GatewayFrameType.CMD_MCU_UPGRADE</param>
        private void RecvMcuUpgrade (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Cmd_ReportMcuStartUpgrade"].ToString() + "\r\n";
            // A null payload is shown as an error. An empty but non-null payload throws at Data[0]
            // and ends in the catch of DataRecieved.
            if (frame.Data == null)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_DataIsNull"].ToString();
                dataFrame.msgType = MsgType.Error;
            }
            else
            {
                string str = SingletonInfo.GetInstance().globalresdic["EveryPackageSize"].ToString() + ": ";

                // Size code to packet length: 0→256, 1→512, 2→1024, 3→128 bytes. An unknown code
                // marks an error and leaves the previous everyTransLen in place.
                switch (frame.Data[0])
                {
                    case 0:
                        everyTransLen = 256;
                        break;
                    case 1:
                        everyTransLen = 512;
                        break;
                    case 2:
                        everyTransLen = 1024;
                        break;
                    case 3:
                        everyTransLen = 128;
                        break;
                    default:
                        dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_UnkonwData"].ToString() + frame.Data[0].ToString("d");
                        dataFrame.msgType = MsgType.Error;
                        break;
                }

                if (dataFrame.msgType != MsgType.Error)
                {
                    dataFrame.msg += str + everyTransLen + " Byte";
                }
            }
            SendToShowControl(dataFrame);

            // On error no packet is sent, so the transfer never starts and fileOffset is left as
            // it was.
            if (dataFrame.msgType == MsgType.Error)
            {
                return;
            }

            //发送数据
            Task.Run(() =>
            {
                // Starts a transfer at offset 0. The frame holds the four bytes of Int32toByte(0),
                // then the first everyTransLen file bytes, or the whole file when the file is not
                // longer than that. otaFileBytes is the image loaded by StartUpgrade.
                fileOffset = 0;
                List<byte> data = new List<byte>();
                data.AddRange(Function.Int32toByte(0));
                if (everyTransLen >= otaFileBytes.Length)
                {
                    data.AddRange(otaFileBytes);
                }
                else
                {
                    data.AddRange(otaFileBytes.Take(everyTransLen).ToArray());
                }
                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_TRANS_MCU_FILE, data.ToArray(), out brsp, portVer);
            });
        }

        /// <summary>
        /// 收到传输MCU文件应答
        /// </summary>
        /// <param name="frame">GatewayFrameType.CMD_TRANS_MCU_FILE</param>
        private void RecvTransMcuFile (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Cmd_ReportTransMcuFile"].ToString();
            SendToShowControl(dataFrame);

            Task.Run(() =>
            {
                // Each acknowledgement moves the offset forward first, then takes one of four
                // cases. Trace with a 600-byte file and 256-byte packets: the start sends bytes
                // 0–255; ack 1 (offset 256) sends 256–511; ack 2 (512) sends the last 88 bytes;
                // ack 3 (768) sends only the length 600 as an end marker; ack 4 (1024) finds 768 ≥
                // 600 and queries product info.
                fileOffset += everyTransLen;
                // The previous offset was already past the file end, so the end marker has been
                // acknowledged. The transfer stops, and QueryProInfo asks the MCU for its product
                // info again.
                if (fileOffset - everyTransLen >= otaFileBytes.Length)
                {
                    QueryProInfo();
                    return;
                }

                List<byte> data = new List<byte>();
                // Offset at or past the end: the frame holds only the file length as the offset,
                // with no data.
                if (fileOffset >= otaFileBytes.Length)
                {
                    data.AddRange(Function.Int32toByte(otaFileBytes.Length));
                }
                else if (fileOffset + everyTransLen >= otaFileBytes.Length)
                {
                    // Last data packet: the bytes from fileOffset to the end, which may be fewer
                    // than everyTransLen. With a 512-byte file and 256-byte packets, this case
                    // sends bytes 256–511 and the next ack gets the end marker.
                    data.AddRange(Function.Int32toByte(fileOffset));
                    data.AddRange(otaFileBytes.Skip(fileOffset).Take(otaFileBytes.Length - fileOffset).ToArray());
                }
                else
                {
                    // Full packet: the offset, then exactly everyTransLen file bytes.
                    data.AddRange(Function.Int32toByte(fileOffset));
                    data.AddRange(otaFileBytes.Skip(fileOffset).Take(everyTransLen).ToArray());
                }
                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_TRANS_MCU_FILE, data.ToArray(), out brsp, portVer);
            });
        }

        /// <summary>
        /// 收到子设备发起升级
        /// </summary>
        /// <param name="frame">GatewayFrameType.CMD_SUB_UPGRADE</param>
        private void RecvSubDevUpgrade (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            
            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Cmd_ReportSubStartUpgrade"].ToString() + "\r\n";
            // Same size-code handling as RecvMcuUpgrade, writing the shared everyTransLen.
            if (frame.Data == null)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_DataIsNull"].ToString();
                dataFrame.msgType = MsgType.Error;
            }
            else
            {
                string str = SingletonInfo.GetInstance().globalresdic["EveryPackageSize"].ToString() + ": ";

                switch (frame.Data[0])
                {
                    case 0:
                        everyTransLen = 256;
                        break;
                    case 1:
                        everyTransLen = 512;
                        break;
                    case 2:
                        everyTransLen = 1024;
                        break;
                    case 3:
                        everyTransLen = 128;
                        break;
                    default:
                        dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_UnkonwData"].ToString() + frame.Data[0].ToString("d");
                        dataFrame.msgType = MsgType.Error;
                        break;
                }

                if (dataFrame.msgType != MsgType.Error)
                {
                    dataFrame.msg += str + everyTransLen + " Byte";
                }
            }
            SendToShowControl(dataFrame);

            // Same error exit as the MCU path: nothing is sent.
            if (dataFrame.msgType == MsgType.Error)
            {
                return;
            }

            //发送数据
            Task.Run(() =>
            {
                fileOffset = 0;
                List<byte> data = new List<byte>();
                // Sub-device packets start with a prefix: one length byte, then the UTF-8 ID from
                // DataModel.SubDevId.Key. For example, "AB12" gives 04 41 42 31 32, and the four
                // offset bytes follow. Outgoing IDs are UTF-8, while incoming payload text is
                // decoded with Encoding.Default.
                byte[] subIdBytes = Encoding.UTF8.GetBytes(DataModel.SubDevId.Key);
                data.Add((byte)subIdBytes.Length);
                data.AddRange(subIdBytes);
                data.AddRange(Function.Int32toByte(0));
                if (everyTransLen >= otaFileBytes.Length)
                {
                    data.AddRange(otaFileBytes);
                }
                else
                {
                    data.AddRange(otaFileBytes.Take(everyTransLen).ToArray());
                }
                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_TRANS_SUB_FILE, data.ToArray(), out brsp, portVer);
            });
        }

        /// <summary>
        /// 收到传输子设备升级文件应答
        /// </summary>
        /// <param name="frame">GatewayFrameType.CMD_TRANS_SUB_FILE</param>
        private void RecvTransSubFile (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Cmd_ReportTransSubFile"].ToString();
            SendToShowControl(dataFrame);

            Task.Run(() =>
            {
                // Same four-way progression as RecvTransMcuFile, with the same fileOffset and
                // everyTransLen, but every packet carries the sub-device ID prefix.
                fileOffset += everyTransLen;
                if (fileOffset - everyTransLen >= otaFileBytes.Length)
                {
                    // Once the end marker is acknowledged, asks for the sub-device version with a
                    // JSON body that holds only the SubId. RecvQrySubDevVer handles the answer.
                    SubDevInfo subDevInfo = new SubDevInfo()
                    {
                        SubId = DataModel.SubDevId.Key,
                    };
                    BaseRsp brsp;
                    PortSever.SendData((byte)GateWayGroup.CMD_QUERY_SUB_DEV_VER, GetRemoveNullJosnStr(subDevInfo), out brsp, portVer);
                    return;
                }

                List<byte> data = new List<byte>();
                byte[] subIdBytes = Encoding.UTF8.GetBytes(DataModel.SubDevId.Key);
                data.Add((byte)subIdBytes.Length);
                data.AddRange(subIdBytes);
                if (fileOffset >= otaFileBytes.Length)
                {
                    data.AddRange(Function.Int32toByte(otaFileBytes.Length));
                }
                else if (fileOffset + everyTransLen >= otaFileBytes.Length)
                {
                    data.AddRange(Function.Int32toByte(fileOffset));
                    data.AddRange(otaFileBytes.Skip(fileOffset).Take(otaFileBytes.Length - fileOffset).ToArray());
                }
                else
                {
                    data.AddRange(Function.Int32toByte(fileOffset));
                    data.AddRange(otaFileBytes.Skip(fileOffset).Take(everyTransLen).ToArray());
                }
                BaseRsp brsp2;
                // Non-final packets: ID prefix, four-byte offset, then the data chosen by the same
                // rules as the MCU transfer.
                PortSever.SendData((byte)GateWayGroup.CMD_TRANS_SUB_FILE, data.ToArray(), out brsp2, portVer);
            });
        }

        /// <summary>
        /// 收到子设备版本
        /// </summary>
        /// <param name="frame"></param>
        private void RecvQrySubDevVer (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            SubDevInfo subDevInfo = JsonConvert.DeserializeObject<SubDevInfo>(recvJson);
            // Both SubId and Ver are needed to show the details, but the object is forwarded on
            // UpdateSubDevVerMsgId either way, even when it is null.
            if (subDevInfo == null || string.IsNullOrEmpty(subDevInfo.SubId) || string.IsNullOrEmpty(subDevInfo.Ver))
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
            }
            else
            {
                //解析帧
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
                dataFrame.msg += "Sub_ID: " + subDevInfo.SubId + ", Version: V" + subDevInfo.Ver;
            }
            SendToShowControl(dataFrame);

            Messenger.Default.Send(subDevInfo, UpdateSubDevVerMsgId);
        }

        /// <summary>
        /// 串口透传配网指令
        /// </summary>
        /// <param name="frame"></param>
        private void RecvPortConfNet (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            byte result = 0x00;

            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SerialPortConfNetInfo info = JsonConvert.DeserializeObject<SerialPortConfNetInfo>(Encoding.Default.GetString(frame.Data));
            BaseRsp brsp;
            // A missing SSID, password or token makes the reply 0x02 and the entry an error.
            // Otherwise the reply is 0x00, and all three values are written into the shown text.
            if (info == null || string.IsNullOrEmpty(info.SSID) || string.IsNullOrEmpty(info.Password) || string.IsNullOrEmpty(info.Token))
            {
                dataFrame.msgType = MsgType.Error;
                result = 0x02;
            }
            else
            {
                dataFrame.msg += "\r\nssid: " + info.SSID + ", password: " + info.Password + ", token: " + info.Token;
            }

            SendToShowControl(dataFrame);

            // The result byte is sent in both branches.
            PortSever.SendData((byte)GateWayGroup.CMD_PORT_CONF_NET, result, out brsp, portVer);
        }

        /// <summary>
        /// 收到发送广播包
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSendBroadcastPackage (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only; the payload is not parsed.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            //解析帧
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到设备发送的配网消息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSendNetConfInfo (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only, with no reply to the device.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            //解析帧
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到OEM的上传的数据
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportNetConfInfo (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            //解析帧
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// MCU通知模块配网状态
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMcuConnectStatus (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // Byte 0: 0 is shown as disconnected and 1 as connected; other values are shown as an
            // error. No reply is sent in any case.
            if (frame.Data[0] == 0x00)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Dict_Disconnect"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Dict_LinkUp"].ToString();
            }
            else
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Tip_UnkonwData"].ToString() + frame.Data[0].ToString("d");
                dataFrame.msgType = MsgType.Error;
            }
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到局域网设备发起的模块断开配网请求
        /// </summary>
        /// <param name="frame"></param>
        private void RecvActiveDisconnect (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only; no disconnect is carried out here.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 0x2A
        /// </summary>
        /// <param name="frame"></param>
        private void RecvUpdateNetStatus (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            SubDevNetStatusInfo info = JsonConvert.DeserializeObject<SubDevNetStatusInfo>(recvJson);
            // Only a null object counts as an error. The object is forwarded on
            // UpdateSubDevNetStatusMsgId either way, and SendUpdateSubDevNetStatusResult sends the
            // result frame.
            if (info == null)
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
            }
            else
            {
                //解析帧
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
                dataFrame.msg += "all: " + info.All + ", state: " + info.State;
                // Cids are listed only when present and not empty.
                if (info.Cids != null && info.Cids.Count > 0)
                {
                    dataFrame.msg += ", cids: " + string.Join(", ", info.Cids);
                }
            }
            SendToShowControl(dataFrame);

            //发送数据OK
            Messenger.Default.Send(info, UpdateSubDevNetStatusMsgId);
        }

        /// <summary>
        /// 收到获取MAC
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetMac (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);

            //获取MAC
            List<byte> req = new List<byte>();
            try
            {
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                // Takes the physical address of the first interface returned, whatever its type or
                // state, and stops there.
                foreach (NetworkInterface ni in networkInterfaces)
                {
                    req.AddRange(ni.GetPhysicalAddress().GetAddressBytes());
                    break;
                }
            }
            catch (Exception ex)
            {
                req.Clear();
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-获取MAC错误：" + ex);
            }

            // When any address bytes were read, the reply is 0x00 followed by those bytes, which
            // makes 7 bytes for a 6-byte address. When there is no interface, an exception or an
            // empty address, the reply is 0x01 followed by six zero bytes.
            if (req.Count > 0)
            {
                req.Insert(0, 0x00);
            }
            else
            {
                req.Add(0x01);
                req.AddRange(new byte[6]);
            }

            //发送
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_GET_MAC, req.ToArray(), out brsp, portVer);
        }

        /// <summary>
        /// 收到带时间的DP点数据
        /// </summary>
        /// <param name="frame"></param>
        private void RecvReportRecordDp (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            // Byte 0 is the time format: 0 means no time, 1 and 2 are local and green time read
            // from the next six bytes by GetTimeStr, and 3 is a timestamp read from the next four
            // bytes. An unknown format is answered with 0x01 and nothing more is decoded.
            if (frame.Data[0] == 0x00)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["NullTime"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString() + ": " + GetTimeStr(frame.Data.Skip(1).Take(6).ToArray());
            }
            else if (frame.Data[0] == 0x02)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString() + ": " + GetTimeStr(frame.Data.Skip(1).Take(6).ToArray());
            }
            else if (frame.Data[0] == 0x03)
            {
                dataFrame.msg += SingletonInfo.GetInstance().globalresdic["Timestamp"].ToString() + ": " + Function.ByteToDateTimeStr(frame.Data.Skip(1).Take(4).ToArray());
            }
            else
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Cmd_ReportRecordTimeErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);

                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_REPORT_RECORD_DP, (byte)0x01, out brsp, portVer);
                return;
            }

            // For every format the ID length is at byte 7 and the ID starts at byte 8, so bytes
            // 1–6 belong to the time field even when fewer are used. For example, with Data[7] = 4
            // the ID is bytes 8–11 and the DP data starts at byte 12.
            string subId = Encoding.Default.GetString(frame.Data.Skip(8).Take(frame.Data[7]).ToArray());
            dataFrame.msg += "\r\nSub_ID: " + subId + "\r\n";

            bool isIgnoreDataPoint = false;
            DpModel dataPoint = null;
            // Same ID-to-definition lookup as RecvReportStatus: "0000" selects the gateway's own
            // DPs.
            if (subId.Equals("0000"))
            {
                dataPoint = DataPointInfo;
            }
            else
            {
                dataPoint = DataModel.SubDevDpList.FirstOrDefault(p => p.SubId == subId)?.DataPoint;
            }

            // The DP bytes run from 8 plus the ID length to the end of the payload.
            dataFrame.msg += dataPointBLL.GetDpShowText(frame.Data.Skip(8 + frame.Data[7]).Take(frame.Data.Length - 8 - frame.Data[7]).ToArray(), dataPoint, ref isIgnoreDataPoint);

            SendToShowControl(dataFrame);

            BaseRsp brsp2;
            // The reply follows GetDpShowText's flag: 0x00 when it set isIgnoreDataPoint, and 0x01
            // when it did not.
            PortSever.SendData((byte)GateWayGroup.CMD_REPORT_RECORD_DP, isIgnoreDataPoint ? (byte)0x00 : (byte)0x01, out brsp2, portVer);
        }

        /// <summary>
        /// 收到查询网络信息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetNetInfo (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Display only.
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到申请Mesh网络节点
        /// </summary>
        /// <param name="frame"></param>
        private void RecvApplyNode (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析帧
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            // Byte 0 is shown as the requested node count; an empty payload throws.
            dataFrame.msg += "\r\nApply_Node_Num: " + frame.Data[0].ToString("d");
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到SigMesh设备同步
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSyncSigMeshDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only, like the other mesh replies that follow.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到添加SigMesh设备
        /// </summary>
        /// <param name="frame"></param>
        private void RecvAddSigMeshDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到查询NodeId
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetNodeId (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only; no node data is parsed.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            //解析帧
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到查询DevKey
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetDevKey (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            // Decoded with the group-address model and checked only for SubId. No reply is sent
            // either way.
            UpdateGroupAddressInfo addrInfo = JsonConvert.DeserializeObject<UpdateGroupAddressInfo>(recvJson);
            if (addrInfo == null || string.IsNullOrEmpty(addrInfo.SubId))
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                return;
            }

            //子设备ID
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            dataFrame.msg += "Sub_ID: " + addrInfo.SubId;
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到清除子设备信息
        /// </summary>
        /// <param name="frame"></param>
        private void RecvCleanSubDevInfo (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 收到查询Local ID
        /// </summary>
        /// <param name="frame"></param>
        private void RecvGetLocalId (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 更新子设备加入的组播地址
        /// </summary>
        /// <param name="frame"></param>
        private void RecvUpdateGroupAddress (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            //解析数据并判断
            string recvJson = Encoding.Default.GetString(frame.Data);
            UpdateGroupAddressInfo addrInfo = JsonConvert.DeserializeObject<UpdateGroupAddressInfo>(recvJson);
            // Needs both SubId and GroupId. Only a valid request gets the empty acknowledgement.
            if (addrInfo == null || string.IsNullOrEmpty(addrInfo.SubId) || string.IsNullOrEmpty(addrInfo.GroupId))
            {
                dataFrame.msg = SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString();
                dataFrame.msgType = MsgType.Error;
                SendToShowControl(dataFrame);
                return;
            }

            //子设备ID
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString() + "\r\n";
            dataFrame.msg += "Sub_ID: " + addrInfo.SubId + ", Group_ID: " + addrInfo.GroupId;
            SendToShowControl(dataFrame);

            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_UPDATE_GROUP_ADDRESS, (byte[])null, out brsp, portVer);
        }

        /// <summary>
        /// 收到子设备信息同步
        /// </summary>
        /// <param name="frame"></param>
        private void RecvSyncSubDev (GateWayFrame frame)
        {
            GateWayFrameMsg dataFrame = new GateWayFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Display only.
            dataFrame.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            SendToShowControl(dataFrame);
        }

        /// <summary>
        /// 获取配网模式的显示文本
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetNetConfMode (int type)
        {
            // Codes 0–2 have names; any other value is shown as unknown.
            if (type == 0)
            {
                return SingletonInfo.GetInstance().globalresdic["Default"].ToString();
            }
            if (type == 1)
            {
                return SingletonInfo.GetInstance().globalresdic["LowPower"].ToString();
            }
            if (type == 2)
            {
                return SingletonInfo.GetInstance().globalresdic["Special"].ToString();
            }
            return SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
        }

        /// <summary>
        /// 获取子设备类型的显示文本
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetSubDevType (int type)
        {
            // Codes 1–4 have names; 0 and every other value are shown as unknown.
            if (type == 1)
            {
                return SingletonInfo.GetInstance().globalresdic["Dict_ZigBee"].ToString();
            }
            if (type == 2)
            {
                return SingletonInfo.GetInstance().globalresdic["Dict_Ble"].ToString();
            }
            if (type == 3)
            {
                return SingletonInfo.GetInstance().globalresdic["Dict_Infrared"].ToString();
            }
            if (type == 4)
            {
                return SingletonInfo.GetInstance().globalresdic["Dict_Other"].ToString();
            }
            return SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
        }

        /// <summary>
        /// 按位解析设备能力
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetCapability (int type)
        {
            // Only the low eight bits of the value are used. GetByteArray splits that byte into
            // per-bit entries, the array is reversed, and the index of each entry equal to 1
            // selects a label from GetCapabilityStr. The label order therefore follows the bit
            // order after the reversal.
            byte[] bits = Function.GetByteArray((byte)type);
            Array.Reverse(bits);
            string str = "";
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i] == 1)
                {
                    str += GetCapabilityStr(i) + ",";
                }
            }

            // With no entry set, the default capability text is returned. Otherwise the trailing
            // comma is cut, so "A,B," becomes "A,B".
            if (string.IsNullOrEmpty(str))
            {
                return SingletonInfo.GetInstance().globalresdic["Dict_DefCapability"].ToString();
            }
            return str.Substring(0, str.Length - 1);
        }

        /// <summary>
        /// 获取单个能力位的显示文本
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetCapabilityStr (int type)
        {
            switch (type)
            {
                case 0:
                    return SingletonInfo.GetInstance().globalresdic["GateWay_EquipmentCap_LocalGroup"].ToString();
                case 1:
                    return SingletonInfo.GetInstance().globalresdic["GateWay_EquipmentCap_LocalScene"].ToString();
                case 2:
                    return SingletonInfo.GetInstance().globalresdic["GateWay_EquipmentCap_GaywayHasDP"].ToString();
                case 3:
                    return SingletonInfo.GetInstance().globalresdic["Dict_Sigmesh"].ToString();
                case 4:
                    return SingletonInfo.GetInstance().globalresdic["GateWay_EquipmentCap_SupportMCUUpgrade"].ToString();
                case 5:
                    return SingletonInfo.GetInstance().globalresdic["GateWay_EquipmentCap_WithSubID"].ToString();
                case 6:
                    return SingletonInfo.GetInstance().globalresdic["Dict_BleSerialNet"].ToString();
                case 7:
                    return SingletonInfo.GetInstance().globalresdic["Dict_CancelHeartbeat"].ToString();
                default:
                    return "";
            }
        }

        /// <summary>
        /// 获取端口名称
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetPortStr (int type)
        {
            if (type == 0)
            {
                return "A";
            }
            if (type == 1)
            {
                return "B";
            }
            if (type == 2)
            {
                return "C";
            }
            if (type == 3)
            {
                return "D";
            }
            // Ports 0–3 are printed as letters A–D. Any other number is printed as digits, so port
            // 5, pin 2 shows as "P5_2".
            return type.ToString();
        }

        /// <summary>
        /// 获取子设备加入群组结果的显示文本
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string GetGroupAddDevResult (int type)
        {
            // Values not defined in GroupAddDevResult are shown as unknown data followed by the
            // number. Defined values without their own case fall to the generic error text.
            if (!System.Enum.IsDefined(typeof(GroupAddDevResult), type))
            {
                return SingletonInfo.GetInstance().globalresdic["Tip_UnkonwData"].ToString() + type;
            }

            switch ((GroupAddDevResult)type)
            {
                case GroupAddDevResult.Success:
                    return SingletonInfo.GetInstance().globalresdic["Success"].ToString();
                case GroupAddDevResult.OverGroupLimit:
                    return SingletonInfo.GetInstance().globalresdic["Dict_OverGroupLimit"].ToString();
                case GroupAddDevResult.SubDevTime:
                    return SingletonInfo.GetInstance().globalresdic["Dict_SubDevTime"].ToString();
                case GroupAddDevResult.OutOfRange:
                    return SingletonInfo.GetInstance().globalresdic["Dict_OutOfRange"].ToString();
                case GroupAddDevResult.WriteFileErr:
                    return SingletonInfo.GetInstance().globalresdic["Dict_WriteFileErr"].ToString();
                default:
                    return SingletonInfo.GetInstance().globalresdic["Dict_OtherErr"].ToString();
            }
        }

        #region public 方法

        /// <summary>
        /// 查询产测数据 默认启动定时器就开始查询
        /// </summary>
        public void QueryProInfo ()
        {
            BaseRsp brsp;
            // Unlike the other sends, the version byte here comes from DataModel.NeedPidType and
            // not from portVer. Start calls this method, and so does RecvTransMcuFile after a
            // finished MCU transfer.
            PortSever.SendData((byte)GeneralCommand.QUERY_PRODUCT_INFO, (byte[])null, out brsp, new byte[1] { (byte)DataModel.NeedPidType.Key });
        }

        /// <summary>
        /// 查询网关工作模式
        /// </summary>
        public void QueryWorkMode ()
        {
            BaseRsp brsp;
            // Empty request; the answer is decoded by RecvQryWorkMode.
            PortSever.SendData((byte)GateWayGroup.CMD_QUERY_WORK_MODE, (byte[])null, out brsp, portVer);
        }

        /// <summary>
        /// 发送网关配网状态
        /// </summary>
        public void SendDevNetStatus ()
        {
            //发送
            BaseRsp brsp;
            // One status byte from DataModel.DevNetStatus. The same frame is sent after the first
            // product-info reply following Start.
            PortSever.SendData((byte)GateWayGroup.CMD_QUERY_DEV_NET_STATUS, (byte)DataModel.DevNetStatus.Key, out brsp, portVer);
        }

        /// <summary>
        /// 通知允许子设备配网
        /// </summary>
        public void AllowSubDevNet ()
        {
            BaseRsp brsp;
            // Empty request; the module's answer arrives as command 0x06 and is only shown.
            PortSever.SendData((byte)GateWayGroup.CMD_ADD_SUB_DEV_CTRl, (byte[])null, out brsp, portVer);
        }

        /// <summary>
        /// 通知关闭子设备配网
        /// </summary>
        public void CloseSubDevNet ()
        {
            BaseRsp brsp;
            // Empty request, answered as command 0x07.
            PortSever.SendData((byte)GateWayGroup.CMD_FORBID_SUB_DEV_CTRL, (byte[])null, out brsp, portVer);
        }

        /// <summary>
        /// 发送添加子设备结果
        /// </summary>
        /// <param name="id"></param>
        /// <param name="result"></param>
        public void SenAddSubDevResult (string id, bool result)
        {
            // Runs on a worker task so that the 100 ms pause does not block the caller. Sends 0x00
            // on success or 0x01 on failure. Only on success does a group-result JSON follow,
            // holding the single ID with result 0.
            Task.Run(() =>
            {
                byte data = result ? (byte)0x00 : (byte)0x01;
                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_ADD_SUB_DEV_RESLUT, data, out brsp, portVer);

                if (!result)
                {
                    return;
                }

                DevGroupInfo groupInfo = new DevGroupInfo()
                {
                    IdList = new List<string> { id },
                    RetList = new List<int> { data }
                };

                // Waits 100 ms between the result frame and the group-result frame.
                Thread.Sleep(100);
                //解析帧
                PortSever.SendData((byte)GateWayGroup.CMD_GROUP_RESULT_ADD_SUB_DEV, GetRemoveNullJosnStr(groupInfo), out brsp, portVer);
            });
        }

        /// <summary>
        /// 发送批量添加子设备结果
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="result"></param>
        public void SenBatchAddSubDevResult (List<string> idList, bool result)
        {
            // Same two-step reply as SenAddSubDevResult, except that the group-result JSON lists
            // every ID in idList, each with result 0.
            Task.Run(() =>
            {
                byte ret = result ? (byte)0x00 : (byte)0x01;
                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_BATCH_ADD_SUB_DEV, ret, out brsp, portVer);

                if (!result)
                {
                    return;
                }

                DevGroupInfo groupInfo = new DevGroupInfo()
                {
                    IdList = new List<string>(),
                    RetList = new List<int>(),
                };

                idList.ForEach(p =>
                {
                    groupInfo.IdList.Add(p);
                    groupInfo.RetList.Add(ret);
                });

                Thread.Sleep(100);
                //解析帧
                PortSever.SendData((byte)GateWayGroup.CMD_GROUP_RESULT_ADD_SUB_DEV, GetRemoveNullJosnStr(groupInfo), out brsp, portVer);
            });
        }

        /// <summary>
        /// 删除子设备
        /// </summary>
        /// <param name="list"></param>
        public void DelSubDev (List<UiSubDevInfo> list)
        {
            // The shared list is cleared on the calling thread but refilled inside the task, one
            // ID per delete frame. RecvDelSubDev forwards whatever has been added by the time its
            // reply arrives.
            delSubDevList.Clear();
            Task.Run(() =>
            {
                list.ForEach(p =>
                {
                    delSubDevList.Add(p.SubId);

                    DelSubDevInfo delInfo = new DelSubDevInfo()
                    {
                        SubId = p.SubId
                    };

                    // DevKey is set only when the UI entry has one.
                    if (!string.IsNullOrEmpty(p.DevKey))
                    {
                        delInfo.DevKey = p.DevKey;
                    }

                    BaseRsp brsp;
                    PortSever.SendData((byte)GateWayGroup.CMD_DEL_SUB_DEV, GetRemoveNullJosnStr(delInfo), out brsp, portVer);
                    // 5 ms gap between delete frames.
                    Thread.Sleep(5);
                });
            });
        }

        /// <summary>
        /// 批量检测是否有活着
        /// </summary>
        public void CheckHeartbeat (List<UiSubDevInfo> list)
        {
            Task.Run(() =>
            {
                list.ForEach(p =>
                {
                    // Uses the delete model only to carry SubId. One heartbeat query is sent per
                    // device, back to back with no gap.
                    DelSubDevInfo delInfo = new DelSubDevInfo()
                    {
                        SubId = p.SubId,
                    };

                    BaseRsp brsp;
                    PortSever.SendData((byte)GateWayGroup.CMD_CHECK_SUB_DEV_HEARTBEAT, GetRemoveNullJosnStr(delInfo), out brsp, portVer);
                });
            });
        }

        /// <summary>
        /// 查询子设备状态
        /// </summary>
        public void QueryStatus ()
        {
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_QUERY_SUB_DEV_STATUS, (byte[])null, out brsp, portVer);
        }

        /// <summary>
        /// 添加子设备到群组
        /// </summary>
        public void AddGroupDev (string id, List<UiSubDevInfo> list)
        {
            Task.Run(() =>
            {
                // One frame for the whole group: the given group ID, then every selected SubId in
                // list order. The answer is decoded by RecvGroupAddDev.
                DevGroupInfo groupInfo = new DevGroupInfo()
                {
                    GroupId = id,
                    IdList = new List<string>()
                };

                list.ForEach(p =>
                {
                    groupInfo.IdList.Add(p.SubId);
                });

                BaseRsp brsp;
                PortSever.SendData((byte)GateWayGroup.CMD_GROUP_ADD_DEV, GetRemoveNullJosnStr(groupInfo), out brsp, portVer);
            });
        }

        /// <summary>
        /// 从群组中移除子设备
        /// </summary>
        public void DelGroupDev (List<UiSubDevInfo> list)
        {
            Task.Run(() =>
            {
                List<DevGroupInfo> delList = new List<DevGroupInfo>();
                // Groups the selection by GroupId so that one removal frame goes out per group.
                // For example, A in g1, B in g2 and C in g1 give g1:[A,C] and then g2:[B], sent in
                // first-seen order 5 ms apart.
                list.ForEach(p =>
                {
                    int index = delList.FindIndex(t => t.GroupId == p.GroupId);
                    if (index == -1)
                    {
                        DevGroupInfo info = new DevGroupInfo()
                        {
                            GroupId = p.GroupId,
                            IdList = new List<string>()
                        };
                        info.IdList.Add(p.SubId);
                        delList.Add(info);
                    }
                    else
                    {
                        delList.Find(t => t.GroupId == p.GroupId).IdList.Add(p.SubId);
                    }
                });

                delList.ForEach(p =>
                {
                    BaseRsp brsp;
                    PortSever.SendData((byte)GateWayGroup.CMD_GROUP_DEL_DEV, GetRemoveNullJosnStr(p), out brsp, portVer);
                    Thread.Sleep(5);

                });
            });
        }

        /// <summary>
        /// 发送从本地删除子设备结果
        /// </summary>
        /// <param name="result"></param>
        public void SenLocalDelSubDevResult (bool result)
        {
            // 0x00 for success and 0x01 for failure, sent on the calling thread.
            byte data = result ? (byte)0x00 : (byte)0x01;
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_LOCAL_DEL_SUB_DEV, data, out brsp, portVer);
        }

        /// <summary>
        /// 上报已添加的子设备列表
        /// </summary>
        public void QuerySubDevList ()
        {
            List<byte[]> src = new List<byte[]>();
            // The IDs are copied on the calling thread before the task starts, so later changes to
            // SubDevInfoList do not change the frames.
            DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
            {
                src.Add(Encoding.UTF8.GetBytes(p.SubId));
            });

            Task.Run(() =>
            {
                List<byte> data = new List<byte>();
                // With no sub-devices, a single frame of two zero bytes is sent: packet index 0
                // and count 0.
                if (src.Count <= 0)
                {
                    data.Add(0x00);
                    data.Add(0x00);
                    BaseRsp brsp;
                    PortSever.SendData((byte)GateWayGroup.CMD_REPORT_SUB_DEV_LIST, data.ToArray(), out brsp, portVer);
                    return;
                }

                int dataNum = 0;
                int num = 0;
                src.ForEach(p =>
                {
                    // Each entry is a length byte plus the UTF-8 ID. Before an entry is added, if
                    // the current bytes plus the ID length exceed 246, the buffer is sent with
                    // header [0x80 | packet index, count] and started again. The last packet's
                    // header has no 0x80 bit. For example, with twenty 12-byte IDs nineteen fit
                    // (247 bytes), so frame one is 80 13 plus those entries and frame two is 01 01
                    // plus the last one.
                    if (data.Count + p.Length > 246)
                    {
                        data.Insert(0, (byte)((byte)0x80 | dataNum));
                        data.Insert(1, (byte)num);
                        BaseRsp brsp;
                        PortSever.SendData((byte)GateWayGroup.CMD_REPORT_SUB_DEV_LIST, data.ToArray(), out brsp, portVer);

                        data.Clear();
                        num = 0;
                        dataNum++;
                    }
                    data.Add((byte)p.Length);
                    data.AddRange(p);
                    num++;
                });

                if (data.Count <= 0)
                {
                    return;
                }
                // The final packet carries the plain packet index and its own count.
                data.Insert(0, (byte)dataNum);
                data.Insert(1, (byte)num);
                BaseRsp brsp2;
                PortSever.SendData((byte)GateWayGroup.CMD_REPORT_SUB_DEV_LIST, data.ToArray(), out brsp2, portVer);
            });
        }

        /// <summary>
        /// 通知主设备发起升级
        /// </summary>
        public void StartUpgrade ()
        {
            // Loads the firmware into the shared otaFileBytes. A null or empty result is only
            // logged, and nothing is sent. The start frame carries the file length as four bytes,
            // and the module's reply is handled by RecvMcuUpgrade.
            otaFileBytes = FileHelp.GetBinContent(DataModel.OtaUpgradeFilePath);
            if (otaFileBytes == null || otaFileBytes.Length == 0)
            {
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-主设备发起开始升级时，文件内容为空");
                return;
            }
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_START_UPGRADE, Function.Int32toByte(otaFileBytes.Length), out brsp, portVer);
        }

        /// <summary>
        /// 通知子设备发起升级
        /// </summary>
        public void StartSubUpgrade ()
        {
            // Loads the sub-device firmware into the same otaFileBytes that MCU transfers use, so
            // this replaces whatever image was loaded before.
            otaFileBytes = FileHelp.GetBinContent(DataModel.SubOtaUpgradeFilePath);
            if (otaFileBytes == null || otaFileBytes.Length == 0)
            {
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-子设备发起开始升级时，文件内容为空，Sub_ID: " + DataModel.SubDevId.Key);
                return;
            }

            // Start frame: the ID length byte, the UTF-8 ID, then the file length as four bytes.
            // The reply is handled by RecvSubDevUpgrade.
            List<byte> data = new List<byte>();
            byte[] subIdBytes = Encoding.UTF8.GetBytes(DataModel.SubDevId.Key);
            data.Add((byte)subIdBytes.Length);
            data.AddRange(subIdBytes);
            data.AddRange(Function.Int32toByte(otaFileBytes.Length));
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_START_SUB_UPGRADE, data.ToArray(), out brsp, portVer);
        }

        /// <summary>
        /// 发送子设备DP状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="idList"></param>
        public void SendDpStatus (string id, List<int> idList)
        {
            //解析帧
            SubDevDpStatusInfo dpInfo = new SubDevDpStatusInfo()
            {
                SubId = id,
                DpId = idList
            };

            //发送OK
            BaseRsp brsp;
            // Passes the model object to the SendData overload that takes it directly. The other
            // JSON sends in this class go through GetRemoveNullJosnStr first.
            PortSever.SendData((byte)GateWayGroup.CMD_UPDATE_SUB_STATUS, dpInfo, out brsp, portVer);
        }

        /// <summary>
        /// 发送子设备网络状态修改结果
        /// </summary>
        /// <param name="result"></param>
        public void SendUpdateSubDevNetStatusResult (bool result)
        {
            // 0x00 for success and 0x01 for failure.
            byte data = result ? (byte)0x00 : (byte)0x01;
            BaseRsp brsp;
            PortSever.SendData((byte)GateWayGroup.CMD_UPDATE_SUBDEV_NET_STATUS, data, out brsp, portVer);
        }

        /// <summary>
        /// 默认发送一些数据
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="devId"></param>
        public bool SendDpInfo (object obj, string devId)
        {
            // Relay frame: the ID length byte and the UTF-8 ID, then either the DP command bytes
            // of a DPCmdInfo or obj used as a raw byte array. Any other type makes obj as byte[]
            // null, and AddRange then throws ArgumentNullException. The method returns SendData's
            // result.
            List<byte> data = new List<byte>();
            byte[] subIdBytes = Encoding.UTF8.GetBytes(devId);

            data.Add((byte)subIdBytes.Length);
            data.AddRange(subIdBytes);

            if (obj is DPCmdInfo)
            {
                DPCmdInfo ob = obj as DPCmdInfo;
                data.AddRange(ob.DpCmdBytes);
            }
            else
            {
                data.AddRange(obj as byte[]);
            }

            //发送OK
            BaseRsp brsp;
            return PortSever.SendData((byte)GateWayGroup.CMD_RELAY_DATA, data.ToArray(), out brsp, portVer);
        }
        #endregion
    }
}
