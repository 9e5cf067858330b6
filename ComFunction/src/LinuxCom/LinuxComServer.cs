/*
 * Sends test-mode commands to a Linux host over a serial link and reads the replies back as typed
 * objects. Every public method passes a command byte and an optional request object to one of two
 * private SendData overloads. Each overload serializes the request to UTF-8 JSON, wraps it in a
 * frame and hands the exchange to the inherited FrameHandler. The single-reply overload parses one
 * answer frame into an out parameter, while the multi-frame overload feeds each parsed frame to a
 * caller callback that decides whether to keep waiting. A true result only means a reply frame
 * arrived; success reported by the device has to be read from the response object, such as
 * BaseRsp.Ret.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using TuyaSmart.PMS.Models;
using TuyaSmart.PMS.Models.CmdModels;
using TuyaSmart.PMS.Modules;
using TuyaSmart.PMS.Utils;

namespace ComFunction.LinuxCom
{
    /// <summary>
    /// linux 串口指令模块
    /// 用于同linux主机通讯
    /// </summary>
    public class LinuxComServer : CommunicationServer
    {
        /// <summary>
        /// 发送、接收一体
        /// </summary>
        /// <typeparam name="Req"></typeparam>
        /// <typeparam name="Rsp"></typeparam>
        /// <param name="cmd">命令</param>
        /// <param name="rsp">响应</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        bool SendData<Req, Rsp>(byte cmd, Req req, out Rsp rsp, int receiveRetryTimes, int retryInterval)
        {
            // An out parameter must be assigned on every path, so rsp starts at default; for the
            // reference response types used here, callers get null whenever false is returned.
            rsp = default(Rsp);

            // Stays null for commands with no request body, which makes the frame carry no data
            // and a length field of two zero bytes.
            byte[] data = null;
            // Callers pass (BaseReq)null rather than a bare null, because C# cannot infer the Req
            // type argument from an untyped null literal. For a non-null request such as
            // TestHornReq with Sound set, the JSON {"sound":true} is 14 bytes, so DataLength comes
            // from CalculateLength(14, 2).
            if (req != null)
                data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));

            //发送的命令帧

            BasicFrame frame_send = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = data == null ? new byte[] { 0x00, 0x00 } : CommunicationHelper.CalculateLength(data.Length, 2),
                Data = data
            };
            //接收的应答帧
            BasicFrame frame_receive = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
            };

            // The receive template built above carries the same header, version and command byte
            // as the sent frame and leaves length and data unset. It is handed to the frame
            // handler as the expected shape of the reply.
            BasicFrame result_frame;
            // Blocks until a reply arrives or the receiveRetryTimes attempts spaced by
            // retryInterval run out, leaving result_frame null in the second case.
            FrameHandler.SendWaitFrame(frame_send, receiveRetryTimes, retryInterval, frame_receive, out result_frame);//发送命令并获取返回结果
            // A missing reply is the only case reported as false by this overload.
            if (result_frame == null)
                return false;
             else
            {
                // The reply's Data bytes are turned into a string and parsed as JSON into Rsp.
                // Types without JsonProperty names, such as EnterTestModeRsp, bind their JSON keys
                // by property name.
                rsp = JsonConvert.DeserializeObject<Rsp>(CommunicationHelper.ConvertByteToString(result_frame.Data));
                // True here says only that a frame came back. Whether the device carried out the
                // command is in the parsed response, for example BaseRsp.Ret.
                return true;
            }
        }

        /// <summary>
        /// 发送、接收多帧一体
        /// </summary>
        /// <typeparam name="Req"></typeparam>
        /// <typeparam name="Rsp"></typeparam>
        /// <param name="cmd">命令</param>
        /// <param name="handler">响应处理</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        bool SendData<Req, Rsp>(byte cmd, Req req, Func<Rsp, ReceiveControl> handler, int receiveRetryTimes, int retryInterval)
        {
            // Request encoding and the send and receive frames are built exactly as in the
            // single-reply overload; only the way replies are consumed differs.
            byte[] data = null;
            // A null request yields an empty payload with a zero length field, as in the other
            // overload.
            if (req != null)
                data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));

            //发送的命令帧
            BasicFrame frame_send = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = data == null ? new byte[] { 0x00, 0x00 } : CommunicationHelper.CalculateLength(data.Length, 2),
                Data = data
            };
            //接收的应答帧
            BasicFrame frame_receive = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xAA },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
            };
            // Captured by the callback below, so it records whether any frame at all was seen
            // across the whole multi-frame wait.
            bool received = false;
            // The callback runs for each receive attempt and its ReceiveControl result tells the
            // frame handler whether to keep listening or stop.
            FrameHandler.SendWaitMultiFrame(frame_send, receiveRetryTimes, retryInterval, frame_receive, frame =>
            {                
                // A null frame is treated as nothing received yet, so the wait goes on without
                // touching the received flag or calling the handler.
                if (frame == null)
                    return ReceiveControl.Continue;
                // Set before the handler runs, so the method returns true even if the handler
                // later asks to break.
                received = true;
                // Without a handler, the first real frame ends the wait and its contents are
                // discarded.
                if (handler == null)
                    return ReceiveControl.Break;

                // Each frame is parsed separately into a fresh Rsp, so the handler sees one
                // response object per frame, in arrival order.
                Rsp rsp = JsonConvert.DeserializeObject<Rsp>(CommunicationHelper.ConvertByteToString(frame.Data));
                // The handler decides whether to continue or break; returning Continue keeps
                // receiving until the retry budget is used up.
                return handler(rsp);
            });
            // False when no frame arrived at all.
            return received;
        }

        /// <summary>
        /// 测试模式切换
        /// </summary>
        /// <param name="rsp">固件属性、协议</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool SwitchTestMode(out EnterTestModeRsp rsp, int receiveRetryTimes = 200, int retryInterval = 50)
        {
            // Uses a much longer wait than the other commands, 200 attempts at interval 50 against
            // the usual 3 at 300, which gives a product of 10000 against 900 in the interval's
            // unit.
            return SendData((byte)LinuxCmdType.EnterTestMode, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 获取主机指纹
        /// </summary>
        /// <param name="rsp">固件名称、固件版本</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool GetMasterFirmwareFinger(out GetMasterFirmwareFingerRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Sends no request body and expects the firmware name and version as JSON in the
            // reply.
            return SendData((byte)LinuxCmdType.GetMasterFirmwareFinger, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 获取分机指纹
        /// </summary>
        /// <param name="req">获取指定分机指纹</param>
        /// <param name="rsp">固件名称、固件版本</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool GetSlaveFirmwareFinger(GetSlaveFirmwareFingerReq req, out GetSlaveFirmwareFingerRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request picks which slave's fingerprint is returned.
            return SendData((byte)LinuxCmdType.GetSlaveFirmwareFinger, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-写入授权文件
        /// </summary>
        /// <param name="req">授权文件</param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool WriteConfigInfo(WriteConfigInfoReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Only the Ret flag of the reply says whether the write was accepted; a true return
            // only means a reply arrived.
            return SendData((byte)LinuxCmdType.WriteConfigInfo, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-读取授权文件
        /// </summary>
        /// <param name="rsp">读取返回值</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool ReadConfigInfo(out ReadConfigInfoRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Takes no request; the configuration comes back in the reply object.
            return SendData((byte)LinuxCmdType.ReadConfigInfo, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-MAC设置
        /// </summary>
        /// <param name="req">wifimac</param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool WriteMasterMAC(WriteMasterMACReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Write commands in this class all answer with a bare BaseRsp, so Ret is the only
            // result field.
            return SendData((byte)LinuxCmdType.WriteMasterMAC, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-MAC读取
        /// </summary>
        /// <param name="rsp">读取返回值</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool ReadMasterMAC(out ReadMasterMACRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // A bodiless read; the MAC arrives in the parsed reply.
            return SendData((byte)LinuxCmdType.ReadMasterMAC, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-写入分机MAC
        /// </summary>
        /// <param name="req">分机mac</param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool WriteSlaveMAC(WriteSlaveMACReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Success of the write is reported by rsp.Ret, not by the return value.
            return SendData((byte)LinuxCmdType.WriteSlaveMAC, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-读取分机MAC
        /// </summary>
        /// <param name="req">mac编号</param>
        /// <param name="rsp">分机mac</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool ReadSlaveMAC(ReadSlaveMACReq req, out ReadSlaveMACRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request selects which slave MAC to read.
            return SendData((byte)LinuxCmdType.ReadSlaveMAC, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 产测-功能测试
        /// </summary>
        /// <param name="rsp">结果</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestSelf(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The overall self-test result is just the Ret flag of the reply.
            return SendData((byte)LinuxCmdType.TestSelf, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-按键监控
        /// </summary>
        /// <param name="handler">按键名称</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestKey(Func<TestKeyRsp, ReceiveControl> handler, int receiveRetryTimes = 30, int retryInterval = 300)
        {
            // The only caller of the multi-frame overload. The handler receives one TestKeyRsp per
            // frame carrying the key id and can wait for several presses within 30 attempts at
            // interval 300.
            return SendData((byte)LinuxCmdType.TestKey, (BaseReq)null, handler, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-指示灯控制
        /// </summary>
        /// <param name="rsp">成功/失败</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestLED(TestLEDReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request object sets the LED state; the reply carries only Ret.
            return SendData((byte)LinuxCmdType.TestLED, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 写BSN/PID序列号
        /// </summary>
        /// <param name="req">bsn,pid</param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool WriteBSN(WriteBSNReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Writes the serial and PID values taken from the request and answers with Ret.
            return SendData((byte)LinuxCmdType.WriteBSN, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 读取BSN/PID序列号
        /// </summary>
        /// <param name="rsp">bsn,pid</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool ReadBSN(out ReadBSNRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // A bodiless read whose BSN and PID come back in the reply.
            return SendData((byte)LinuxCmdType.ReadBSN, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 写SN序列号
        /// </summary>
        /// <param name="req">sn</param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool WriteSN(WriteSNReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Writes the SN from the request; only Ret reports whether it was accepted.
            return SendData((byte)LinuxCmdType.WriteSN, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 读取SN序列号
        /// </summary>
        /// <param name="rsp">sn</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool ReadSN(out ReadSNRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // A bodiless read returning the SN in the reply.
            return SendData((byte)LinuxCmdType.ReadSN, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-主机射频测试--WIFI给zigbee模组
        /// </summary>
        /// <param name="req"></param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestMasterRF_Wifi(TestMasterRFReq_Wifi req, out TestMasterRFRsp_Wifi rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Shares the TestMasterRF command byte with TestMasterRF_Zigbee; the two differ only
            // in the JSON shapes sent and expected.
            return SendData((byte)LinuxCmdType.TestMasterRF, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-主机射频测试:zigbee给wifi模组
        /// </summary>
        /// <param name="req"></param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestMasterRF_Zigbee(TestMasterRFReq_Zigbee req, out TestMasterRFRsp_Zigbee rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same command byte as TestMasterRF_Wifi, sent with the Zigbee-side request and parsed
            // into the Zigbee-side response.
            return SendData((byte)LinuxCmdType.TestMasterRF, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-分机射频测试-Wifi给Zigbee测试
        /// </summary>
        /// <param name="req"></param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestSlaveRF_Wifi(TestSlaveRFReq_Wifi req, out TestSlaveRFRsp_Wifi rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Shares the TestSlaveRF command byte with TestSlaveRF_ZigBee; only the request and
            // response types differ.
            return SendData((byte)LinuxCmdType.TestSlaveRF, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-分机射频测试-Zigbee给Wifi测试
        /// </summary>
        /// <param name="req"></param>
        /// <param name="rsp">成功</param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestSlaveRF_ZigBee(TestSlaveRFReq_Zigbee req, out TestSlaveRFRsp_Zigbee rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same command byte as TestSlaveRF_Wifi, with the Zigbee-side request and response
            // types.
            return SendData((byte)LinuxCmdType.TestSlaveRF, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-测试栈带宽
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestBandwidth(TestBandwidthReq req, out TestBandwidthRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Bandwidth results are read from the parsed response object.
            return SendData((byte)LinuxCmdType.TestBandwidth, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-摄像头视频预览
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool PreviewVideo(PreviewVideoReq req, out PreviewVideoRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // A separate command from CameraTest, which also concerns video preview but sends no
            // request and returns the RTSP URL in a CameraTestRsp.
            return SendData((byte)LinuxCmdType.PreviewVideo, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-切换IRCUT
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestIRCUT(TestIRCUTReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request sets the IR-cut state, and the reply carries only Ret.
            return SendData((byte)LinuxCmdType.TestIRCUT, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-声响测试
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestHorn(TestHornReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Serializes as {"sound":true} or {"sound":false}.
            return SendData((byte)LinuxCmdType.TestHorn, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-MIC测试
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestMike(TestMikeReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The speaker flag is sent under the JSON key "speaker".
            return SendData((byte)LinuxCmdType.TestMike, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-补光灯控制
        /// </summary>
        /// <param name="req"></param>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestIRLED(TestIRLEDReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The fill-light flag is sent under the JSON key "irLED".
            return SendData((byte)LinuxCmdType.TestIRLED, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-摄像头视频预览
        /// </summary>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool CameraTest(out CameraTestRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // No request body; the preview address comes back in the rtspUrl field of
            // CameraTestRsp, along with Ret.
            return SendData((byte)LinuxCmdType.CameraTest, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        //写国家码（固件授权码）
        public bool WriteCountryCode(WriteCountryCodeReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The country value is sent under the JSON key "country"; acceptance is reported in
            // rsp.Ret.
            return SendData((byte)LinuxCmdType.WriteCountryCode, req, out rsp, receiveRetryTimes, retryInterval);
        }

        //读国家码（固件授权码）
        public bool ReadCountryCode(out ReadCountryCodeRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // ReadCountryCodeRsp derives from BaseRsp, so the reply carries both Ret and the
            // country string.
            return SendData((byte)LinuxCmdType.ReadCountryCode, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 功能测试-电机自检
        /// </summary>
        /// <param name="receiveRetryTimes">接收数据最大重试次数</param>
        /// <param name="retryInterval">重试时间间隔</param>
        /// <returns></returns>
        public bool TestMotor(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // A bodiless command whose self-check outcome is only the Ret flag of the reply.
            return SendData((byte)LinuxCmdType.TestMotor, (BaseReq)null, out rsp, receiveRetryTimes, retryInterval);
        }
    }
}
