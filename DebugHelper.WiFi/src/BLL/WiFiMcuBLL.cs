/*
 * Acts as the MCU side of a serial exchange with a WiFi module, in frames that open with 55 AA.
 * Outgoing commands go through WiFiMcuSever.SendData. Incoming frames arrive at DataRecieved,
 * which Start registers, and DataAnalysis routes each one by its command byte to a handler that
 * checks the length, shows the frame, and may answer. Most handler output goes to the UI through
 * the MVVM Light Messenger. The long jobs (stream map transfer, multi-map transfer, DP status
 * reports) run on background tasks that wait for reply flags set by the receive handlers, so
 * WiFiMcuSever must be assigned and its connection open before Start is called.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.WiFi.BLL
{
    /// <summary>
    /// WiFi类
    /// </summary>
    public class WiFiMcuBLL : McuBaseDataBLL
    {
        #region 成员变量
        //设备信息
        public WiFiMCUSever WiFiMcuSever;

        /// <summary>
        /// StartUpdate maps this text to the one-byte answer for command 0x0A: "512" sends 0x01,
        /// "1024" sends 0x02, and any other value, including this default, sends 0x00.
        /// </summary>
        public string McuUgBuffer = "256";//升级所需MCU-Buffer大小
        public string CurrentMcuVer = string.Empty;//当前的MCU程序版本号
        /// <summary>
        /// The constructor sets this to 0x00 and hands the same array to framePattern.Version.
        /// Writing Ver[0] later therefore also changes the version that the receive pattern
        /// expects.
        /// </summary>
        public byte[] Ver = new byte[1]; //帧中版本号
        /// <summary>
        /// GetMCUWorkModel and ReportDevConnectStatus read this: MCUandModule changes both the
        /// answer to command 0x02 and whether a 0x03 status report gets an acknowledgement.
        /// </summary>
        public ModuleWorkModel ModuleWorkModel;// 模块工作方式
        /// <summary>
        /// GetProductInfo turns this into the "m" field of the product JSON (LowPower is 1, Special
        /// is 2, anything else is 0), and GetNetConnectShowName turns it into display text.
        /// </summary>
        public NetConnectType NetConnectType;//模块配网方式
        /// <summary>
        /// The DP definitions. GetProductInfo takes Pro_Key from here, SendCmd looks up incoming DP
        /// ids in Dp_Data, and ReportDpStatus and QueryStatus build their status frames from it.
        /// </summary>
        public DpModel WiFiDataPoint; //模块DP模型
        /// <summary>
        /// UI-bound settings read at call time: function test type, SSID and password, LED and
        /// reset ports, stream file path, chunk length and package size.
        /// </summary>
        public WiFiMcuModel DataModel;//显示数据模型

        //设置发送协议版本
        private static readonly byte[] SendProtocolVer = new byte[1] { 0x03 };


        /// <summary>
        /// The header and version pattern that Start registers with the frame handler. DataRecieved
        /// is called only for frames that this pattern selects.
        /// </summary>
        private readonly WiFiFrame framePattern;
        private List<WiFiFrameMsg> wifiFrameMsgList = new List<WiFiFrameMsg>();
        /// <summary>
        /// False until the first heartbeat after Start has been answered. BeatsTest uses it to
        /// choose payload 0x00 for the first reply and 0x01 for every later one.
        /// </summary>
        private bool isFirstHeart;//是否是第一次心跳
        /// <summary>
        /// Cache of ConfData\Weather.json, loaded by GetWeatherParam on first need and loaded again
        /// while it is still empty.
        /// </summary>
        private SelectDataJsonModel weatherSrc;
        /// <summary>
        /// Set by Stop and cleared by Start. The TransFlow and ReportDpStatus background loops
        /// check it so that they quit once the port is being closed.
        /// </summary>
        private bool isClosePort;//串口是否已关闭
        /// <summary>
        /// Byte offset of the next stream chunk. The TransFlow task advances it after each
        /// confirmed chunk, and EndFlow sends it as the final position, so both methods share it
        /// across threads.
        /// </summary>
        private int mapOffset;//地图偏移量
        /// <summary>
        /// Set by EndFlow and cleared by TransFlow. The transfer loop checks it before each chunk
        /// and stops early when it is set.
        /// </summary>
        private bool isStopFlowTrans;//是否停止流通传输
        #endregion
        #region 构造函数
        public WiFiMcuBLL() : base()
        {
            // Received frames are matched with version 0x00, while every send passes
            // SendProtocolVer, which is 0x03.
            Ver[0] = 0x00;

            // Version points at the Ver array itself, not a copy of it, so the pattern follows any
            // later change to Ver[0].
            framePattern = new WiFiFrame()
            {
                Header = new byte[2] { 0x55, 0xAA },
                Version = Ver
            };

        }
        #endregion

        #region 公开方法
        /// <summary>
        /// 监听WiFi数据
        /// </summary>
        public void Start()
        {
            // When no server is assigned or the connection is closed, nothing is registered and no
            // error is raised, so no frames will be handled.
            if (WiFiMcuSever != null && WiFiMcuSever.ConnectEntity.IsOpen)
            {
                // From here on, every frame matching framePattern goes to DataRecieved and then to
                // DataAnalysis.
                WiFiMcuSever.FrameHandler.RegisterFrameReceivedHandler(framePattern, DataRecieved);
                // Resetting these makes the next heartbeat count as a first heartbeat and lets
                // background loops run again after an earlier Stop.
                isFirstHeart = false;
                isClosePort = false;
            }
        }

        /// <summary>
        /// 停止监听WiFi数据
        /// </summary>
        public void Stop()
        {
            // The flag is raised before the close request is sent, so running transfer or report
            // loops see it at their next check and leave.
            isClosePort = true;
            Messenger.Default.Send<string>(SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// 获取WiFi模块的内存
        /// </summary>
        public void QueryMemory()
        {
            // Sends command 0x0F with no payload. The reply comes back as a separate frame with
            // command 0x0F, which DataAnalysis routes to GetModuleMemory, so rsp is not read here.
            string strData = SingletonInfo.GetInstance().globalresdic["RqMemoryTX"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x0f, null, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 查询WiFi模块的系统时间
        /// </summary>
        public void GetSystemTime()
        {
            // Command 0x0C with no payload. A reply with command 0x0C is decoded by the
            // GetSystemTime(WiFiFrame) overload.
            string strData = SingletonInfo.GetInstance().globalresdic["RqSysTimeTX"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x0c, null, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 功能测试
        /// </summary>
        public void FuncTest()
        {
            // The scan test sends command 0x0E, whose reply goes to WiFiFunctionTest. Every other
            // test type sends SSID and password with command 0x2C, whose reply goes to
            // RecvFuncTestEx.
            if ((int)(DataModel.FuncTestType.Key) == (int)FuncTestType.ScanSpecifiedRoutes)
            {

                string strData = SingletonInfo.GetInstance().globalresdic["WiFiTestTX"].ToString();
                WiFiMcuSever.SendData<byte[], BaseRsp>(0x0e, null, out BaseRsp rsp, SendProtocolVer, strData);
            }
            else
            {
                // The SSID is checked before the password, so only the first missing value is
                // reported and nothing is sent.
                if (string.IsNullOrEmpty(DataModel.FuncTestSsid))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterSsid"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                else if (string.IsNullOrEmpty(DataModel.FuncTestPwd))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                else
                {
                    FuncTestInfo info = new FuncTestInfo()
                    {
                        SSID = DataModel.FuncTestSsid,
                        Password = DataModel.FuncTestPwd
                    };
                    // The FuncTestInfo object is passed to SendData as it is. How it becomes bytes
                    // is up to SendData.
                    WiFiMcuSever.SendData(0x2c, info, out BaseRsp rsp, SendProtocolVer);
                }
            }
        }

        //查询WiFi模块的本地时间
        public void GetLocalTime()
        {
            // Command 0x1C with no payload. Its reply carries a weekday byte as well, and the
            // GetLocalTime(WiFiFrame) overload decodes it.
            string strData = SingletonInfo.GetInstance().globalresdic["RqLcTimeTX"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x1c, null, out BaseRsp rsp, SendProtocolVer, strData);
        }
        /// <summary>
        /// 打开天气功能
        /// </summary>
        /// <param name="selectedList">选择的天气类型</param>
        public void OpenWeatherFunc(List<SourceData> selectedList)
        {
            // A null or empty selection only shows a message. Command 0x20 is sent only when at
            // least one weather key is chosen.
            if (selectedList == null || selectedList.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PlsCsWtPa"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            string str = "";
            foreach (var item in selectedList)
            {
                // Each key becomes a length-prefixed record. The "x" is only a placeholder byte
                // that the next line replaces with the length of "w." plus the key.
                string wtKey = $"xw.{item.Key}";
                byte[] bytes = Encoding.ASCII.GetBytes(wtKey);
                // Example: key "temp" gives "xw.temp"; the first byte becomes 4 + 2 = 6, so the
                // record is byte 6 followed by the six characters "w.temp". GetWeatherParam later
                // matches the same "w." form.
                bytes[0] = Convert.ToByte(item.Key.Length + 2);
                // The records are joined as a string and turned back into ASCII bytes below. Every
                // byte produced so far is below 0x80 whenever the key is 125 characters or
                // shorter.
                str += Encoding.Default.GetString(bytes);
            }

            byte[] datas = Encoding.ASCII.GetBytes(str);
            string txStr = SingletonInfo.GetInstance().globalresdic["OpeningWtTX"].ToString();
            // The reply with command 0x20 is handled by OpenWeatherFunction, and the weather data
            // that follows with 0x21 is handled by SendWeatherData.
            WiFiMcuSever.SendData(0x20, datas, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        /// <summary>
        /// 复位wifi模块
        /// </summary>
        public void ResetModule()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["RstTX"].ToString();
            // Command 0x04 with no payload. A reply with command 0x04 is shown by ResetWiFi.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x04, null, out BaseRsp rsp, SendProtocolVer, strData);
            // The UI is told right away that the module is not connected, without waiting for the
            // module's reply.
            Messenger.Default.Send<string>("WiFi_NoConnect", MessengerCmd.WiFiModuelWorkStatus);
        }

        /// <summary>
        /// 模块进入AP模式
        /// </summary>
        public void SetAPModel()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["EnterAPTX"].ToString();
            // SetAPModel and SetEZModel both send command 0x05 and differ only in the payload
            // byte: 0x01 here, 0x00 in SetEZModel. ResetWiFiConfModel shows the reply.
            WiFiMcuSever.SendData(0x05, new byte[] { 0x01 }, out BaseRsp rsp, SendProtocolVer, strData);
        }

        public void SetEZModel()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["EnterEZTX"].ToString();
            // Same command as SetAPModel, with payload 0x00.
            WiFiMcuSever.SendData(0x05, new byte[] { 0x00 }, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 停止模块心跳
        /// </summary>
        public void StopHeart()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["StopHeartTX"].ToString();
            // Command 0x25 with no payload. ReportCloseHeart shows the reply.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x25, null, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 查询模块接收信号强度
        /// </summary>
        public void QueryRssi()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["WiFiRssiTX"].ToString();
            // Command 0x24 with no payload. GetSignalStrength turns the reply into a signed RSSI
            // value.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x24, null, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 开启流通服务
        /// </summary>
        public void StartFlowServer()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["OpenFlowFunc"].ToString();
            // Command 0x26 with no payload. OpenStreamServer shows the result code of the reply.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x26, null, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 启动流通数据传输
        /// </summary>
        /// <param name="id">传输id,传输过程中不能改变</param>
        public void StartFlowTrans(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["IdIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else
            {
                byte[] bytes = new byte[2];
                // The id goes out as two bytes, high byte first. Example: "300" becomes 0x01 and
                // 0x2C. Text that is not numeric makes Convert.ToInt32 throw, and a value above
                // 65535 makes Convert.ToByte throw an OverflowException.
                bytes[0] = Convert.ToByte(Convert.ToInt32(id) / 256);
                bytes[1] = Convert.ToByte(Convert.ToInt32(id) % 256);

                string txStr = SingletonInfo.GetInstance().globalresdic["StartFlowTrans"].ToString();
                // OpenStreamTransfer shows the reply with command 0x27. This id has to match the
                // one later passed to TransFlow and EndFlow.
                WiFiMcuSever.SendData(0x27, bytes, out BaseRsp rsp, SendProtocolVer, txStr);
            }
        }

        /// <summary>
        /// 传输流通地图
        /// </summary>
        /// <param name="id">传输ID</param>
        public void TransFlow(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["IdIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else if (string.IsNullOrEmpty(DataModel.FlowFilePath) || !File.Exists(DataModel.FlowFilePath))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FlowFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else if (DataModel.TransEveryLen <= 0 || DataModel.TransEveryLen > 1024)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["MapEveryLenOut"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else
            {
                // The transfer button is disabled before the background work starts, and it is
                // enabled again when the loop ends, whether it finished, was stopped by EndFlow or
                // Stop, or gave up after failures.
                Messenger.Default.Send<bool>(false, MessengerCmd.SetFlowTransBtnFlag);
                // Clears any stop request left from an earlier EndFlow, so a new transfer is not
                // ended at once.
                isStopFlowTrans = false;

                // The chunk loop blocks for up to 9 s per chunk while it waits for replies, so it
                // runs off the caller's thread. The replies themselves arrive on the receive path.
                Task.Run(() =>
                {
                    List<byte> dataDp = new List<byte>();
                    int readLen = DataModel.TransEveryLen;
                    // Each transfer starts from offset zero. EndFlow later reads whatever value
                    // this task has reached.
                    mapOffset = 0;
                    byte[] fileData = FileHelp.GetBinContent(DataModel.FlowFilePath);

                    // An empty or unreadable file shows a message and enables the button again. No
                    // frame is sent.
                    if (fileData == null || fileData.Length == 0)
                    {
                        Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FlowTransIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                        Messenger.Default.Send(true, MessengerCmd.SetFlowTransBtnFlag);
                        return;
                    }

                    //计算传输次数
                    int sendTimes = fileData.Length / readLen;
                    // Ceiling division. Example: 2500 bytes with chunks of 1024 gives sendTimes 2
                    // and remainLen 452, then sendTimes 3, so chunks of 1024, 1024 and 452 bytes
                    // go out at offsets 0, 1024 and 2048.
                    int remainLen = fileData.Length - sendTimes * readLen;
                    if (remainLen > 0)
                    {
                        sendTimes++;
                    }

                    int realsendlen = readLen;//每次传输文件数据长度                
                    // lastFailIndex holds the value of i left after the last failure's decrement;
                    // failidx counts failures that repeat at that same point. failidx is not reset
                    // between chunks.
                    int lastFailIndex = -1;  //上一次失败的时候
                    int failidx = 0; //失败重试次数

                    for (int i = 0; i < sendTimes; i++)
                    {
                        dataDp.Clear();

                        // Checked once per chunk, so a stop takes effect only after the chunk in
                        // progress has had its reply or its timeout.
                        if (isStopFlowTrans || isClosePort)
                        {
                            break;
                        }

                        // Only the last chunk uses the remainder, and only when the file length is
                        // not an exact multiple of the chunk length.
                        if (i == sendTimes - 1 && remainLen > 0)
                        {
                            realsendlen = remainLen;//剩余尾部
                        }
                        else
                        {
                            realsendlen = readLen;
                        }

                        // Chunk frame layout: the transfer id, then the current offset, then
                        // realsendlen file bytes starting at that offset.
                        dataDp.AddRange(Function.Int2ByteArray(Int32.Parse(id)));
                        dataDp.AddRange(Function.Int32toByte(mapOffset));
                        for (int j = mapOffset; j < (mapOffset + realsendlen); j++)
                        {
                            dataDp.Add(fileData[j]);
                        }

                        string txStr = SingletonInfo.GetInstance().globalresdic["FlowTrans"].ToString();
                        // Both flags are reset before sending. TransferStreamData clears
                        // isAtTransFlow on any well-formed reply and sets isTransFlowOk only for
                        // result code 0x00.
                        isAtTransFlow = true;
                        isTransFlowOk = false;
                        WiFiMcuSever.SendData(0x28, dataDp.ToArray(), out BaseRsp rsp, SendProtocolVer, txStr);

                        // Polls every 300 ms, up to 30 times. The loop ends early as soon as
                        // TransferStreamData reports any reply, successful or not.
                        for (int j = 0; j < 30; j++)
                        {
                            if (!isAtTransFlow)
                            {
                                break;
                            }
                            Thread.Sleep(300);
                        }

                        //9秒内接收到模块应答判断成功失败，没接收到超时失败
                        if (isTransFlowOk)
                        {
                            // The offset moves on only after a success, so a failed chunk is sent
                            // again from the same offset.
                            mapOffset = mapOffset + realsendlen;
                        }
                        else
                        {
                            // Undoing the loop's increment makes the next pass send the same chunk
                            // again.
                            i--;
                            // Trace for chunk 2: the first failure leaves i at 1 and stores
                            // lastFailIndex 1; the second, third and fourth failures raise failidx
                            // to 1, 2 and 3; the fifth ends the transfer. For chunk 0, i becomes
                            // -1, which already equals the initial lastFailIndex, so failidx
                            // starts counting on the first failure.
                            if (lastFailIndex == i)
                            {
                                if (failidx >= 3)
                                {
                                    break;
                                }
                                else
                                {
                                    failidx++;
                                }
                            }
                            else
                            {
                                lastFailIndex = i;
                            }
                        }
                        // A 200 ms gap after every chunk, whether it succeeded or failed.
                        Thread.Sleep(200);
                    }

                    // Reached after a normal finish, a stop or giving up. The early return for an
                    // empty file enables the button on its own.
                    Messenger.Default.Send<bool>(true, MessengerCmd.SetFlowTransBtnFlag);
                });
            }
        }

        /// <summary>
        /// 结束流通
        /// </summary>
        /// <param name="id">流通ID</param>
        public void EndFlow(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["IdIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else
            {
                // Tells a running TransFlow loop to stop at its next chunk check. The end frame
                // below is sent whether or not a transfer is running.
                isStopFlowTrans = true;

                byte[] sendContent = new byte[6];
                // BitConverter gives the bytes in machine order; they are written in reverse. On a
                // little-endian machine, offset 1024 (0x00000400) goes out as 00 00 04 00, high
                // byte first.
                byte[] times = BitConverter.GetBytes(mapOffset);//地图偏移量

                // The id uses the same two-byte, high-byte-first encoding as StartFlowTrans, with
                // the same exceptions for text that is not numeric or out of range.
                sendContent[0] = Convert.ToByte(Convert.ToInt32(id) / 256);
                sendContent[1] = Convert.ToByte(Convert.ToInt32(id) % 256);
                sendContent[2] = times[3];
                sendContent[3] = times[2];
                sendContent[4] = times[1];
                sendContent[5] = times[0];

                string txStr = SingletonInfo.GetInstance().globalresdic["FlowEnd"].ToString();
                WiFiMcuSever.SendData(0x29, sendContent, out BaseRsp rsp, SendProtocolVer, txStr);

                // The button is enabled here at once. A still-running TransFlow task sends the
                // same signal again when its loop exits.
                Messenger.Default.Send<bool>(true, MessengerCmd.SetFlowTransBtnFlag);
            }
        }

        /// <summary>
        ///红外测试
        /// </summary>
        public void InfraredTest()
        {
            string strData = SingletonInfo.GetInstance().globalresdic["InfraredTestTX"].ToString();
            // Command 0x2F with no payload. StartInfraredTest shows the result byte of the reply.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x2f, null, out BaseRsp rsp, SendProtocolVer, strData);
        }
        /// <summary>
        /// 上报命令
        /// </summary>
        public void ReportCmd(DPCmdInfo cmdInfo, byte cmd)
        {
            string strData = SingletonInfo.GetInstance().globalresdic["CmdRpTX"].ToString();
            // The caller picks the command byte, and the DP bytes from cmdInfo are sent as they
            // are.
            WiFiMcuSever.SendData<byte[], BaseRsp>(cmd, cmdInfo.DpCmdBytes, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 数据透传
        /// </summary>
        /// <param name="dpCmdBytes"></param>
        /// <param name="cmd"></param>
        public void ReportCmd(byte[] dpCmdBytes, byte cmd)
        {
            string strData = SingletonInfo.GetInstance().globalresdic["CmdRpTX"].ToString();
            // Same as the overload above but takes the payload bytes directly, with the generic
            // types inferred from the arguments.
            WiFiMcuSever.SendData(cmd, dpCmdBytes, out BaseRsp rsp, SendProtocolVer, strData);
        }

        /// <summary>
        /// 串口配网信息下发
        /// </summary>
        /// <param name="ssid">ssid</param>
        /// <param name="token">token</param>
        /// <param name="pwd">wifi密码</param>
        public void ConfNet(string ssid, string token, string pwd)
        {
            // Fields are checked in the order SSID, token, password. Only the first empty one is
            // reported, and nothing is sent.
            if (string.IsNullOrEmpty(ssid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterSsid"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else if (string.IsNullOrEmpty(token))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterToken"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else if (string.IsNullOrEmpty(pwd))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else
            {
                SerialPortConfNetInfo model = new SerialPortConfNetInfo
                {
                    SSID = ssid,
                    Password = pwd,
                    Token = token
                };
                // Command 0x2A with the SerialPortConfNetInfo object as payload. RecvConfNet shows
                // the result code of the reply.
                WiFiMcuSever.SendData(0x2a, model, out BaseRsp rsp, SendProtocolVer);
            }
        }

        /// <summary>
        /// 请求获取Mac地址
        /// </summary>
        public void GetModuleMac()
        {
            // Command 0x2D with no payload. RecvModuleMac formats the six MAC bytes of the reply.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x2d, null, out BaseRsp rsp, SendProtocolVer);
        }

        /// <summary>
        /// 上报多地图内容
        /// </summary>
        /// <param name="id">MapSession</param>
        /// <param name="dataList">地图对象</param>
        public void TransMultiMapInfo(int ver, int? id, ObservableCollection<MultiMapModel> dataList)
        {
            // A second multi-map transfer is refused while one is running. The flag is set inside
            // the background task and cleared in its finally block.
            if (isAtTransMulti)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["TransferringFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The session id is required because every chunk frame carries it.
            if (id == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterSessionId"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // Only entries the user has checked are sent, and they keep the order of the
            // collection.
            List<MultiMapModel> list = dataList.Cast<MultiMapModel>().ToList().Where(p => p.IsChecked).ToList();

            if (list == null || list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterMapInfo"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // IsMapInfoCorrect shows its own message for the first problem it finds, so this
            // method only returns.
            if (!IsMapInfoCorrect(list))
            {
                return;
            }

            // Each chunk may wait up to 20 s in IsContinueTrans, so the whole transfer runs on a
            // background task.
            Task.Run(() =>
            {
                List<byte> datas = new List<byte>();
                // Any return from the try block, including a missing or empty file and a chunk
                // that failed for good, still reaches finally and clears this flag.
                isAtTransMulti = true;
                try
                {
                    foreach (var item in list)
                    {
                        // The file is checked again here, since it can disappear between
                        // validation and the moment its turn comes. A missing or empty file ends
                        // the whole transfer, not just that entry.
                        if (!File.Exists(item.FilePath))
                        {
                            CommonPara.Log.Info($"{CommonPara.DebugMcuName}-多地图文件传输时，文件不存在，路径：{item.FilePath}");
                            Messenger.Default.Send($"{item.FilePath}\r\n{SingletonInfo.GetInstance().globalresdic["MapFileNoExist"].ToString()}", MessengerCmd.SendCommonMessageShow);
                            return;
                        }
                        byte[] fileData = FileHelp.GetBinContent(item.FilePath);
                        if (fileData == null || fileData.Length == 0)
                        {
                            CommonPara.Log.Info($"{CommonPara.DebugMcuName}-多地图文件传输时，文件内容为空，路径：{item.FilePath}");
                            Messenger.Default.Send($"{item.FilePath}\r\n{SingletonInfo.GetInstance().globalresdic["FlowFileNull"].ToString()}", MessengerCmd.SendCommonMessageShow);
                            return;
                        }
                        // Ceiling division. Example: 2500 bytes with EveryLen 1024 gives times 3.
                        int times = fileData.Length / item.EveryLen;
                        if (fileData.Length % item.EveryLen != 0)
                        {
                            times += 1;
                        }
                        for (int i = 0; i < times; i++)
                        {
                            // Cleared before each send, so only a reply to this chunk can set it
                            // to true for IsContinueTrans.
                            isTransMultiOk = null;
                            // Chunk layout: protocol version byte, session id, map id byte,
                            // processing mode byte, offset, then the chunk bytes.
                            datas.Add((byte)ver);
                            datas.AddRange(Function.Int2ByteArray(id.Value));
                            datas.Add((byte)item.MapId.Value);
                            datas.Add((byte)(int)(item.ProcessingMode.Key));
                            // True only on the last pass of a file whose length is not a multiple
                            // of EveryLen; there (times - 1) * EveryLen equals i * EveryLen.
                            // Example: 2500 bytes gives offset 2048 and 452 bytes on pass 2. A
                            // 2048-byte file never enters this branch.
                            if ((i + 1) * item.EveryLen > fileData.Length)
                            {
                                datas.AddRange(Function.Int32toByte((times - 1) * item.EveryLen));
                                datas.AddRange(fileData.Skip((times - 1) * item.EveryLen).Take(fileData.Length - (times - 1) * item.EveryLen).ToArray());
                            }
                            else
                            {
                                datas.AddRange(Function.Int32toByte(i * item.EveryLen));
                                datas.AddRange(fileData.Skip(i * item.EveryLen).Take(item.EveryLen).ToArray());
                            }
                            // Sent without retry text. If no confirmation comes, IsContinueTrans
                            // sends the same bytes again.
                            WiFiMcuSever.SendData(0x30, datas.ToArray(), out BaseRsp rsp, SendProtocolVer);
                            // A chunk that still fails after all resends ends the transfer, and
                            // the remaining chunks and files are skipped.
                            if (!IsContinueTrans(datas.ToArray()))
                            {
                                return;
                            }
                            datas.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonPara.Log.Error($"{CommonPara.DebugMcuName}-多地图传输文件失败：{ex}");
                    Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    // Runs on every way out of the task, so a failed or aborted transfer does not
                    // block the next call.
                    isAtTransMulti = false;
                }
            });
        }

        /// <summary>
        /// 判断多地图数据是否正确
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool IsMapInfoCorrect(List<MultiMapModel> list)
        {
            // Checks are made in order over the whole list: every map id is set, then every path
            // is filled in, then every file exists, then every EveryLen is within 1 to 1024. The
            // first rule broken by any entry is reported.
            if (list.FindIndex(p => !p.MapId.HasValue) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterMapId"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }
            else if (list.FindIndex(p => string.IsNullOrEmpty(p.FilePath)) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterMapFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }
            else if (list.FindIndex(p => !File.Exists(p.FilePath)) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["MapFileNoExist"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }
            else if (list.FindIndex(p => (p.EveryLen > 1024 || p.EveryLen <= 0)) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["MapEveryLenOut"].ToString(), MessengerCmd.SendCommonMessageShow);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否可以继续传输
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsContinueTrans(byte[] data)
        {
            // First waits up to 5 s, 50 polls of 100 ms, for RecvMultiMapTrans to set
            // isTransMultiOk to true. A false value does not end this wait early.
            for (int i = 0; i < 50; i++)
            {
                if (isTransMultiOk == true)
                {
                    return true;
                }
                Thread.Sleep(100);
            }
            // Then up to three resends of the same chunk, each with its own 5 s wait, so the
            // longest total wait is about 20 s before giving up.
            for (int i = 0; i < 3; i++)
            {
                // The text shows why the chunk is resent: still null means no reply arrived, false
                // means the module reported a failure. The flag is cleared just after, ready for
                // the resend's reply.
                string txStr = isTransMultiOk == null ? SingletonInfo.GetInstance().globalresdic["ReReportMapInfo"].ToString() : SingletonInfo.GetInstance().globalresdic["FailToReReportMap"].ToString();
                isTransMultiOk = null;
                WiFiMcuSever.SendData(0x30, data, out BaseRsp rsp, SendProtocolVer, txStr);
                for (int j = 0; j < 50; j++)
                {
                    if (isTransMultiOk == true)
                    {
                        return true;
                    }
                    Thread.Sleep(100);
                }
            }
            return false;
        }

        /// <summary>
        /// 上报数据点状态
        /// </summary>
        public void ReportDpStatus()
        {
            // Nothing is sent without DP definitions; the case is only logged.
            if (WiFiDataPoint == null || WiFiDataPoint.Dp_Data == null || WiFiDataPoint.Dp_Data.Count <= 0)
            {
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-状态上报（同步）无数据");
                return;
            }
            // Sends one status frame per DP and waits for each reply, so it runs on a background
            // task.
            Task.Run(() =>
            {
                List<byte> dpList = new List<byte>();
                foreach (var item in WiFiDataPoint.Dp_Data)
                {
                    if (isClosePort)
                    {
                        return;
                    }
                    // DPs in the down-only mode are skipped, since they have no status to send.
                    if (item.Mode == CommonPara.DpOnlyDown)
                    {
                        continue;
                    }
                    dpList.Clear();
                    // Frame starts with the DP id byte. For types other than raw and obj, only
                    // this byte is sent.
                    dpList.Add((byte)(item.Id));
                    switch (item.Type)
                    {
                        // A raw DP is sent as type 0x00, length 0x0001 and one data byte 0x01.
                        case "raw":
                            dpList.Add(0x00);
                            dpList.Add(0x00);
                            dpList.Add(0x01);
                            dpList.Add(0x01);
                            break;
                        case "obj":
                            SetObjDpInfo(item, dpList);
                            break;
                    }
                    string txStr = SingletonInfo.GetInstance().globalresdic["StateRpTX"].ToString();
                    // Cleared before each send. SyncStatus sets it to true or false when a reply
                    // with command 0x23 arrives.
                    isGetResult = null;
                    WiFiMcuSever.SendData(0x22, dpList.ToArray(), out BaseRsp rsp, SendProtocolVer, txStr);
                    // Waits up to 5 s, in 100 ms polls, for any reply, and leaves at once if the
                    // port is being closed.
                    for (int j = 0; j < 50; j++)
                    {
                        if (isClosePort)
                        {
                            return;
                        }
                        if (isGetResult != null)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    // A missing reply is shown as an error and ends the loop, so later DPs are not
                    // sent. A reply that reports failure, where isGetResult is false, does not
                    // stop the loop.
                    if (isGetResult == null)
                    {
                        WiFiFrameMsg msg = new WiFiFrameMsg()
                        {
                            msg = SingletonInfo.GetInstance().globalresdic["StatusEscalationTimeOut"].ToString(),
                            state = DataState.Receive,
                            timestamp = Function.Gettimestamp(),
                            msgType = MsgType.Error
                        };
                        SendToShowControl(msg);
                        break;
                    }
                }
            });
        }

        /// <summary>
        /// 获取模块联网状态
        /// </summary>
        public void GetNetStatus()
        {
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x2b, null, out BaseRsp rsp, SendProtocolVer);
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 数据处理回调事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="frame"></param>
        private void DataRecieved(object sender, WiFiFrame frame)
        {
            try
            {
                // The frame is joined back into bytes only to log it as hex before it is decoded.
                var framedata = CommunicationHelper.ConvertFrameToBytes(frame, FrameFieldType.Cmd | FrameFieldType.Data | FrameFieldType.Len | FrameFieldType.Header | FrameFieldType.Version).ToArray();
                CommonPara.Log.Info($"{CommonPara.DebugMcuName}-接收的串口数据为：{Function.ByteToHexStr(framedata)}");
                // Handlers run on the receive callback's thread and may reply from there through
                // SendData.
                DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                // Any exception in a handler, such as indexing past a short Data array, is logged
                // and shown here and goes no further.
                CommonPara.Log.Error($"{CommonPara.DebugMcuName}接收串口数据异常：{ex}");
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 判断接收数据的长度是否与预期相同
        /// </summary>
        /// <param name="len">预期Data长度加version</param>
        /// <param name="frame"></param>
        /// <param name="title">长度错误时打印的界面标题</param>
        /// <returns></returns>
        private bool IsDataLenLegal(int len, WiFiFrame frame, string title)
        {
            // Judging by the callers, 7 is the size of a frame with no data bytes: handlers that
            // expect one data byte pass 8, and GetSystemTime passes 14 for seven. A mismatch shows
            // the frame with the caller's title and skips the handler.
            int datalenth = frame.GetReceiveLen();
            if (len == datalenth)
            {
                return true;
            }
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = title,
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
            return false;
        }

        /// <summary>
        /// 帧格式转换
        /// </summary>
        /// <param name="frame"></param>
        private void DataAnalysis(WiFiFrame frame)
        {
            // Dispatch on the single command byte. The set of cases decides which incoming frames
            // get an answer.
            switch (frame.CMD[0])//命令
            {
                case 0x00://心跳包
                    BeatsTest(frame);
                    break;
                case 0x01://获取产品信息
                    GetProductInfo(frame);
                    break;
                case 0x02://获取MCU当前工作模式
                    GetMCUWorkModel(frame);
                    break;
                case 0x03://上报WiFi状态
                    ReportDevConnectStatus(frame);
                    break;
                case 0x04://重置WiFi
                    ResetWiFi(frame);
                    break;
                case 0x05://重置WiFi，进入配置模式
                    ResetWiFiConfModel(frame);
                    break;
                case 0x06://收到命令
                    SendCmd(frame);
                    break;
                case 0x08://查询收到状态
                    QueryStatus(frame);
                    break;
                case 0x09://获取升级包信息
                    GetUpdateInfo(frame);
                    break;
                case 0x0A://启动升级
                    StartUpdate(frame);
                    break;
                case 0x0B://传输数据
                    TransferUpdateFile(frame);
                    break;
                case 0x0C://获取系统时间
                    GetSystemTime(frame);
                    break;
                case 0x1c://获取本地时间
                    GetLocalTime(frame);
                    break;
                case 0x0D://进入测试模式
                    EnterTest(frame);
                    break;
                case 0x0E://wifi功能测试
                    WiFiFunctionTest(frame);
                    break;
                case 0x0F://获取WiFI模块内存剩余大小
                    GetModuleMemory(frame);
                    break;
                case 0x10://设置低功耗模式
                    SetLowPowerModel(frame);
                    break;
                case 0x11://上报统计数据
                    ReportStatisticalData(frame);
                    break;
                case 0x20://打开天气功能
                    OpenWeatherFunction(frame);
                    break;
                case 0x21://下发天气数据
                    SendWeatherData(frame);
                    break;
                case 0x23://状态上报（同步）
                    SyncStatus(frame);
                    break;
                case 0x24://获取信号强度
                    GetSignalStrength(frame);
                    break;
                case 0x25://关闭心跳
                    ReportCloseHeart(frame);
                    break;
                case 0x26://开启流通服务
                    OpenStreamServer(frame);
                    break;
                case 0x27://开启数据传输
                    OpenStreamTransfer(frame);
                    break;
                case 0x28://数据传输
                    TransferStreamData(frame);
                    break;
                case 0x29://告知传输结束
                    EndTransferStreamData(frame);
                    break;
                case 0x2a://上报串口配网信息
                    RecvConfNet(frame);
                    break;
                case 0x2b://查询联网状态
                    RecvNetStatus(frame);
                    break;
                case 0x2c://发送功能测试指令（遥控测试）
                    RecvFuncTestEx(frame);
                    break;
                case 0x2d://获取模块mac地址
                    RecvModuleMac(frame);
                    break;
                case 0x2e://状态上报（红外）
                    ReportInfraredStatus(frame);
                    break;
                case 0x2f://红外测试
                    StartInfraredTest(frame);
                    break;
                case 0x30://多地图数据传输
                    RecvMultiMapTrans(frame);
                    break;
                case 0x31://规定帧长度
                    RecvPackageSizeNotify(frame);
                    break;
                case 0x32://PC端收到模块文件下载请求
                    RecvFileTrans(frame);
                    break;
                // Every command byte not listed, including 0x07 and 0x22 which this class only
                // sends, is shown as an error frame with no answer.
                default://请求数据异常|未定义命令
                    Default(frame);
                    break;
            }
        }

        //心跳处理
        private void BeatsTest(WiFiFrame frame)
        {
            // A heartbeat must have no data bytes. Any other length is shown as an error and gets
            // no answer.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_HeartLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            //上报第一次心跳
            if (!isFirstHeart)
            {
                string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_FirstHeart"].ToString();
                // The first heartbeat since Start is answered with 0x00, and isFirstHeart then
                // switches every later answer to 0x01.
                WiFiMcuSever.SendData(0x00, new byte[] { 0x00 }, out BaseRsp rsp, SendProtocolVer, txStr);
                isFirstHeart = true;
            }
            else//心跳
            {
                string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_Heart"].ToString();
                WiFiMcuSever.SendData(0x00, new byte[] { 0x01 }, out BaseRsp rsp, SendProtocolVer, txStr);
            }
        }

        //获取产品信息
        private void GetProductInfo(WiFiFrame frame)
        {
            // Expects a request with no data bytes. The answer needs WiFiDataPoint, because the
            // product key comes from it.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_PdLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            // Without DP definitions no product key exists, so only a message is shown and the
            // module gets no answer.
            if (WiFiDataPoint == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            string mode = "";
            // Maps the pairing mode to the digit placed in the JSON "m" field.
            if ((int)NetConnectType == (int)NetConnectType.LowPower)
            {
                mode = "1";
            }
            else if ((int)NetConnectType == (int)NetConnectType.Special)
            {
                mode = "2";
            }
            else
            {
                mode = "0";
            }
            // Example: product key K, version 1.0 and LowPower mode give
            // {"p":"K","v":"1.0","m":1}; the mode is written without quotes. The string is sent as
            // UTF-8.
            string data = "{\"p\":\"" + WiFiDataPoint.Pro_Key + "\",\"v\":\"" + CurrentMcuVer + "\",\"m\":" + mode + "}";
            byte[] sendbuff = System.Text.Encoding.UTF8.GetBytes(data);
            // Only the descriptive text passed with the send uses the readable mode name from
            // GetNetConnectShowName. The payload uses the digit.
            string strData = SingletonInfo.GetInstance().globalresdic["WIFI_SendPd"].ToString() + "PRO_KEY:" + WiFiDataPoint.Pro_Key + " MCU_Ver:" + CurrentMcuVer + " Config_Mode:" + GetNetConnectShowName(NetConnectType) + ")TX：";
            WiFiMcuSever.SendData(0x01, sendbuff, out BaseRsp rsp, SendProtocolVer, strData);
        }

        //获取显示配置方式材质
        private string GetNetConnectShowName(NetConnectType type)
        {
            // Same three-way split as the mode digit in GetProductInfo, returning the display text
            // looked up for each mode.
            if ((int)type == (int)NetConnectType.LowPower)
            {
                return SingletonInfo.GetInstance().globalresdic["LowPower"].ToString();
            }
            else if ((int)type == (int)NetConnectType.Special)
            {
                return SingletonInfo.GetInstance().globalresdic["Special"].ToString();
            }
            else
            {
                return SingletonInfo.GetInstance().globalresdic["Default"].ToString();
            }
        }

        //获取模块工作状态
        private void GetMCUWorkModel(WiFiFrame frame)
        {
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RqMCUMode"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            // In MCUandModule mode, command 0x02 is answered with no payload. Otherwise the answer
            // carries the LED and reset port numbers.
            if (ModuleWorkModel == ModuleWorkModel.MCUandModule)//模组模式
            {
                string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_RpWifiModeCo"].ToString();
                WiFiMcuSever.SendData<byte[], BaseRsp>(0x02, null, out BaseRsp rsp, SendProtocolVer, txStr);
            }
            else
            {
                // The ports must fit in one byte each, since Convert.ToByte would throw otherwise.
                // A bad value shows a message and no answer is sent.
                if (DataModel.LedPort < 0 || DataModel.LedPort > 255)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["LedPortErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                else if (DataModel.ResetPort < 0 || DataModel.ResetPort > 255)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ResetPortErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                }
                else
                {
                    string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_RpWifiModeSf"].ToString();
                    // Answer payload: LED port byte first, then reset port byte.
                    byte[] strdata = new byte[] { Convert.ToByte(DataModel.LedPort), Convert.ToByte(DataModel.ResetPort) };
                    WiFiMcuSever.SendData(0x02, strdata, out BaseRsp rsp, SendProtocolVer, txStr);
                }
            }

        }

        //上报WiFi连接状态
        private void ReportDevConnectStatus(WiFiFrame frame)
        {
            // A status report carries exactly one data byte, the state code read below.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RpWifiModeLen"].ToString()))
            {
                return;
            }

            //非模组模式，无需上报
            if (ModuleWorkModel != ModuleWorkModel.MCUandModule)
            {
                // Outside MCUandModule mode the report is shown as an error and returns, so no
                // acknowledgement is sent and the UI status is not updated.
                WiFiFrameMsg noNeedMsg = new WiFiFrameMsg()
                {
                    Data = frame,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msg = SingletonInfo.GetInstance().globalresdic["WIFI_NoNeedRp"].ToString(),
                    msgType = MsgType.Error
                };
                SendToShowControl(noNeedMsg);
                return;
            }
            else
            {
                WiFiFrameMsg msg = new WiFiFrameMsg()
                {
                    Data = frame,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
                };
                SendToShowControl(msg);
            }
            // The report is acknowledged with an empty 0x03 frame before the state is decoded.
            string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_RtRpState"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x03, null, out BaseRsp rsp, SendProtocolVer, txStr);

            string state = "";
            // Codes 0 to 4 pick WIFI_State0 to WIFI_State4, and any other code picks WIFI_State5.
            if (frame.Data[0] == 0x00)
            {
                state = "WIFI_State0";
            }
            else if (frame.Data[0] == 0x01)
            {
                state = "WIFI_State1";
            }
            else if (frame.Data[0] == 0x02)
            {
                state = "WIFI_State2";
            }
            else if (frame.Data[0] == 0x03)
            {
                state = "WIFI_State3";
            }
            else if (frame.Data[0] == 0x04)
            {
                state = "WIFI_State4";
            }
            else
            {
                state = "WIFI_State5";
            }

            // The resource key itself, not its text, is sent to the UI, which resolves it.
            Messenger.Default.Send<string>(state, MessengerCmd.WiFiModuelWorkStatus);
        }

        //重置WiFi
        private void ResetWiFi(WiFiFrame frame)
        {
            // ResetWiFi and ResetWiFiConfModel only check for an empty data part and show a
            // confirmation. Neither sends an answer.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RstLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["WIFI_RstOK"].ToString()
            };
            SendToShowControl(msg);
        }

        //WiFi进入配置模式
        private void ResetWiFiConfModel(WiFiFrame frame)
        {
            // Reply to the 0x05 sent by SetAPModel or SetEZModel.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RstCsLen"].ToString()))
            {
                return;
            }
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["WIFI_RstCsOK"].ToString()
            };
            SendToShowControl(msg);
        }

        //收到命令数据
        private void SendCmd(WiFiFrame frame)
        {
            // dataLen is the number of data bytes, the received length less the 7 bytes of a frame
            // with no data. i is the index of the current DP record in frame.Data.
            int dataLen = frame.GetReceiveLen() - 7;
            int i = 0;
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString();
            SendToShowControl(msg);

            // Walks the DP records one after another: id (1 byte), type (1), length (2, high byte
            // first), then the value. ShowDpInfo moves i past each record.
            while (i < dataLen)
            {
                // An id with no definition stops processing of the whole frame. A null
                // WiFiDataPoint throws here and is caught in DataRecieved.
                DpDataItem item = WiFiDataPoint.Dp_Data.Find(p => p.Id == frame.Data[i]);
                if (item == null)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["CmdSendErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                // A command to a report-only DP is flagged as an error but still processed and
                // answered.
                if ("ro".Equals(item.Mode))
                {
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WnNumber"].ToString() + item.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + item.Name + SingletonInfo.GetInstance().globalresdic["OnlyReport"].ToString();
                    msg.msgType = MsgType.Error;
                    SendToShowControl(msg);
                }

                // The type byte at i + 1 must agree with the DP definition: obj DPs by property
                // type, raw DPs only with 0x00. A mismatch stops the frame.
                if ("obj".Equals(item.Type))
                {
                    if (!IsObjTypeCorrect(i + 1, frame, item))
                    {
                        return;
                    }
                }
                else if ("raw".Equals(item.Type))
                {
                    if (!IsRawTypeCorrect(i + 1, frame, item))
                    {
                        return;
                    }
                }

                string txt = "";
                // Decodes the value into txt and moves i to the next record. A decoding error
                // stops the frame before any answer.
                if (!ShowDpInfo(frame, item, ref i, ref txt))
                {
                    return;
                }

                // DPs in "wr" mode get no 0x07 answer. The others echo the entire frame.Data once
                // per record, with that record's decoded text.
                if (!"wr".Equals(item.Mode))
                {

                    WiFiMcuSever.SendData(0x07, frame.Data, out BaseRsp rsp, SendProtocolVer, SingletonInfo.GetInstance().globalresdic["CmRtTX"].ToString() + "\r\n" + txt);
                }

            }

        }

        /// <summary>
        /// 判断数据为obj类型时，数据是否正确
        /// </summary>
        /// <param name="index"></param>
        /// <param name="frame"></param>
        /// <param name="dp"></param>
        private bool IsObjTypeCorrect(int index, WiFiFrame frame, DpDataItem dp)
        {
            // Each property type expects one type byte: bool 0x01, value 0x02, string 0x03, enum
            // 0x04, bitmap 0x05. An unknown property type always fails.
            bool flag = true;
            switch (dp.Property.Type)
            {
                case "bool":
                    flag = (0x01 == frame.Data[index]);
                    break;
                case "value":
                    flag = (0x02 == frame.Data[index]);
                    break;
                case "string":
                    flag = (0x03 == frame.Data[index]);
                    break;
                case "enum":
                    flag = (0x04 == frame.Data[index]);
                    break;
                case "bitmap":
                    flag = (0x05 == frame.Data[index]);
                    break;
                default:
                    flag = false;
                    break;
            }
            if (!flag)
            {
                WiFiFrameMsg msg = new WiFiFrameMsg()
                {
                    Data = frame,
                    state = DataState.Receive,
                    timestamp = Function.Gettimestamp(),
                    msgType = MsgType.Error
                };
                msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataTypeIncorrect"].ToString();
                SendToShowControl(msg);
            }
            return flag;
        }

        /// <summary>
        /// 判断数据为raw类型时，数据是否正确
        /// </summary>
        /// <param name="index"></param>
        /// <param name="frame"></param>
        /// <param name="dp"></param>
        private bool IsRawTypeCorrect(int index, WiFiFrame frame, DpDataItem dp)
        {
            // Raw DPs must carry type byte 0x00. Anything else is shown as a type error.
            if (frame.Data[index] == 0x00)
            {
                return true;
            }
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataTypeIncorrect"].ToString();
            SendToShowControl(msg);
            return false;
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="dp"></param>
        /// <param name="index"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool ShowDpInfo(WiFiFrame frame, DpDataItem dp, ref int index, ref string text)
        {
            string type = "";
            int len = 0;
            string data = "";
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            // The type byte of the record chooses the decoding. Every branch reads the two-byte
            // length at index + 2 and moves index by len + 4 (id, type and two length bytes plus
            // the value).
            switch (frame.Data[index + 1])
            {
                case 0x00://raw类型
                    type = "raw";
                    // Raw values are shown as lowercase hex pairs separated by spaces, with no
                    // length limit.
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    for (int j = 0; j < len; j++)
                    {
                        data = data + frame.Data[index + j + 4].ToString("x2") + " ";
                    }
                    index += len + 4;
                    break;
                case 0x01://bool类型
                    type = "bool";
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    // bool and enum values must be exactly one byte long, and value must be
                    // exactly four. Other lengths are shown as a length error.
                    if (len != 0x01)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataLen"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    data = frame.Data[index + 4].ToString();
                    index += len + 4;
                    break;
                case 0x02://value类型
                    type = "value";
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    if (len != 0x04)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataLen"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    // Four bytes, high byte first. Example: 00 00 01 2C gives 300.
                    data = ((frame.Data[index + 4] << 24) + (frame.Data[index + 5] << 16) + (frame.Data[index + 6] << 8) + frame.Data[index + 7]).ToString();
                    index += len + 4;
                    break;
                case 0x03://string类型
                    type = "string";
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    // The string is cut out of the whole data part converted by
                    // Function.ByteToString, starting at the value's position.
                    data = Function.ByteToString(frame.Data).Substring(index + 4, len);
                    index += len + 4;
                    break;
                case 0x04://enum类型
                    type = "enum";
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    if (len != 1)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataLen"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    // The enum byte is an index into Range, so an empty Range or an index at or
                    // past its end is rejected. Example: Range of 3 entries accepts 0 to 2.
                    if (dp.Property.Range == null || dp.Property.Range.Count <= 0)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["DataIg"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataEmpty"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    // With an empty Range the check above has already returned, so this index
                    // check always has entries to compare against.
                    if (frame.Data[index + 4] >= dp.Property.Range.Count)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["DataIg"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["EnumNoExist"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    data = dp.Property.Range[frame.Data[index + 4]].ToString();
                    index += len + 4;
                    break;
                case 0x05://bitmap类型
                    type = "bitmap";
                    if (dp.Property.Label == null || dp.Property.Label.Count <= 0)
                    {
                        msg.msg = SingletonInfo.GetInstance().globalresdic["DataIg"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataEmpty"].ToString();
                        SendToShowControl(msg);
                        return false;
                    }
                    len = frame.Data[index + 2] << 8 | frame.Data[index + 3];
                    data = "";
                    // The last value byte holds labels 0 to 7, the one before it labels 8 to 15,
                    // and so on. Example: 10 labels and bytes 01 02 give label 1 from the last
                    // byte and label 8 from the first byte, in that order.
                    for (int j = (len - 1); j >= 0; j--)                                                               //按字节遍历比特
                    {
                        for (int k = 0; k < dp.Property.Label.Count - ((len - 1 - j) * 8); k++)                        //遍历比特偏移量
                        {
                            if (0x01 << k == (frame.Data[index + 4 + j] & (0x01 << k)))
                            {
                                data = data + dp.Property.Label[k + (len - 1 - j) * 8].ToString() + " ";
                            }
                        }
                    }
                    index += len + 4;
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["ErrNumber"].ToString() + dp.Id + SingletonInfo.GetInstance().globalresdic["DpNo"].ToString() + dp.Name + SingletonInfo.GetInstance().globalresdic["DataTypeUnknown"].ToString();
                    SendToShowControl(msg);
                    return false;
            }
            // The text for the 0x07 answer's description. It is set only when decoding succeeds.
            text = "dpid:" + dp.Id + "\r\nname:" + dp.Name + "\r\ntype:" + type + "\r\nvalue:" + data;
            return true;
        }

        //查询WiFi接收状态
        private void QueryStatus(WiFiFrame frame)
        {
            // A status query has no data bytes. Once shown, every DP status is sent at once, with
            // no waiting for replies.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RqLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            // Runs in the background and sends one 0x07 frame per DP, 20 ms apart. Unlike
            // ReportDpStatus, it neither checks isClosePort nor waits for replies.
            Task.Run(() =>
            {
                List<byte> dpList = new List<byte>();
                if (WiFiDataPoint == null || WiFiDataPoint.Dp_Data == null || WiFiDataPoint.Dp_Data.Count <= 0)
                {
                    return;
                }

                foreach (var item in WiFiDataPoint.Dp_Data)
                {
                    if (item.Mode == CommonPara.DpOnlyDown)
                    {
                        continue;
                    }
                    dpList.Clear();
                    // Only the first byte of the id from BitConverter is used, which is the low
                    // byte on a little-endian machine.
                    dpList.Add(BitConverter.GetBytes(item.Id)[0]);
                    switch (item.Type)
                    {
                        case "raw":
                            dpList.Add(0x00);
                            dpList.Add(0x00);
                            dpList.Add(0x01);
                            dpList.Add(0x01);
                            break;
                        case "obj":
                            SetObjDpInfo(item, dpList);
                            break;
                    }
                    string txStr = SingletonInfo.GetInstance().globalresdic["StateRpTX"].ToString();
                    // Each frame holds a single DP, built by the same rules as in ReportDpStatus.
                    WiFiMcuSever.SendData(0x07, dpList.ToArray(), out BaseRsp rsp, SendProtocolVer, txStr);
                    Thread.Sleep(20);
                }
            });

        }

        /// <summary>
        /// 数据类型为obj的设备，发送数据列表添加数据部分的内容
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dpList"></param>
        private void SetObjDpInfo(DpDataItem item, List<byte> dpList)
        {
            // Appends type byte, two-byte length (high byte first) and a default value for an obj
            // DP. A property type not listed appends nothing.
            switch (item.Property.Type)
            {
                // bool: length 1, value 0x01.
                case "bool":
                    dpList.Add(0x01);
                    dpList.Add(0x00);
                    dpList.Add(0x01);
                    dpList.Add(0x01);
                    break;
                case "value":
                    // value: the definition's Min, sent as four bytes high byte first. Example:
                    // Min -5 gives FF FF FF FB. A Min that cannot be parsed as an int throws.
                    int value = Int32.Parse(item.Property.Min.ToString());
                    dpList.Add(0x02);
                    dpList.Add(0x00);
                    dpList.Add(0x04);
                    dpList.Add((byte)(value >> 24));
                    dpList.Add((byte)((value >> 16) & 0xff));
                    dpList.Add((byte)((value >> 8) & 0xff));
                    dpList.Add((byte)((value) & 0xff));
                    break;
                case "string":
                    // string: length 1 with a fixed one-byte payload.
                    dpList.Add(0x03);
                    dpList.Add(0x00);
                    dpList.Add(0x01);
                    dpList.Add(0x61);
                    break;
                case "enum":
                    // enum: length 1, value 0x00, the first entry of the range.
                    dpList.Add(0x04);
                    dpList.Add(0x00);
                    dpList.Add(0x01);
                    dpList.Add(0x00);
                    break;
                case "bitmap":
                    dpList.Add(0x05);
                    dpList.Add(0x00);
                    // bitmap: one byte for every 8 labels, rounded up, and each byte set to 0x01.
                    // Example: 10 labels give length 2 and bytes 01 01.
                    dpList.Add((byte)((item.Property.Label.Count + 7) / 8));
                    for (int j = 0; j < ((item.Property.Label.Count + 7) / 8); j++)
                    {
                        dpList.Add(0x01);
                    }
                    break;
            }
        }

        //WiFi请求获取升级包信息
        private void GetUpdateInfo(WiFiFrame frame)
        {
            // One data byte. Codes 0 to 4 choose the message. Any other code leaves msg.msg unset,
            // but the frame is still shown.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_UgLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgNotSport"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgNotReady"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgRqFailed"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgNoNeed"].ToString();
                    break;
                case 0x04:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_UgNeed"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        //WiFi请求开始升级
        private void StartUpdate(WiFiFrame frame)
        {
            // Four data bytes expected. The buffers are reset and a new timestamped file name is
            // chosen, so the 0x0B frames that follow go to a fresh file.
            if (!IsDataLenLegal(11, frame, SingletonInfo.GetInstance().globalresdic["WIFI_UgRvLen"].ToString()))
            {
                return;
            }
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);
            // Clears the write buffer state left by an earlier upgrade. TransferUpdateFile
            // allocates a new buffer when it creates the file.
            updateIndex = 0;
            fileByte = null;
            // The file goes in the base class's generalDir, named with the time to the
            // millisecond.
            upgradePath = Path.Combine(generalDir, "update_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");
            // One-byte answer for command 0x0A, chosen from McuUgBuffer below.
            byte[] datas = new byte[1];
            //模组上报需要的mcu-buffer大小
            if (McuUgBuffer == "512")
            {
                datas[0] = 0x01;
            }
            else if (McuUgBuffer == "1024")
            {
                datas[0] = 0x02;
            }
            else
            {
                datas[0] = 0x00;
            }

            string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_UgStart"].ToString();
            WiFiMcuSever.SendData(0x0A, datas, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        /// <summary>
        /// Shared by StartUpdate and TransferUpdateFile: updateIndex is the byte count held in
        /// fileByte, and upgradePath is the target file that StartUpdate has to set first.
        /// </summary>
        private int updateIndex = 0;
        private byte[] fileByte;
        private string upgradePath;
        /// <summary>
        /// Incoming payloads are collected in a 10240-byte buffer and written to disk only when the
        /// buffer would fill or the transfer ends.
        /// </summary>
        private static readonly int writeLen = 10 * 1024;

        //WiFi模块传输数据
        private void TransferUpdateFile(WiFiFrame frame)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            // The first data frame after StartUpdate finds no file, creates it with its own
            // payload and allocates the buffer. Later frames take the buffering branch.
            if (File.Exists(upgradePath))
            {
                // Flushes when the buffer plus this payload would reach 10240 bytes, or when the
                // length field is 0x0004 (only the 4-byte header, the end of the transfer).
                // Example with 256-byte payloads: after 39 buffered frames (9984 bytes) the next
                // one triggers a write of 9984 + 256 bytes.
                if ((updateIndex + frame.Data.Length - 4) >= writeLen || (frame.DataLength[0] == 0x00 && frame.DataLength[1] == 0x04))
                {
                    using (BinaryWriter writer = new BinaryWriter(File.Open(upgradePath, FileMode.Append)))
                    {
                        if (updateIndex > 0)
                        {
                            writer.Write(fileByte, 0, updateIndex);
                        }
                        writer.Write(frame.Data, 4, frame.Data.Length - 4);
                        writer.Flush();
                        writer.Close();
                    }
                    updateIndex = 0;
                }
                else
                {
                    // The first 4 bytes of each Data are a header and are never written. The copy
                    // happens only when the total stays under writeLen, so the buffer cannot
                    // overrun.
                    Array.Copy(frame.Data, 4, fileByte, updateIndex, frame.Data.Length - 4);
                    updateIndex += (frame.Data.Length - 4);
                }
            }
            else
            {
                // FileMode.Create also empties a file that already exists at the path.
                using (BinaryWriter writer = new BinaryWriter(File.Open(upgradePath, FileMode.Create)))
                {
                    writer.Write(frame.Data, 4, frame.Data.Length - 4);
                    writer.Flush();
                    writer.Close();
                }
                fileByte = null;
                fileByte = new byte[writeLen];
                updateIndex = 0;
            }

            // A frame with a length field of exactly 4 has no payload and marks the end: the UI is
            // told and the buffer is released.
            if (frame.DataLength[0] == 0x00 && frame.DataLength[1] == 0x04)
            {
                Messenger.Default.Send<bool>(true, MessengerCmd.WiFiCurrentVer);
                fileByte = null;
            }

            string txStr = SingletonInfo.GetInstance().globalresdic["UgRv"].ToString();
            // Every 0x0B frame, including the last, is acknowledged with an empty 0x0B frame.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x0B, null, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        //上报WiFi系统时间
        private void GetSystemTime(WiFiFrame frame)
        {
            // Seven data bytes: a success flag, then year, month, day, hour, minute and second,
            // one byte each.
            if (!IsDataLenLegal(14, frame, SingletonInfo.GetInstance().globalresdic["WIFI_SysTimeLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // A zero flag means the module has no time, shown as an error. Otherwise each byte is
            // shown as a plain decimal number, so the year is the one byte as received.
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_SysTimeFailed"].ToString();
                msg.msgType = MsgType.Error;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_SysTime"].ToString() + frame.Data[1].ToString("d") + SingletonInfo.GetInstance().globalresdic["Year"].ToString() + frame.Data[2].ToString("d") + SingletonInfo.GetInstance().globalresdic["Month"].ToString() + frame.Data[3].ToString("d") + SingletonInfo.GetInstance().globalresdic["Day"].ToString() + frame.Data[4].ToString("d") + SingletonInfo.GetInstance().globalresdic["Hour"].ToString() + frame.Data[5].ToString("d") + SingletonInfo.GetInstance().globalresdic["Minute"].ToString() + frame.Data[6].ToString("d") + SingletonInfo.GetInstance().globalresdic["Second"].ToString();
            }

            SendToShowControl(msg);

        }

        /// <summary>
        /// 获取本地时间
        /// </summary>
        /// <param name="frame"></param>
        private void GetLocalTime(WiFiFrame frame)
        {
            // Eight data bytes: the seven of the system-time reply plus a weekday byte.
            if (!IsDataLenLegal(15, frame, SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTimeFailed"].ToString();
                msg.msgType = MsgType.Error;
                SendToShowControl(msg);
            }
            else
            {
                //查询星期（1-星期一 2-星期二 3-星期三 4-星期四 5-星期五 6-星期六 7-星期天）
                string week = "";
                // Weekday 1 to 7 selects a name. Any other value leaves the weekday text empty,
                // and the rest is still shown.
                switch (frame.Data[7])
                {
                    case 0x01:
                        week = SingletonInfo.GetInstance().globalresdic["Monday"].ToString();
                        break;
                    case 0x02:
                        week = SingletonInfo.GetInstance().globalresdic["Tuesday"].ToString();
                        break;
                    case 0x03:
                        week = SingletonInfo.GetInstance().globalresdic["Wednesday"].ToString();
                        break;
                    case 0x04:
                        week = SingletonInfo.GetInstance().globalresdic["Thursday"].ToString();
                        break;
                    case 0x05:
                        week = SingletonInfo.GetInstance().globalresdic["Friday"].ToString();
                        break;
                    case 0x06:
                        week = SingletonInfo.GetInstance().globalresdic["Saturday"].ToString();
                        break;
                    case 0x07:
                        week = SingletonInfo.GetInstance().globalresdic["Sunday"].ToString();
                        break;
                }
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_LocalTime"].ToString()
                        + frame.Data[1].ToString("d") + SingletonInfo.GetInstance().globalresdic["Year"].ToString()
                        + frame.Data[2].ToString("d") + SingletonInfo.GetInstance().globalresdic["Month"].ToString()
                        + frame.Data[3].ToString("d") + SingletonInfo.GetInstance().globalresdic["Day"].ToString()
                        + frame.Data[4].ToString("d") + SingletonInfo.GetInstance().globalresdic["Hour"].ToString()
                        + frame.Data[5].ToString("d") + SingletonInfo.GetInstance().globalresdic["Minute"].ToString()
                        + frame.Data[6].ToString("d") + SingletonInfo.GetInstance().globalresdic["Second"].ToString()
                        + week;
                SendToShowControl(msg);
            }
        }

        //请求模块进入测试模式
        private void EnterTest(WiFiFrame frame)
        {

            // A test-mode request has no data bytes and is acknowledged with an empty 0x0D frame.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_EnterLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);
            string txStr = SingletonInfo.GetInstance().globalresdic["EnterRt"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x0D, null, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        //WiFi模块功能测试
        private void WiFiFunctionTest(WiFiFrame frame)
        {
            // Two data bytes: result flag, then the signal strength on success or an error code on
            // failure.
            if (!IsDataLenLegal(9, frame, SingletonInfo.GetInstance().globalresdic["WIFI_WiFiTestLen"].ToString()))
            {
                return;
            }
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] == 0x01)
            {
                // The strength byte is shown without sign. GetSignalStrength subtracts 256
                // instead, turning 0xC4 (196) into -60.
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WiFiTestRssi"].ToString() + ": " + frame.Data[1].ToString("d");
                SendToShowControl(msg);
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WiFiTestFailed"].ToString() + "\r\n";
                msg.msgType = MsgType.Error;
                if (frame.Data[1] == 0x00)
                {
                    // Error code 0x00 and 0x01 each have their own text. Anything else counts as
                    // unknown.
                    msg.msg += SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOSSID"].ToString();
                }
                else if (frame.Data[1] == 0x01)
                {
                    msg.msg += SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOKEY"].ToString();
                }
                else
                {
                    msg.msg += SingletonInfo.GetInstance().globalresdic["UnknownErr"].ToString();
                }
                SendToShowControl(msg);
            }
        }

        //获取WiFi模块内存剩余数量
        private void GetModuleMemory(WiFiFrame frame)
        {
            // Four data bytes holding the free memory.
            if (!IsDataLenLegal(11, frame, SingletonInfo.GetInstance().globalresdic["WIFI_MemoryLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // High byte first. Example: 00 00 A0 00 gives 40960.
            int memory = (frame.Data[0] << 24) | (frame.Data[1] << 16) | (frame.Data[2] << 8) | frame.Data[3];
            msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_MemoryRest"].ToString() + memory.ToString("d") + SingletonInfo.GetInstance().globalresdic["WIFI_Byte"].ToString();
            SendToShowControl(msg);

            // The number and the key of its unit go to the memory display separately, so the UI
            // can place the unit text itself.
            MessageModel content = new MessageModel();
            content.Msg = memory.ToString("d");
            content.LanguageCmd = "WIFI_Byte";//单位，用于界面

            Messenger.Default.Send<MessageModel>(content, MessengerCmd.WiFiMemoryInfo);
        }

        //WiFi模块设置低功耗模式
        private void SetLowPowerModel(WiFiFrame frame)
        {

        }

        //WiFi模块上报统计数据
        private void ReportStatisticalData(WiFiFrame frame)
        {
            // One data byte: 0x01 counts as success, any other value as failure.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_StRpLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["StRpOK"].ToString();
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["StRpFailed"].ToString();
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);
        }

        //打开天气功能返回
        private void OpenWeatherFunction(WiFiFrame frame)
        {
            // Two data bytes: success flag 0x01, or an error code in the second byte.
            if (!IsDataLenLegal(9, frame, SingletonInfo.GetInstance().globalresdic["WIFI_WtLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WtOpenReturn"].ToString();
            // On success the frame is shown as it is. On failure, error code 1 or 2 picks a
            // reason, and anything else counts as unknown.
            if (frame.Data[0] == 0x01)
            {
                SendToShowControl(msg);
            }
            else
            {
                msg.msg += "\r\n";
                if (frame.Data[1] == 0x01)
                {
                    msg.msg += SingletonInfo.GetInstance().globalresdic["IllegalData"].ToString();
                }
                else if (frame.Data[1] == 0x02)
                {
                    msg.msg += SingletonInfo.GetInstance().globalresdic["AbnormalErr"].ToString();
                }
                else
                {
                    msg.msg += SingletonInfo.GetInstance().globalresdic["UnknownErr"].ToString();
                }
                msg.msgType = MsgType.Error;
                SendToShowControl(msg);
            }
        }

        //WiFi模块下发天气数据
        private void SendWeatherData(WiFiFrame frame)
        {
            // No fixed length here, because the number of weather records varies.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            // Frames with no data bytes or a zero status byte are shown as a failure with no
            // answer.
            if (frame.GetReceiveLen() < 8 || frame.Data[0] != 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WtRvFailed"].ToString();
                msg.msgType = MsgType.Error;
                SendToShowControl(msg);
                return;
            }

            // A length field below 4 is shown as "no weather data", also with no answer.
            int len = frame.DataLength[0] << 8 | frame.DataLength[1];
            if (len < 4)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WtRvEmpty"].ToString();
                msg.msgType = MsgType.Default;
                SendToShowControl(msg);
                return;
            }

            // Index in GetReceiveData's array of the first record's key-length byte, read below as
            // the byte after the status byte.
            int startIndex = 7;
            int keyLen = 0;
            string weatherKey = "";
            int weatherParam = 0;
            int weatherParamNew = 0;
            int weatherIntValue = 0;
            string weatherStrValue = "";
            int wverLen = 0;
            msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WtIs"].ToString();
            byte[] dataBytes = frame.GetReceiveData();
            List<string> successRsp = new List<string>();
            do
            {
                // Record layout: key length, key, type byte, value length, value. Example: 06
                // "w.temp" 00 04 00 00 00 17 starting at 7 puts the key at 8 to 13, the type at
                // 14, the value length at 15 and the value 23 at 16 to 19.
                keyLen = dataBytes[startIndex];
                weatherKey = Encoding.Default.GetString(dataBytes, startIndex + 1, keyLen);
                weatherParam = GetWeatherParam(weatherKey);
                weatherParamNew = dataBytes[startIndex + 1 + keyLen];
                // The type sent by the module must match the one configured for the key. An
                // unknown key gives 2, which differs from 0 or 1. On a mismatch the records
                // already decoded are listed, the failing key is named, and no answer is sent.
                if (weatherParam != weatherParamNew)
                {
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_WtType"].ToString();
                    if (successRsp.Count > 0)
                    {
                        msg.msg += $"\r\nSuccess:  {string.Join(",  ", successRsp.ToArray())}";
                    }
                    msg.msg += $"\r\nFailed:  {weatherKey}";
                    msg.msgType = MsgType.Error;
                    SendToShowControl(msg);
                    return;
                }

                weatherIntValue = 0;
                weatherStrValue = "";
                // Index of the value-length byte, which is the key-length byte plus the key plus
                // the type byte.
                wverLen = startIndex + 1 + keyLen + 1 + 1 - 1;
                var valueLen = dataBytes[wverLen];
                // Type 0 always reads four bytes high byte first, whatever the value length says.
                // Type 1 decodes valueLen bytes as UTF-8.
                if (weatherParam == 0)
                {
                    weatherIntValue = (dataBytes[wverLen + 1] << 24) |
                                     (dataBytes[wverLen + 2] << 16) |
                                     (dataBytes[wverLen + 3] << 8) |
                                     (dataBytes[wverLen + 4]);
                }
                else if (weatherParam == 1)
                {
                    byte[] valueBytes = new byte[valueLen];
                    Array.Copy(dataBytes, wverLen + 1, valueBytes, 0, valueLen);
                    weatherStrValue = Encoding.UTF8.GetString(valueBytes);
                }
                // Skips the whole record. In the example, 7 + 1 + 6 + 1 + 4 + 1 = 20 is where the
                // next record starts.
                startIndex += (1 + keyLen + 1 + valueLen + 1);

                if (weatherParam == 0)
                {
                    successRsp.Add($"{weatherKey}:{weatherIntValue}");
                }
                else if (weatherParam == 1)
                {
                    successRsp.Add($"{weatherKey}:{weatherStrValue}");
                }
            } while (startIndex < (dataBytes.Length - 1));

            // Every record decoded is listed and the weather data is acknowledged with an empty
            // 0x21 frame.
            msg.msg += $"\r\n{string.Join(",  ", successRsp.ToArray())}";
            SendToShowControl(msg);
            string txStr = SingletonInfo.GetInstance().globalresdic["WtRt"].ToString();
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x21, null, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        /// <summary>
        /// 获取天气类型
        /// </summary>
        /// <param name="param">天气参数</param>
        /// <returns>0-Int 1-Str 2-Unknown</returns>
        private int GetWeatherParam(string param)
        {
            // Loads ConfData\Weather.json from the program folder on first use. When the file is
            // missing or has no entries, the load is tried again on later calls.
            if (weatherSrc == null || weatherSrc.Data == null || weatherSrc.Data.Count <= 0)
            {
                string wtPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfData\\Weather.json");
                if (File.Exists(wtPath))
                {
                    weatherSrc = Function.JsonDiserialData<SelectDataJsonModel>(wtPath);
                }
            }
            if (weatherSrc?.Data?.Count > 0)
            {
                for (int i = 0; i < weatherSrc.Data.Count; i++)
                {
                    // Keys are matched in the same "w.<key>" form that OpenWeatherFunc sends. The
                    // configured value is turned into an int: 0 for int, 1 for string.
                    if (param == $"w.{weatherSrc.Data[i].Key}")
                    {
                        return Convert.ToInt32(weatherSrc.Data[i].Value);
                    }
                }
            }
            // 2 for an unknown key or a missing configuration. SendWeatherData then treats the
            // record as a type mismatch.
            return 2;
        }

        /// <summary>
        /// 收到模块同步DP状态
        /// </summary>
        /// <param name="frame"></param>
        private void SyncStatus(WiFiFrame frame)
        {
            // One data byte: 0x00 is failure, anything else success. The value is passed to
            // ReportDpStatus through isGetResult.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_SyncRpLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_SyncRpFailed"].ToString();
                msg.msgType = MsgType.Error;
                isGetResult = false;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_SyncRpOK"].ToString();
                isGetResult = true;
            }
            SendToShowControl(msg);
        }
        /// <summary>
        /// Three states: null while ReportDpStatus is waiting, then true or false once SyncStatus
        /// has run.
        /// </summary>
        private bool? isGetResult;

        //获取WiFi信号强度
        private void GetSignalStrength(WiFiFrame frame)
        {
            // One data byte holding the RSSI. Zero is taken as a failure.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_RssiLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            string outputRssi = "";
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_RssiFailed"].ToString();
                msg.msgType = MsgType.Error;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString();
                // The byte is read as a negative dBm value by subtracting 256. Example: 0xC4 (196)
                // gives -60.
                outputRssi = Convert.ToString(frame.Data[0] - 256);
            }
            SendToShowControl(msg);

            // Sent in both cases. After a failure the UI gets an empty string.
            Messenger.Default.Send<string>(outputRssi, MessengerCmd.WIFIRssiStatus);
        }

        /// <summary>
        /// 上报停止心跳
        /// </summary>
        /// <param name="frame"></param>
        private void ReportCloseHeart(WiFiFrame frame)
        {
            // A reply with no data bytes confirming the stop sent by StopHeart. It is only shown.
            if (!IsDataLenLegal(7, frame, SingletonInfo.GetInstance().globalresdic["WIFI_StopHeartLen"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StopHeartOK"].ToString();
            SendToShowControl(msg);
        }

        /// <summary>
        /// 开启流通服务返回
        /// </summary>
        /// <param name="frame"></param>
        private void OpenStreamServer(WiFiFrame frame)
        {
            // One result byte: 0x00 success, 0x01 failure, anything else unknown.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            // Only the message changes with the code. Unlike TransferStreamData, this sets no
            // flags for other methods.
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowSucc"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowFail"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowUnknown"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 启动数据传输返回
        /// </summary>
        /// <param name="frame"></param>
        private void OpenStreamTransfer(WiFiFrame frame)
        {
            // Reply to the 0x27 sent by StartFlowTrans. Codes 0 to 3 have their own messages.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowTransSucc"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowTransNotRun"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowTransConnFail"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowTransTimeout"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_StartFlowTransUnknown"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        //传输数据返回
        private void TransferStreamData(WiFiFrame frame)
        {
            // A reply of the wrong length is only shown, and the TransFlow loop keeps waiting
            // until its timeout.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransLenErr"].ToString()))
            {
                return;
            }

            // Any well-formed reply ends the TransFlow wait, whatever its result code.
            isAtTransFlow = false;
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msgType = MsgType.Error;
            // Only code 0x00 sets isTransFlowOk, so every other code makes TransFlow send the same
            // chunk again.
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransSucc"].ToString();
                    isTransFlowOk = true;
                    msg.msgType = MsgType.Success;
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransNotRun"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransConnFail"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransTimeout"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_FlowTransUnknown"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// Shared between the background TransFlow task and this receive handler: isAtTransFlow
        /// marks a wait in progress, and isTransFlowOk marks a confirmed chunk.
        /// </summary>
        bool isAtTransFlow;
        bool isTransFlowOk;

        /// <summary>
        /// 结束传输
        /// </summary>
        /// <param name="frame"></param>
        private void EndTransferStreamData(WiFiFrame frame)
        {
            // Reply to the 0x29 sent by EndFlow. Codes 0 to 3 have their own messages.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowtransLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowtransSucc"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowsvrNotRun"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowtransConnFail"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowtransTimeout"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_EndFlowtransUnknown"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 接收上报串口配网信息返回
        /// </summary>
        /// <param name="frame"></param>
        private void RecvConfNet(WiFiFrame frame)
        {
            // No length check here, so a reply with no data bytes fails at Data[0] and is reported
            // by DataRecieved.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msgType = MsgType.Error;
            // Only code 0x00 is shown as a success. Every other code keeps the error style.
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["DataReceivedSuc"].ToString();
                    msg.msgType = MsgType.Success;
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["NotInNetwork"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["JsonDataErr"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["OtherErr"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                    break;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 查询联网状态返回
        /// </summary>
        /// <param name="frame"></param>
        private void RecvNetStatus(WiFiFrame frame)
        {
            // Codes 0 to 5 pick one of six status texts, shown in the normal style. Only an
            // unknown code is shown as an error.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            switch (frame.Data[0])
            {
                //返回结果
                case 0x00:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus1"].ToString();
                    break;
                case 0x01:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus2"].ToString();
                    break;
                case 0x02:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus3"].ToString();
                    break;
                case 0x03:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus4"].ToString();
                    break;
                case 0x04:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus5"].ToString();
                    break;
                case 0x05:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus6"].ToString();
                    break;
                default:
                    msg.msg = SingletonInfo.GetInstance().globalresdic["TitleUnknown"].ToString();
                    msg.msgType = MsgType.Error;
                    break;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 发送功能测试指令（遥控测试）
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFuncTestEx(WiFiFrame frame)
        {
            // Reply to command 0x2C from FuncTest. Here 0x01 means success and 0x00 failure, the
            // reverse of several other replies.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msgType = MsgType.Error;
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ReceiveDataFail"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ReceiveDataSuc"].ToString();
                msg.msgType = MsgType.Success;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["UnknownErr"].ToString();
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 获取模块的mac地址
        /// </summary>
        /// <param name="frame"></param>
        private void RecvModuleMac(WiFiFrame frame)
        {
            // Status byte 0x00 means success, and the next six bytes are the MAC address.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] != 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["GetMacErr"].ToString();
                msg.msgType = MsgType.Error;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["ModuleMac"].ToString();
                // The six bytes are hex formatted by Function.ByteToHexStr, and any spaces become
                // hyphens.
                msg.msg += Function.ByteToHexStr(frame.Data.Skip(1).Take(6).ToArray()).Trim().Replace(" ", "-");
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 红外状态上报
        /// </summary>
        /// <param name="frame"></param>
        private void ReportInfraredStatus(WiFiFrame frame)
        {
            // One status byte. Codes 0 to 3 pick a resource key and other values pick the unknown
            // key, and the key itself is sent to the infrared status display.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_InfraredStatusLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            string resultCmd;
            if (frame.Data[0] == 0x00)
            {
                resultCmd = "WIFI_InfraredSending";
            }
            else if (frame.Data[0] == 0x01)
            {
                resultCmd = "WIFI_InfraredEnd";
            }
            else if (frame.Data[0] == 0x02)
            {
                resultCmd = "WIFI_InfraredStartLearn";
            }
            else if (frame.Data[0] == 0x03)
            {
                resultCmd = "WIFI_InfraredEndLearn";
            }
            else
            {
                resultCmd = "WIFI_InfraredUnknown";
            }
            Messenger.Default.Send<string>(resultCmd, MessengerCmd.InfraredStatusShowMsg);
            msg.msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString();
            SendToShowControl(msg);

            //回复确认
            string txStr = SingletonInfo.GetInstance().globalresdic["WIFI_InfraredStatusSend"].ToString();
            // Each infrared status report is acknowledged with an empty 0x2E frame, whatever its
            // code.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x2e, null, out BaseRsp rsp, SendProtocolVer, txStr);
        }

        /// <summary>
        /// 红外测试返回
        /// </summary>
        /// <param name="frame"></param>
        private void StartInfraredTest(WiFiFrame frame)
        {
            // One result byte: 0x00 success, 0x01 failure, anything else unknown, both shown as
            // errors.
            if (!IsDataLenLegal(8, frame, SingletonInfo.GetInstance().globalresdic["WIFI_InfraredTestLenErr"].ToString()))
            {
                return;
            }

            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_InfraredTestSuc"].ToString();
            }
            else if (frame.Data[0] == 0x01)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_InfraredTestErr"].ToString();
                msg.msgType = MsgType.Error;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["WIFI_InfraredTestUnknown"].ToString();
                msg.msgType = MsgType.Error;
            }
            SendToShowControl(msg);
        }

        /// <summary>
        /// 多地图数据传输返回
        /// </summary>
        /// <param name="frame"></param>
        private void RecvMultiMapTrans(WiFiFrame frame)
        {
            // Status byte 0x00 confirms the last multi-map chunk. Any other value is a failure,
            // which IsContinueTrans answers by resending.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            if (frame.Data[0] == 0x00)
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["MultiMapTransSuc"].ToString();
                // Sets the flag polled by IsContinueTrans, which ends its wait for the current
                // chunk.
                isTransMultiOk = true;
            }
            else
            {
                msg.msg = SingletonInfo.GetInstance().globalresdic["MultiMapTransErr"].ToString();
                msg.msgType = MsgType.Error;
                isTransMultiOk = false;
            }
            SendToShowControl(msg);
        }
        /// <summary>
        /// Null while a chunk is waiting for a reply, true or false once RecvMultiMapTrans has run.
        /// </summary>
        private bool? isTransMultiOk;
        /// <summary>
        /// True while a TransMultiMapInfo task is running, so a second call is refused.
        /// </summary>
        private bool isAtTransMulti;

        /// <summary>
        /// 规定帧长度
        /// </summary>
        /// <param name="frame"></param>
        private void RecvPackageSizeNotify(WiFiFrame frame)
        {
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString() + "  ";
            // The first four data bytes are read as a number and shown as the package size.
            msg.msg += SingletonInfo.GetInstance().globalresdic["PackageSize"].ToString() + ": " + Function.BytetoIn32(frame.Data.Take(4).ToArray());
            SendToShowControl(msg);
            // Answers with one byte, the chosen package size key minus one. Example: key 2 sends
            // 0x01.
            WiFiMcuSever.SendData(0x31, (byte)((int)DataModel.PackageSize.Key - 1), out BaseRsp rsp, SendProtocolVer);
        }

        /// <summary>
        /// State for module-to-PC file transfers, used only by RecvFileTrans and buffered the same
        /// way as the upgrade file.
        /// </summary>
        private string downPath;
        private int fileIndex;
        private byte[] fileBytes;

        /// <summary>
        /// 模块接收PC 下发文件
        /// </summary>
        /// <param name="frame"></param>
        private void RecvFileTrans(WiFiFrame frame)
        {
            // Same buffering as TransferUpdateFile. Here a new file starts whenever the first four
            // data bytes read as 0, instead of being started by a separate command.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msg = SingletonInfo.GetInstance().globalresdic["RvData"].ToString()
            };
            SendToShowControl(msg);

            // A zero in the first four bytes starts a new timestamped file and drops any partial
            // buffer. Without such a frame first, downPath stays unset and the file calls below
            // throw.
            if (Function.BytetoIn32(frame.Data.Take(4).ToArray()) == 0)
            {
                downPath = Path.Combine(generalDir, "file_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".bin");
                fileBytes = null;
                fileIndex = 0;
            }

            // The first frame creates the file and allocates the buffer. Later frames add to the
            // buffer and append when it would reach writeLen or at the end.
            if (File.Exists(downPath))
            {
                // Flushes when the buffer plus this payload would reach 10240 bytes, or when the
                // length field is exactly 4, the end marker with no payload.
                if ((fileIndex + frame.Data.Length - 4) >= writeLen || (frame.DataLength[0] == 0x00 && frame.DataLength[1] == 0x04))
                {
                    using (BinaryWriter writer = new BinaryWriter(File.Open(downPath, FileMode.Append)))
                    {
                        if (fileIndex > 0)
                        {
                            writer.Write(fileBytes, 0, fileIndex);
                        }
                        writer.Write(frame.Data, 4, frame.Data.Length - 4);
                        writer.Flush();
                        writer.Close();
                    }
                    fileIndex = 0;
                }
                else
                {
                    Array.Copy(frame.Data, 4, fileBytes, fileIndex, frame.Data.Length - 4);
                    fileIndex += (frame.Data.Length - 4);
                }
            }
            else
            {
                using (BinaryWriter writer = new BinaryWriter(File.Open(downPath, FileMode.Create)))
                {
                    writer.Write(frame.Data, 4, frame.Data.Length - 4);
                    writer.Flush();
                    writer.Close();
                }
                fileBytes = null;
                fileBytes = new byte[writeLen];
                fileIndex = 0;
            }

            // The end marker tells the UI and releases the buffer, as at the end of an upgrade.
            if (frame.DataLength[0] == 0x00 && frame.DataLength[1] == 0x04)
            {
                Messenger.Default.Send<bool>(true, MessengerCmd.WiFiCurrentVer);
                fileBytes = null;
            }

            // Every file frame is acknowledged with an empty 0x32 frame.
            WiFiMcuSever.SendData<byte[], BaseRsp>(0x32, null, out BaseRsp rsp, SendProtocolVer);
        }

        /// <summary>
        /// 默认帧格式
        /// </summary>
        /// <param name="frame"></param>
        private void Default(WiFiFrame frame)
        {
            // Frames with a command byte that has no handler are shown as errors and get no
            // answer.
            WiFiFrameMsg msg = new WiFiFrameMsg()
            {
                Data = frame,
                msg = SingletonInfo.GetInstance().globalresdic["RIFM"].ToString(),
                state = DataState.Receive,
                timestamp = Function.Gettimestamp(),
                msgType = MsgType.Error
            };
            SendToShowControl(msg);
        }

        /// <summary>
        /// 发送至MCU显示控件
        /// </summary>
        /// <param name="msg"></param>
        private void SendToShowControl(WiFiFrameMsg msg)
        {
            // Every handler's display output goes through this one Messenger token, which the MCU
            // display control listens to.
            Messenger.Default.Send(msg, MessengerCmd.WiFiMCUShowMsg);
        }

        /// <summary>
        /// 测试接收流通数据
        /// </summary>
        private void TestRevFlow()
        {
            // Builds a 0x28 frame by hand with one data byte, 0x00, and passes it through
            // DataRecieved, so it takes the same length check and TransferStreamData path as a
            // real success reply.
            WiFiFrame iot = new WiFiFrame
            {
                Header = new byte[2] { 0x55, 0xAA },
                Version = new byte[1] { 0x00 },
                CMD = new byte[1] { 0x28 },
                DataLength = new byte[2] { 0x00, 0x01 },
                Data = new byte[1] { 0x00 },
            };
            DataRecieved(null, iot);
        }
        #endregion
    }
}
