/*
 * Handles the serial link between this program and a door lock MCU that uses frames starting with
 * 0x55 0xAA. It decodes each frame the MCU sends and either answers it at once or passes it to the
 * UI through the MVVM Light Messenger. SetFramePattern must run before Start. Start registers
 * DataRecieved against the pattern that SetFramePattern builds, and every send passes the protocol
 * version that SetFramePattern stores. Received frames go from DataRecieved to DataAnalysis, which
 * picks one handler by command byte, and each handler posts a display message with
 * SendToShowControl. Requests that need user input (temporary passwords, cached DPs and offline
 * dynamic passwords) are answered later by the public Send methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Data;
using DebugHelper.Common.Model.Msg;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Messaging;
using Tuya.Model;
using Tuya.Module;
using Tuya.Util;

namespace DebugHelper.WiFi.BLL
{
    /// <summary>
    /// WiFi门锁云调试业务类
    /// </summary>
    public class DoorLockCloudBLL : CloudBaseDataBLL
    {
        /// <summary>
        /// 通讯服务
        /// </summary>
        public WiFiSever CloudSever;

        /// <summary>
        /// WiFi门锁云端数据模型
        /// </summary>
        public DoorLockCloudModel CloudModel;

        /// <summary>
        /// 产品DP模型
        /// </summary>
        public DpModel DataPoint;

        /// <summary>
        /// 产品PID
        /// </summary>
        public string Pid;

        /// <summary>
        /// 产品测试固件
        /// </summary>
        public string ProVer;

        /// <summary>
        /// 模组协议版本2变量信息
        /// </summary>
        public byte[] ProtocolVer;

        /// <summary>
        /// OTA升级二进制数据
        /// </summary>
        public byte[] OtaBinByte => otaFileBytes;

        /// <summary>
        /// 实时数据（0x05）、记录数据（0x08）上报的应答命令字
        /// </summary>
        private const byte DP_CMD_TYPE_ATTR_SEND = 0x05;
        /// <summary>
        /// Each reply constant reuses the command byte of the report it acknowledges, and each is
        /// sent with a single 0x00 payload byte.
        /// </summary>
        private const byte DP_CMD_TYPE_RECORD_SEND = 0x08;

        /// <summary>
        /// Only tags the helper as the WiFi kind; callers set the server, model and DP definition,
        /// and SetFramePattern sets the frame pattern, before Start.
        /// </summary>
        public DoorLockCloudBLL()
        {
            debugHelperType = DebugHelperType.WiFi;
        }

        /// <summary>
        /// 协议帧定义
        /// </summary>
        private WiFiFrame framePattern;

		/// <summary>
		/// ver is the protocol version as decimal text: "3" gives ProtocolVer {0x03}. int.Parse
		/// throws on non-numeric text, and the parsed value is narrowed to one byte. A new pattern
		/// object is created on each call, so Start must run afterwards to register the handler
		/// against it.
		/// </summary>
		public void SetFramePattern(string ver)
		{
			ProtocolVer = new byte[] { (byte)int.Parse(ver) };
			framePattern = new WiFiFrame()
			{
				Header = new byte[] { 0x55, 0xaa },
				Version = ProtocolVer
			};
		}

        /// <summary>
        /// Finds protocol errors in raw received bytes; only RecvServerLog uses it.
        /// </summary>
        ProtocolCheck protocolCheck = new ProtocolCheck();

        /// <summary>
        /// Turns DP payloads into display text using the DataPoint definition.
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();

        /// <summary>
        /// Does nothing unless CloudSever exists and its connection is open. When it does run, it
        /// arms the product-info check timer, registers the frame handler and the log handler, and
        /// then opens the exchange by querying product info with command 0x01.
        /// </summary>
        public void Start()
        {
            if (CloudSever != null && CloudSever.ConnectEntity.IsOpen)
            {
                this.StartCheckProInfoTimer(this.CloudModel);
                isFirstStart = true;
                CloudSever.FrameHandler.RegisterFrameReceivedHandler<WiFiFrame>(this.framePattern, this.DataRecieved);
                // The log handler is removed before it is added, so calling Start more than once
                // still leaves a single subscription.
                CloudSever.ServerLogEvent -= RecvServerLog;
                CloudSever.ServerLogEvent += RecvServerLog;
                Thread.Sleep(10);
                QueryProInfo();
            }
        }

        /// <summary>
        /// Stops the product-info check timer and asks, through Messenger, for the port named by
        /// SerialPortName to be closed.
        /// </summary>
        public void Stop()
        {
            this.StopCheckProdInfoTimer();
            Messenger.Default.Send(this.SerialPortName, MessengerCmd.CloseSerialPort);
        }

        /// <summary>
        /// Only received traffic is checked. GetErrorData takes the protocol version byte, so
        /// ProtocolVer must already be set by SetFramePattern or ProtocolVer[0] throws. Each
        /// returned string becomes its own error message, prefixed with the McuReportErr text; a
        /// null list means there is nothing to show.
        /// </summary>
        private void RecvServerLog(object sender, ComLogInfo log)
        {
            if (log.OpType == OperateType.Receive)
            {
                List<string> errordata = protocolCheck.GetErrorData(log.Data, ProtocolVer[0]);
                if (errordata != null)
                {
                    errordata.ForEach((p) =>
                    {
                        WiFiFrameMsg msg = new WiFiFrameMsg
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
            }
        }

        /// <summary>
        /// Called for every frame that matches framePattern. The frame is logged as hex and then
        /// dispatched. Any exception from a handler or from a reply send is caught here, logged and
        /// shown as a common message, so it does not escape this method.
        /// </summary>
        private void DataRecieved(object sender, WiFiFrame frame)
        {
            try
            {
                // The frame is turned back into bytes with all fields only for the hex log line;
                // dispatch works on the parsed frame.
                byte[] dataByte = CommunicationHelper.ConvertFrameToBytes(frame, Tuya.Module.FrameFieldType.All).ToArray();
                CommonPara.Log.Info(CommonPara.DebugCloudName + "-接收的串口数据为：" + Function.ByteToHexStr(dataByte));

                this.DataAnalysis(frame);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(string.Format("{0}-接收串口数据异常：{1}", CommonPara.DebugCloudName, ex));
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// Routes on the first command byte. Commands 0x01, 0x03, 0x04, 0x06, 0x07 and 0x0A to 0x0E
        /// are given the server and version so they can answer themselves. The door-lock commands
        /// 0x10 to 0x17 and the reports 0x05 and 0x08 are handled in this class. Any other byte,
        /// including 0x0F, goes to Default.
        /// </summary>
        private void DataAnalysis(WiFiFrame frame)
        {
            switch (frame.CMD[0])
            {
                case 0x01://查询产品信息 
                    this.RecvQueryProInfo(frame,CloudSever, this.ProtocolVer, CloudModel);
                    break;

                case 0x02://上报设备网络状态
                    this.RecvReportDevNetStatus(frame);
                    break;
                case 0x03://重置WiFi模组
                    this.RecvResetWiFi(frame,CloudSever, this.ProtocolVer);
                    break;

                case 0x04://模组配置
                    this.RecvConfMoudle(frame,CloudSever, this.ProtocolVer);
                    break;

                case 0x05://上报实时数据
                    this.RecvRealTimeDataReport(frame);
                    break;
                case 0x06://请求本地时间
                    this.RecvGetLocalTime(frame,CloudSever, ProtocolVer);
                    break;

                case 0x07://功能测试
                    this.RecvFuncTest(frame,CloudSever, ProtocolVer, CloudModel);
                    break;

                case 0x08://上报历史记录
                    this.RecvRecordDataReport(frame);
                    break;

                case 0x09://下发DP命令
                    this.RecvCmdDown(frame);
                    break;
                case 0x0A://查询WiFi模组固件升级
                    this.RecvWiFiFirmwareUpdate(frame, CloudSever, this.ProtocolVer, CloudModel);
                    break;

                case 0x0B://查询WiFi模块信号强度
                    this.RecvQueryRssi(frame, CloudSever, this.ProtocolVer, CloudModel);
                    break;

                case 0x0C://查询MCU固件升级
                    this.RecvFirmwareUpdate(frame,CloudSever, this.ProtocolVer, CloudModel);
                    break;
                case 0x0D://升级开始请求
                    this.RecvFirmwareUpdateStart(frame, CloudSever, this.ProtocolVer);
                    break;
                case 0x0E://固件升级文件传输
                    this.RecvFirmwareUpdateTrans(frame, CloudSever, this.ProtocolVer);
                    break;

                case 0x10://获取格林尼治时间
                    this.RecvGetGreenTime(frame);
                    break;

                case 0x11://请求临时密码
                    this.RecvGetTempPwd(frame);
                    break;

                case 0x12://动态密码验证状态
                    this.RecvDynamicPwdCheck(frame);
                    break;

                case 0x13://请求临时密码分组
                    this.RecvGetTempPwdMulti(frame);
                    break;

                case 0x14://请求临时密码分组下的时间计划
                    this.RecvGetTempPwdSchedule(frame);
                    break;

                case 0x15://请求门锁缓存的DP数据
                    this.RecvGetDpCache(frame);
                    break;

                case 0x16://离线动态密码
                    this.RecvOffLineDynamicPwd(frame);
                    break;

                case 0x17://门锁SN上报
                    this.RecvReportSn(frame);
                    break;
				
                default:
                    this.Default(frame);
                    break;
            }
        }

        #region 请求处理函数
        /// <summary>
        /// 实时数据上报处理
        /// </summary>
        /// <param name="frame">带有BIN数据的帧</param>
        private void RecvRealTimeDataReport(WiFiFrame frame)
        {
            // The whole Data payload is decoded as DP units against DataPoint. The display message
            // goes out before the 0x05 acknowledgement.
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };
            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            bool isUnknowDp = false;
            string dpValHint = dataPointBLL.GetDpShowText(frame.Data, DataPoint, ref isUnknowDp);
            msg.msg += ("\r\n" + dpValHint + "\r\n");
            // Undecodable data points mark the message as an error so it is highlighted. The
            // acknowledgement is sent anyway.
            if (!isUnknowDp)
            {
                //如果存在未知DP，则高亮显示
                msg.msgType = MsgType.Error;
            }

            this.SendToShowControl(msg);

            BaseRsp rsp;
            CloudSever.SendData(DP_CMD_TYPE_ATTR_SEND, (byte)0x00, out rsp, ProtocolVer);
        }

        /// <summary>
        /// 记录数据上报处理
        /// </summary>
        /// <param name="frame">带有BIN数据的帧</param>
        private void RecvRecordDataReport(WiFiFrame frame)
        {
            // Data[0] picks the time label: 0x01 marks the time as local and 0x02 as Greenwich,
            // while any other value adds no time line. An empty payload makes Data[0] throw, which
            // DataRecieved catches.
            var msg = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            msg.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();
            if (frame.Data[0] == 0x01)
            {//实时时间
                msg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString() +": "+ GetTime(frame);
            }
            else if (frame.Data[0] == 0x02)
            {//格林尼治时间
                msg.msg += "\r\n" + SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString() + ": " + GetTime(frame);
            }

            bool isUnknowDp = false;
            // The first seven bytes are skipped as the time header, so DP units are decoded from
            // offset 7. With seven bytes or fewer, Skip and Take yield an empty array instead of
            // throwing.
            string dpValHint = dataPointBLL.GetDpShowText(frame.Data.Skip(7).Take(frame.Data.Length-7).ToArray(), this.DataPoint, ref isUnknowDp);
            msg.msg += ("\r\n" + dpValHint + "\r\n");
            if (!isUnknowDp)
            {
                //如果存在未知DP，则高亮显示
                msg.msgType = MsgType.Error;
            }

            this.SendToShowControl(msg);

            BaseRsp rsp;
            // Acknowledged on command 0x08 with payload 0x00 after the message has been shown.
            CloudSever.SendData(DP_CMD_TYPE_RECORD_SEND, (byte)0x00, out rsp, ProtocolVer);
        }

        /// <summary>
        /// 请求格林尼治时间处理
        /// </summary>
        /// <param name="frame">请求格林尼治时间</param>
        private void RecvGetGreenTime(WiFiFrame frame)
        {
            // Answers command 0x10 with the current time converted by
            // Function.LocalToGreenwishTime, after showing the request.
            var greentime = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            greentime.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(greentime);

            DateTime time = Function.LocalToGreenwishTime(DateTime.Now);
            List<byte> at = new List<byte>();
            // The payload is eight bytes: 0x01, then year, month, day, hour, minute, second and
            // weekday.
            at.Add(0x01);
            // The year is sent as its offset from 2000, so year 2000+n goes out as n; only years
            // 2000 to 2255 fit the byte.
            at.Add((byte)(time.Year - 2000));
            at.Add((byte)time.Month);
            at.Add((byte)time.Day);
            at.Add((byte)time.Hour);
            at.Add((byte)time.Minute);
            at.Add((byte)time.Second);
            // DayOfWeek numbers Sunday as 0, but the reply uses 1 for Monday through 7 for Sunday;
            // for example, Wednesday stays 3 and Sunday becomes 7.
            at.Add((byte)(time.DayOfWeek == 0 ? 7 : (int)time.DayOfWeek));

            BaseRsp rsp;
            CloudSever.SendData(0x10, at.ToArray(), out rsp, ProtocolVer);
        }

        /// <summary>
        /// 请求临时密码处理
        /// </summary>
        /// <param name="frame">请求临时密码</param>
        private void RecvGetTempPwd(WiFiFrame frame)
        {
            // No reply is sent here. The request goes to the temporary password control with the
            // Single group type, and SendTempPwd later answers it through SendSingleTempPwd on
            // command 0x11.
            var pwd = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            pwd.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(pwd);

            Messenger.Default.Send(TempPwdGroupType.Single, this.CloudModel.CloudTempPwdControlName);
        }

        /// <summary>
        /// 动态密码验证处理
        /// </summary>
        /// <param name="frame">动态密码验证</param>
        private void RecvDynamicPwdCheck(WiFiFrame frame)
        {
            // The reply byte is the verification result chosen in the model, cast to a byte; when
            // DynamicPwdCheck is null the reply is 0x00.
            var dpCheck = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            dpCheck.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(dpCheck);

            BaseRsp rsp;
            CloudSever.SendData(0x12, (byte)(this.CloudModel.DynamicPwdCheck?.Key ?? 0), out rsp, ProtocolVer);
        }

        /// <summary>
        /// 请求临时密码分组处理
        /// </summary>
        /// <param name="frame">请求所有临时密码分组信息</param>
        private void RecvGetTempPwdMulti(WiFiFrame frame)
        {
            // The request is forwarded with the Multi group type; SendMultiTempPwd answers it
            // later on command 0x13.
            var pwdGroup = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            pwdGroup.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(pwdGroup);

            Messenger.Default.Send(TempPwdGroupType.Multi, this.CloudModel.CloudTempPwdControlName);
        }

        /// <summary>
        /// 请求临时密码分组处理
        /// </summary>
        /// <param name="frame">请求临时密码分组下的时间计划信息，格式和临时密码一样</param>
        private void RecvGetTempPwdSchedule(WiFiFrame frame)
        {
            // The request is forwarded with the Schedule group type; SendMultiTempPwd answers it
            // later on command 0x14 and appends each password's schedules.
            var pwdGroup = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            pwdGroup.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(pwdGroup);

            Messenger.Default.Send(TempPwdGroupType.Schedule, this.CloudModel.CloudTempPwdControlName);
        }

        /// <summary>
        /// 请求门锁缓存的DP数据
        /// </summary>
        /// <param name="frame">请求门锁缓存的DP数据</param>
        private void RecvGetDpCache(WiFiFrame frame)
        {
            // Data[0] is a count, followed by that many one-byte DP ids; for example, {0x02, 0x01,
            // 0x05} yields [1, 5]. The ids go to the DP list control under its name plus
            // "_GetData", and the cached values come back through SendDpCache. A count larger than
            // the payload throws IndexOutOfRangeException, which DataRecieved catches.
            var dpCache = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            dpCache.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(dpCache);

            List<int> dpList = new List<int>();

            for (int i = 0; i < frame.Data[0]; i++)
            {
                dpList.Add(frame.Data[i + 1]);
            }
            Messenger.Default.Send(dpList, this.CloudModel.DataPointListControlName + "_GetData");
        }

        /// <summary>
        /// 离线动态密码
        /// </summary>
        /// <param name="frame">离线动态密码</param>
        private void RecvOffLineDynamicPwd(WiFiFrame frame)
        {
            // The empty string only notifies the control named by OffLineDynamicPwdId, and the
            // frame payload is not passed on. SendOffLineDynamicPwd builds the 0x16 answer.
            var dpCache = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            dpCache.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(dpCache);
            Messenger.Default.Send("", this.CloudModel.OffLineDynamicPwdId);
        }

        /// <summary>
        /// The SN report is only displayed and then acknowledged on command 0x17 with 0x00, the
        /// same shape as the record acknowledgement.
        /// </summary>
        private void RecvReportSn(WiFiFrame frame)
        {
            var sn = new WiFiFrameMsg
            {
                Data = frame,
                state = DataState.Receive,
                timestamp = Function.Gettimestamp()
            };

            sn.msg = SingletonInfo.GetInstance().globalresdic["Message17"].ToString();

            this.SendToShowControl(sn);
            BaseRsp rsp;
            CloudSever.SendData(0x17, (byte)0x00, out rsp, ProtocolVer);
        }
        #endregion

        #region 发送数据
        /// <summary>
        /// 查询产品信息
        /// </summary>
        public void QueryProInfo()
        {
            // Command 0x01 with no payload. The generic arguments are written out because a null
            // argument gives the compiler no type to infer.
            BaseRsp rsp;
            CloudSever.SendData<object, BaseRsp>(0x01, null, out rsp, ProtocolVer);
        }

        /// <summary>
        /// 发送WiFi模组工作状态
        /// </summary>
        /// <param name="status">WiFi模组状态</param>
        public void SendDevNetStatus(int status)
        {
            // The status goes out as a single byte on command 0x02.
            BaseRsp rsp;
            CloudSever.SendData(0x02, (byte)status, out rsp, this.ProtocolVer);
        }

        /// <summary>
        /// 启动OTA升级
        /// </summary>
        public void StartOtaUpgrade()
        {
            // int.Parse throws when EveryPackageSize is not numeric. TransOtaFile parses the same
            // model value again and does not read this field.
            this.everyPackageSize = int.Parse(this.CloudModel.EveryPackageSize);

            BaseRsp rsp;
            // The start request sends the total size of the image that TransOtaFile later sends.
            CloudSever.SendData(0x0D, Function.Int32toByte(otaFileBytes.Length), out rsp, ProtocolVer);
        }

        /// <summary>
        /// A missing or empty image clears IsTransferringFile and returns before any task starts.
        /// Otherwise the transfer runs on a started Task, so the caller returns at once. The
        /// finally block clears IsTransferringFile whether the transfer ends normally or by
        /// exception.
        /// </summary>
        public void TransOtaFile()
        {
            if (OtaBinByte == null || OtaBinByte.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                this.CloudModel.IsTransferringFile = false;
                return;
            }
            Task t = new Task(() =>
            {
                try
                {
                    List<byte> sendByte = new List<byte>();
                    // A packet size of 0 throws DivideByZeroException on the next line; the catch
                    // below logs it and shows it.
                    int everySize = int.Parse(CloudModel.EveryPackageSize);
                    // For a 1000-byte image and a size of 256, totalStep is 3 and lastStepSie is
                    // 232. Full packets start at offsets 0, 256 and 512, and the packet at 768
                    // carries the last 232 bytes.
                    int totalStep = OtaBinByte.Length / everySize;
                    int lastStepSie = OtaBinByte.Length % everySize;
                    for (int i = 0; i < totalStep; i++)
                    {
                        sendByte.Clear();
                        // Each packet is the byte offset encoded by Function.Int32toByte, followed
                        // by the image slice that starts at that offset.
                        sendByte.AddRange(Function.Int32toByte(i * everySize));
                        sendByte.AddRange(OtaBinByte.Skip(i * everySize).Take(everySize));
                        BaseRsp rsp;
                        CloudSever.SendData(0x0E, sendByte.ToArray(), out rsp, ProtocolVer);
                        // There is a 5 ms pause after each full packet, but none after the partial
                        // packet or the closing packet.
                        Thread.Sleep(5);
                    }

                    sendByte.Clear();
                    // This step is skipped when the image length is an exact multiple of the
                    // packet size.
                    if (lastStepSie > 0)
                    {
                        sendByte.AddRange(Function.Int32toByte(totalStep * everySize));
                        sendByte.AddRange(OtaBinByte.Skip(totalStep * everySize).Take(lastStepSie));
                        BaseRsp outRsp;
                        CloudSever.SendData(0x0E, sendByte.ToArray(), out outRsp, ProtocolVer);
                    }

                    // The closing packet holds only the image length as its offset, with no data
                    // bytes; in the example above that is 1000.
                    sendByte.Clear();
                    sendByte.AddRange(Function.Int32toByte(OtaBinByte.Length));
                    BaseRsp finishRsp;
                    CloudSever.SendData(0x0E, sendByte.ToArray(), out finishRsp, ProtocolVer);

                }
                catch (Exception ex)
                {
                    CommonPara.Log.Error("WiFi门锁云调试助手-升级包传输失败：" + ex);
                    Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                }
                finally
                {
                    this.CloudModel.IsTransferringFile = false;
                }
            });

            t.Start();
        }

        /// <summary>
        /// An empty password still gets a reply, the single byte 0x00, and the user is prompted to
        /// enter one. Otherwise the payload is 0x01, the end time as six bytes (year minus 2000,
        /// month, day, hour, minute, second), then the password in Encoding.Default with no length
        /// byte; a six-digit password gives 13 bytes.
        /// </summary>
        private void SendSingleTempPwd(CloudTempPwdModel model)
        {
            List<byte> data = new List<byte>();

            if (string.IsNullOrEmpty(model.Password))
            {
                data.Add(0x00);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
            }
            else
            {
                data.Add(0x01);
                data.Add((byte)(model.EndTime.Year - 2000));
                data.Add((byte)model.EndTime.Month);
                data.Add((byte)model.EndTime.Day);
                data.Add((byte)model.EndTime.Hour);
                data.Add((byte)model.EndTime.Minute);
                data.Add((byte)model.EndTime.Second);
                data.AddRange(Encoding.Default.GetBytes(model.Password));
            }

            BaseRsp rsp;
            CloudSever.SendData(0x11, data.ToArray(), out rsp, ProtocolVer);
        }
        /// <summary>
        /// Builds the reply for both Multi (0x13) and Schedule (0x14). Only entries that are
        /// checked and have both a number and a password are included. Each entry is number,
        /// disposable key, valid-status key, start time, end time and password bytes, which is 15
        /// bytes plus the password. The count, the password length and, for Schedule, an extra 0x00
        /// are inserted at the front after the loop, since they are known only then.
        /// </summary>
        private void SendMultiTempPwd(CloudTempPwdModel model)
        {
            List<byte> data = new List<byte>();
            data.Add(0x01);
            int num = 0;
            // lenJudge holds the byte length of the first included password. Every later password
            // must match it, because one length byte describes all of them.
            int lenJudge = -1;
            bool hasError = false;

            List<byte> schedule = new List<byte>();
            int scheduleNum = 0;

            // ToList takes a snapshot of the chosen list; any type other than Multi reads
            // PwdScheduleList.
            var pwdInfos = model.PwdType == TempPwdGroupType.Multi ? model.PwdList.ToList() : model.PwdScheduleList.ToList();
            foreach (var item in pwdInfos)
            {
                if (item.IsChecked && (!string.IsNullOrEmpty(item.Password)) && (!string.IsNullOrEmpty(item.PasswordNo)))
                {
                    // PasswordNo goes through int.Parse, so non-numeric text throws; SendTempPwd
                    // catches the exception and shows it.
                    data.Add((byte)int.Parse(item.PasswordNo));

                    data.Add((byte)item.IsDisposable.Key);

                    data.Add((byte)item.ValidStatus.Key);

                    data.Add((byte)(item.StartTime.Year - 2000));
                    data.Add((byte)item.StartTime.Month);
                    data.Add((byte)item.StartTime.Day);
                    data.Add((byte)item.StartTime.Hour);
                    data.Add((byte)item.StartTime.Minute);
                    data.Add((byte)item.StartTime.Second);

                    data.Add((byte)(item.EndTime.Year - 2000));
                    data.Add((byte)item.EndTime.Month);
                    data.Add((byte)item.EndTime.Day);
                    data.Add((byte)item.EndTime.Hour);
                    data.Add((byte)item.EndTime.Minute);
                    data.Add((byte)item.EndTime.Second);

                    byte[] pwd = Encoding.Default.GetBytes(item.Password);
                    if (lenJudge == -1)
                    {
                        lenJudge = pwd.Length;
                    }
                    else if (lenJudge != pwd.Length)
                    {
                        // A length mismatch ends the loop. The bytes built so far are discarded
                        // below, and the MCU receives only 0x00.
                        hasError = true;
                        Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PwdLenErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                        break;
                    }
                    data.AddRange(pwd);

                    num++;

                    if (model.PwdType == TempPwdGroupType.Schedule)
                    {
                        // An entry with no schedule list gets a schedule count of 0.
                        if (item.ScheduleList == null)
                        {
                            data.Add(0x00);
                        }
                        else
                        {
                            // The schedule buffer is shared across passwords, so it is cleared
                            // first. Each checked schedule adds six bytes: all-day key, start
                            // hour, start minute, end hour, end minute and the weekday mask.
                            schedule.Clear();
                            scheduleNum = 0;
                            item.ScheduleList.ForEach(t =>
                            {
                                if (t.IsChecked)
                                {
                                    schedule.Add((byte)t.IsAllDay.Key);
                                    schedule.Add((byte)t.StartHour.Key);
                                    schedule.Add((byte)t.StartMinute.Key);
                                    schedule.Add((byte)t.EndHour.Key);
                                    schedule.Add((byte)t.EndMinute.Key);
                                    schedule.Add(GetWeekCycle(t));

                                    scheduleNum++;
                                }
                            });

                            data.Add((byte)scheduleNum);
                            data.AddRange(schedule);
                        }
                    }
                }
            }

            if (hasError)
            {
                data.Clear();
                data.Add(0x00);
            }
            else
            {
                // With two checked six-byte Multi passwords the payload is [0x01, 0x02, 0x06,
                // entry1 (21 bytes), entry2 (21 bytes)]. If nothing is included, it is just [0x01,
                // 0x00] with no length byte. For Schedule, an extra 0x00 sits at index 3, ahead of
                // the first entry.
                data.Insert(1, (byte)num);
                if (num > 0)
                {
                    data.Insert(2, (byte)lenJudge);
                    if (model.PwdType == TempPwdGroupType.Schedule)
                    {
                        data.Insert(3, 0x00);
                    }
                }
            }

            // Any type other than Multi is sent on command 0x14; SendTempPwd only routes Multi and
            // Schedule here.
            byte dp = model.PwdType == TempPwdGroupType.Multi ? (byte)0x13 : (byte)0x14;
            BaseRsp rsp;
            CloudSever.SendData(dp, data.ToArray(), out rsp, ProtocolVer);
        }

        /// <summary>
        /// Sets one bit per checked weekday, from Sunday in bit 0 to Saturday in bit 6, and never
        /// sets bit 7. Monday plus Friday gives 0x02 | 0x20 = 0x22.
        /// </summary>
        private byte GetWeekCycle(CloudTempPwdScheduleModel info)
        {
            return (byte)((byte)((byte)((byte)((byte)((byte)((byte)(0x00 | (info.IsCheckedSunday ? 0x01 : 0x00))
             | (info.IsCheckedMonday ? 0x02 : 0x00)) | (info.IsCheckedTuesday ? 0x04 : 0x00)) | (info.IsCheckedWednesday ? 0x08 : 0x00))
             | (info.IsCheckedThursday ? 0x10 : 0x00)) | (info.IsCheckedFriday ? 0x20 : 0x00)) | (info.IsCheckedSaturday ? 0x40 : 0x00));
        }

        /// <summary>
        /// 发送临时密码
        /// </summary>
        /// <param name="model">临时密码下发实体</param>
        public void SendTempPwd(CloudTempPwdModel model)
        {
            // Any other PwdType sends nothing. Exceptions from the builders, such as a non-numeric
            // password number, are logged and shown instead of propagating.
            try
            {
                if (model.PwdType == TempPwdGroupType.Single)
                {
                    this.SendSingleTempPwd(model);
                }
                else if (model.PwdType == TempPwdGroupType.Multi)
                {
                    this.SendMultiTempPwd(model);
                }
                else if (model.PwdType == TempPwdGroupType.Schedule)
                {
                    this.SendMultiTempPwd(model);
                }
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-请求云端临时密码失败：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 发送DP数据上报缓存
        /// </summary>
        /// <param name="dpInfo"></param>
        public void SendDpCache(List<byte[]> dpInfo)
        {
            // The payload is 0x01, the entry count as one byte, then every entry's bytes copied as
            // given, back to back with no separators. Two entries of 5 and 8 bytes give a 15-byte
            // payload.
            List<byte> data = new List<byte>();
            data.Add(0x01);
            data.Add((byte)dpInfo.Count);
            dpInfo.ForEach(p =>
            {
                data.AddRange(p.ToArray());
            });
            BaseRsp rsp;
            CloudSever.SendData(0x15, data.ToArray(), out rsp, ProtocolVer);
        }

        /// <summary>
        /// A correct password is answered with 0x00, the type byte, the byte length of info in
        /// Encoding.Default and then those bytes; info "1234" gives [0x00, type, 0x04, then the
        /// four characters]. An incorrect one sends only 0x01. Failures are logged and shown.
        /// </summary>
        public void SendOffLineDynamicPwd(bool isCorrect, int type, string info)
        {
            try
            {
                List<byte> data = new List<byte>();
                if (isCorrect)
                {
                    data.Add(0x00);
                    data.Add((byte)type);
                    var dat = Encoding.Default.GetBytes(info);
                    data.Add((byte)dat.Length);
                    data.AddRange(dat);
                }
                else
                {
                    data.Add(0x01);
                }
                BaseRsp rsp;
                CloudSever.SendData(0x16, data.ToArray(), out rsp, ProtocolVer);
            }
            catch (Exception ex)
            {
                CommonPara.Log.Error("WiFi门锁云调试助手-回复离线动态密码上报失败：" + ex);
                Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
            }
        }

        /// <summary>
        /// 发送DP数据
        /// </summary>
        /// <param name="obj">DP字节或者DP命令对象</param>
        public bool SendDpInfo(object obj, string devId)
        {
            // A DPCmdInfo sends its DpCmdBytes and is also passed to SendData as an extra
            // argument. Any other object is converted with as byte[] and sent on the same command
            // 0x09. The result is whatever SendData returns.
            if (obj is DPCmdInfo)
            {
                DPCmdInfo tmp = obj as DPCmdInfo;

                BaseRsp rsp;
                return CloudSever.SendData(0x09, tmp.DpCmdBytes, out rsp, ProtocolVer, tmp);
            }

            BaseRsp rsp1;
            return CloudSever.SendData(0x09, obj as byte[], out rsp1, ProtocolVer);
        }
        #endregion
    }
}
