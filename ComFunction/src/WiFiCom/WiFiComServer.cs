/*
 * Drives a device through framed commands. Each public method builds a request, passes it to one
 * of three private SendData overloads, and returns whether a matching reply arrived. Every frame
 * starts with 0x55 0xAA, version 0x00 and a one-byte command. Commands 0x00 to 0x14 use the plain
 * frame, while the rest go under command 0xF0 in an extended frame that adds protocol type 0x01
 * and a two-byte sub-command. Bodies are UTF-8 JSON, or raw bytes when a sub-command request is
 * already a byte[]. All sending, waiting and retrying is delegated to FrameHandler.
 */
using ComFunction.LinuxCom;
using Newtonsoft.Json;
using System;
using System.Text;
using TuyaSmart.PMS.Models;
using TuyaSmart.PMS.Modules;
using TuyaSmart.PMS.Utils;

namespace ComFunction.WiFiCom
{
    public class WiFiComServer : CommunicationServer
    {
        #region 基础方法 - 发送数据返回数据
        /// <summary>
        /// Plain-frame round trip: sends cmd with an optional JSON body, waits for a reply carrying
        /// the same command, and returns false only when no reply frame comes back, leaving rsp at
        /// its default.
        /// </summary>
        private bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, int receiveRetryTimes, int retryInterval)
        {
            rsp = default(TRsp);

            // A null request sends no body; any other request is serialized to JSON and encoded as
            // UTF-8.
            byte[] reqData = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            // The two-byte DataLength is fixed at zero for no body; otherwise it comes from
            // CommunicationHelper.CalculateLength of the body size, for example a 12-byte JSON
            // body gives a length field for 12.
            BasicFrame sendFrame = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = reqData == null ? new byte[] { 0x00, 0x00 } : CommunicationHelper.CalculateLength(reqData.Length, 2),
                Data = reqData
            };

            // Describes the reply to wait for with the request's header, version and command; its
            // length and data are left unset because they come from the device.
            BasicFrame frameWaited = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd }
            };

            BasicFrame frameReceive;
            // receiveRetryTimes and retryInterval are passed straight through, and a null
            // frameReceive afterwards is treated as no reply.
            this.FrameHandler.SendWaitFrame(sendFrame, receiveRetryTimes, retryInterval, frameWaited, out frameReceive);
            if (frameReceive == null)
            {
                return false;
            }

            // For a byte[] result the payload is cloned, so the caller gets its own array rather
            // than the received frame's; other types are decoded to a string and deserialized as
            // JSON.
            if (typeof(TRsp) == typeof(byte[]))
            {
                rsp = (TRsp)frameReceive.Data.Clone();
            }
            else
            {
                // A payload that is not valid JSON makes JsonConvert throw out of this method
                // instead of producing a false result.
                rsp = JsonConvert.DeserializeObject<TRsp>(CommunicationHelper.ConvertByteToString(frameReceive.Data));
            }

            return true;
        }

        /// <summary>
        /// Extended-frame round trip used by every sub-command call: it adds protocol type 0x01 and
        /// the sub-command, and waits for a reply described by the same command, protocol type and
        /// sub-command.
        /// </summary>
        private bool SendData<TReq, TRsp>(byte cmd, byte[] subCmd, TReq req, out TRsp rsp, int receiveRetryTimes, int retryInterval)
        {
            rsp = default(TRsp);

            byte[] reqData;

            // A byte[] request is sent as-is, so one-byte test arguments reach the device without
            // JSON quoting; any other non-null request becomes UTF-8 JSON.
            if (typeof(TReq) == typeof(byte[]))
            {
                reqData = req as byte[];
            }
            else
            {
                reqData = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            }

            // The length counts three bytes beyond the body, matching the one-byte protocol type
            // and the two-byte sub-commands every caller passes; with no body it is the fixed 0x00
            // 0x03. For example, TestLed's one-byte body gives CalculateLength(4, 2).
            BasicFrameEx sendFrame = new BasicFrameEx()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = reqData == null ? new byte[] { 0x00,0x03 } : CommunicationHelper.CalculateLength(reqData.Length + 3, 2),
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd,
                Data = reqData
            };

            // The expected reply includes ProtocolType and SubCMD, so the wait is described by the
            // full command pair, not by 0xF0 alone.
            BasicFrameEx frameWaited = new BasicFrameEx()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd
            };

            BasicFrameEx frameReceive;
            this.FrameHandler.SendWaitFrame(sendFrame, receiveRetryTimes, retryInterval, frameWaited, out frameReceive);
            if (frameReceive == null)
            {
                return false;
            }

            if (typeof(TRsp) == typeof(byte[]))
            {
                rsp = (TRsp)frameReceive.Data.Clone();
            }
            else
            {
                rsp = JsonConvert.DeserializeObject<TRsp>(CommunicationHelper.ConvertByteToString(frameReceive.Data));
            }

            return true;
        }

        /// <summary>
        /// Receives a stream of replies and lets the handler decide, for each one, whether to keep
        /// receiving or stop. The result is false when no reply came at all.
        /// </summary>
        private bool SendData<TReq, TRsp>(byte cmd, byte[] subCmd, TReq req, Func<TRsp, ReceiveControl> handler, int receiveRetryTimes, int retryInterval)
        {
            // This overload has no raw byte[] path: a non-null request is always serialized as
            // JSON, and null sends only the three-byte length.
            byte[] reqData = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            BasicFrameEx sendFrame = new BasicFrameEx()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = reqData == null ? new byte[] { 0x00, 0x03 } : CommunicationHelper.CalculateLength(reqData.Length + 3, 2),
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd,
                Data = reqData
            };

            BasicFrameEx frameWaited = new BasicFrameEx()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd
            };

            // The callback captures this local and sets it, so the method can report whether any
            // frame arrived during the whole multi-frame wait.
            bool received = false;
            this.FrameHandler.SendWaitMultiFrame(
                sendFrame, receiveRetryTimes, retryInterval, frameWaited,
                frameReceive =>
                {
                    // A null frame does not end the wait; returning Continue asks
                    // SendWaitMultiFrame to keep receiving.
                    if (frameReceive == null)
                    {
                        return ReceiveControl.Continue;
                    }
                    received = true;
                    // With no handler, the first real reply is enough: received is already true,
                    // and Break stops the wait.
                    if (handler == null)
                    {
                        return ReceiveControl.Break;
                    }
                    // Each reply is deserialized on its own, and the handler's ReceiveControl
                    // decides whether to keep listening; for example, TestKey's handler can return
                    // Continue until the key event it wants arrives.
                    TRsp rsp = JsonConvert.DeserializeObject<TRsp>(CommunicationHelper.ConvertByteToString(frameReceive.Data));
                    return handler(rsp);
                }
            );
            return received;
        }
        #endregion

        /// <summary>
        /// 0：进入测试模式
        /// </summary>
        /// <param name="receiveRetryTimes">接收数据重试次数</param>
        /// <param name="retryInterval">重试间隔时间/ms</param>
        /// <returns>是否成功</returns>
        public bool SwitchTestMode(out EnterTestModeRsp rsp, int receiveRetryTimes = 100, int retryInterval = 100)
        {
            // rsp is created before sending, so callers get a non-null object even when no reply
            // arrives.
            rsp = new EnterTestModeRsp();

            // The reply is taken as raw bytes rather than JSON, with a longer default wait of 100
            // tries at 100 ms.
            bool ret = SendData<BaseReq, byte[]>((byte)0x00, null, out byte[] frameReceive, receiveRetryTimes, retryInterval);
            if (ret == false)
            {
                return false;
            }

            // Byte 0 is read without a length check, so the reply must carry at least one byte.
            // Byte 1 is copied only when exactly two bytes came back, so a one-byte reply leaves
            // IsProvideMac at its default.
            rsp.ProtocolVersion = frameReceive[0];
            if (frameReceive.Length == 2)
                rsp.IsProvideMac = frameReceive[1];

            return true;
        }

        /// <summary>
        /// 1：设置主控 MAC 地址
        /// </summary>
        public bool SetMasterMac(SetMasterMacReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // TReq and TRsp are inferred from req and rsp, so this goes through the plain-frame
            // JSON overload with command 0x01.
            return SendData((byte)0x01, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 2：主板GPIO达到对应状态
        /// </summary>
        public bool TestGpio(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // null as BaseReq gives the null a type so the compiler can infer TReq; no body means
            // a zero length field.
            return SendData((byte)0x02, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 3：WiFi功能测试
        /// </summary>
        public bool WifiFunctionTest(WifiFunctionTestReq req, out WifiFunctionTestRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x03, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 6：获取主控固件指纹信息
        /// </summary>
        public bool FirmwareFingerprint(out GetMasterFirmwareFingerRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x06, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 7：写配置文件
        /// </summary>
        public bool SetConfigInfo(ConfigInfoReqAndRsp req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x07, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// Serializes whatever object it is given with JsonConvert under the same command 0x07; an
        /// argument typed as ConfigInfoReqAndRsp binds to the typed overload instead.
        /// </summary>
        public bool SetConfigInfo(object req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x07, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 8：载入配置文件
        /// </summary>
        public bool GetConfigInfo(out object rsq, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // With TRsp as object, Newtonsoft returns an untyped JToken tree (a JObject for a JSON
            // object) rather than a typed model.
            return SendData((byte)0x08, null as BaseReq, out rsq, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// The two GetConfigInfo overloads differ only in the out parameter type, so the declared
        /// type of the caller's variable picks one.
        /// </summary>
        public bool GetConfigInfo(out ConfigInfoReqAndRsp rsq, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x08, null as BaseReq, out rsq, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 9：获取MAC muid地址
        /// </summary>
        public bool GetMacAndMuid(out GetMacAndMuidRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x09, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 10：重启机器
        /// </summary>
        public bool ModuleReset(int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The reply is read as raw bytes, and success needs both a reply and a first byte of
            // 0x00; a status byte such as 0x01 returns false.
            if (SendData((byte)0x0A, null as BaseReq, out byte[] frameReceive, receiveRetryTimes, retryInterval))
            {
                if (frameReceive[0] == 0x00)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 11：下载文件
        /// </summary>
        public bool DownloadFile(DownloadOrCheckFile req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x0B, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 12：文件参数传送
        /// </summary>
        public bool ParametricFileTransfer(byte[] req, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same status-byte rule as ModuleReset: true only when a reply arrives and its first
            // byte is 0x00.
            if (SendData((byte)0x0C, req, out byte[] frameReceive, receiveRetryTimes, retryInterval))
            {
                if (frameReceive[0] == 0x00)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 13：文件烧录校验
        /// </summary>
        public bool EndOrCheckFile(DownloadOrCheckFile req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Uses the same request type as DownloadFile but command 0x0D.
            return SendData((byte)0x0D, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 14：升级固件配置参数
        /// </summary>
        public bool UpgradeConfigParameter(UpgradeConfigParameterReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x0E, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 15：开启升级
        /// </summary>
        public bool StartupUpgrade(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x0F, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 16：升级
        /// </summary>
        public bool Upgrade(byte[] req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x10, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 17：结束升级
        /// </summary>
        public bool EndUpgrade(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x11, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 18：设置国家码
        /// </summary>
        public bool SetCountryCode(SetCountryCodeReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x12, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 19：获取国家码
        /// </summary>
        public bool GetCountryCode(out GetCountryCodeRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0x13, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 20：获取设备类型
        /// </summary>
        public bool GetEquipmentType(out GetEquipmentTypeRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The first raw reply byte becomes Type only when a reply arrived; on failure rsp is
            // still non-null with Type at its default.
            bool ret = SendData((byte)0x14, null as BaseReq, out byte[] frameReceive, receiveRetryTimes, retryInterval);
            rsp = new GetEquipmentTypeRsp();
            if(ret)
                rsp.Type = frameReceive[0];
            return ret;
        }

        /// <summary>
        /// 0xFF 0x00：DONGLE连接
        /// </summary>
        public bool DongleConnect(DongleConnectReq req, out DongleConnectRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The typed req goes out as JSON in the extended frame under command 0xF0 with
            // sub-command FF 00.
            return SendData((byte)0xF0, new byte[] { 0xFF, 0x00 }, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0xFF 0x01：DONGLE关闭
        /// </summary>
        public bool DongleClose(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0xFF, 0x01 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x01：灯测试
        /// </summary>
        public bool TestLed(TestLedReq.LedStateType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The (byte) cast keeps only the low 8 bits of the enum value, and that single byte is
            // sent raw, so the length field counts 1 + 3 = 4.
            byte[] bytesReq = new byte[] { (byte)req };
            return SendData((byte)0xF0, new byte[] { 0x00, 0x01 }, bytesReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x02：继电器测试
        /// </summary>
        public bool TestRelay(TestRelayReq.RelayActionType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same one-byte raw encoding as TestLed, under sub-command 00 02.
            byte[] bytesReq = new byte[] { (byte)req };
            return SendData((byte)0xF0, new byte[] { 0x00, 0x02 }, bytesReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x03：按键测试
        /// </summary>
        public bool TestKey(Func<TestKeyRsp, ReceiveControl> handler, int receiveRetryTimes = 30, int retryInterval = 300)
        {
            // Uses the streaming overload with 30 tries by default. It returns true if any key
            // reply arrived, even when the handler never returned Break.
            return SendData((byte)0xF0, new byte[] { 0x00, 0x03 }, null as BaseReq, handler, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x06：模拟传感器测试
        /// </summary>
        public bool TestSimulationSensor(TestSimulationSensorReq.SimulationSensorType req, out TestSimulationSensorRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request is one raw byte, but the reply is parsed as JSON into
            // TestSimulationSensorRsp.
            byte[] bytesReq = new byte[] { (byte)req };
            return SendData((byte)0xF0, new byte[] { 0x00, 0x06 }, bytesReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x07：电机测试
        /// </summary>
        public bool TestElectricMachinery(TestElectricMachineryReq.RelayActionType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            byte[] bytesReq = new byte[] { (byte)req };
            return SendData((byte)0xF0, new byte[] { 0x00, 0x07 }, bytesReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x08：设置电量计校准参考值
        /// </summary>
        public bool SetElectricQuantityCalibration(SetElectricQuantityCalibrationReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Only req.Ref is sent, as raw bytes if its type is byte[] and as JSON otherwise; req
            // itself must be non-null because Ref is read from it.
            return SendData((byte)0xF0, new byte[] { 0x00, 0x08 }, req.Ref, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x09：电量计校准
        /// </summary>
        public bool ElectricQuantityCalibration(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x09 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0A：彩混灯测试
        /// </summary>
        public bool TestColorMixingLamp(TestColorMixingLampReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Five raw bytes in fixed order R, G, B, brightness, colour temperature, so the length
            // field counts 5 + 3 = 8.
            byte[] bytesReq = new byte[] { req.R, req.G, req.B, req.Brightness, req.ColorTemperature };
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0A }, bytesReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0B：老化
        /// </summary>
        public bool TestAgeing(byte[] req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The caller-built array is the body unchanged; a null array sends just the three-byte
            // length.
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0B }, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0C：红外发射
        /// </summary>
        public bool InfraredEmission(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0C }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0D：进入红外接收模式
        /// </summary>
        public bool EnterInfraredReceivingMode(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Enter and exit receiving mode differ only in sub-command, 00 0D versus 00 0E, and
            // neither sends a body.
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0D }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0E：退出红外接收模式
        /// </summary>
        public bool ExitInfraredReceivingMode(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0E }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x0F：烧录 SN 值
        /// </summary>
        public bool SetSnValueMode(SetSnValueReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The SN request is serialized as JSON because it is not a byte[].
            return SendData((byte)0xF0, new byte[] { 0x00, 0x0F }, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x10：读 SN 值
        /// </summary>
        public bool GetSnValueMode(out GetSnValueRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x10 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x11：烧录 CKEY 值
        /// </summary>
        public bool SetCkeyValue(SetCkeyValueReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x11 }, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x12：读 CKEY 值
        /// </summary>
        public bool GetCkeyValue(out GetCkeyValueRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x00, 0x12 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x00 0x20：IPC摄像机截图
        /// </summary>
        public bool IpcScreenshots( out IpcScreenshotsRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // No request body; the reply payload is deserialized as JSON into IpcScreenshotsRsp.
            return SendData((byte)0xF0, new byte[] { 0x00, 0x20 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x0C 0x00：写homekit atoken
        /// </summary>
        public bool SetHomekitAtoken(SetHomekitAtokenReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Still command 0xF0, but the sub-command's first byte is 0x0C here instead of the
            // 0x00 or 0xFF used above.
            return SendData((byte)0xF0, new byte[] { 0x0C, 0x00 }, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 0x0C 0x01：读homekit atoken
        /// </summary>
        public bool GetHomekitAtoken(out GetHomekitAtokenRsp rsp , int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData((byte)0xF0, new byte[] { 0x0C, 0x01 }, null as BaseReq, out rsp, receiveRetryTimes, retryInterval);
        }

    }
}
