/*
 * Drives Zigbee module production tests over a framed link. Each public method picks a one-byte
 * command code and a payload. One of two private SendData overloads then builds a frame starting
 * 0x55 0xAA, hands it to FrameHandler with a receive template carrying the same command, and turns
 * the reply's data bytes into a typed response through Json.NET. A byte payload goes out as one
 * raw byte; any other payload goes out as UTF-8 JSON. Most commands wait for one reply. KeyTest
 * uses the multi-frame overload, so a caller-supplied handler sees each reply and decides when to
 * stop. The class keeps no state of its own between calls.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TuyaSmart.PMS.Models;
using TuyaSmart.PMS.Modules;
using TuyaSmart.PMS.Utils;

namespace ComFunction.ZigbeeCom
{
    class ZigbeeComServer:CommunicationServer
    {
        #region Private Functions
        /// <summary>
        /// Sends one command and waits for a single matching reply. It returns false only when
        /// FrameHandler yields no frame; otherwise it parses the reply data as JSON into Rsp and
        /// returns true.
        /// </summary>
        private bool SendData<Req, Rsp>(byte cmd, Req req, out Rsp rsp, int receiveRetryTimes, int retryInterval)
        {
            // rsp starts at its default so the out value is set on the failure path; for reference
            // types that is null.
            rsp = default(Rsp);
            byte[] req_data;
            BasicFrame rsp_data;
            // When Req is byte, the payload is that single raw byte: (byte)0x00 becomes data {
            // 0x00 } with length 1. Any other type, including byte[], becomes JSON text, and
            // Json.NET writes a byte[] as a base64 string.
            if (typeof(Req) != typeof(byte))
            {
                // A null request sends no data. As an example, ReadMAC's MACReq becomes
                // {"mac":"read"}, which is 14 UTF-8 bytes.
                req_data = req != null ? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req)) : null;
            }
            else
            {
                req_data = new byte[] {Convert.ToByte(req)};
            }
            // Frame layout: header 0x55 0xAA, version 0x00, the command byte, a two-byte length
            // from CommunicationHelper.CalculateLength, then the data. With no data the length is
            // two zero bytes.
            var frame_send = new BasicFrame
            {
                Header = new byte[] {0x55, 0xaa},
                Version = new byte[] {0x00},
                CMD = new byte[] {cmd},
                DataLength = req_data != null ? CommunicationHelper.CalculateLength(req_data.Length, 2) : new byte[2],
                Data = req_data
            };
            // Template for the expected reply, with the same header, version and command and no
            // length or data. It is given to FrameHandler alongside the sent frame.
            var frame_receive = new BasicFrame
            {
                Header = new byte[] {0x55, 0xaa},
                Version = new byte[] {0x00},
                CMD = new byte[] {cmd}
            };
            // receiveRetryTimes and retryInterval pass straight through; FrameHandler decides how
            // they bound the wait.
            FrameHandler.SendWaitFrame(frame_send, receiveRetryTimes, retryInterval, frame_receive, out rsp_data);
            if (rsp_data == null)
            {
                return false;
            }
            // The reply data is read as text and parsed as JSON. A byte[] Rsp therefore needs a
            // reply Json.NET reads as bytes, such as a base64 string or a number array.
            rsp = JsonConvert.DeserializeObject<Rsp>(CommunicationHelper.ConvertByteToString(rsp_data.Data));
            return true;
        }
        /// <summary>
        /// Sends one command and lets FrameHandler deliver several replies, each turned into Rsp
        /// and passed to handler. The callback's ReceiveControl result goes back to FrameHandler to
        /// continue or stop receiving.
        /// </summary>
        private bool SendData<Req, Rsp>(byte cmd, Req req, Func<Rsp, ReceiveControl> handler, int receiveRetryTimes, int retryInterval)
        {
            byte[] req_data;
            if (typeof(Req) != typeof(byte))
            {
                req_data = req != null ? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req)) : null;
            }
            else
            {
                req_data = new byte[] { Convert.ToByte(req) };
            }
            var frame_send = new BasicFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = req_data != null ? CommunicationHelper.CalculateLength(req_data.Length, 2) : new byte[2],
                Data = req_data
            };
            var frame_receive = new BasicFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd }
            };
            // Set inside the callback once any non-null frame arrives; the lambda captures it so
            // the value is still visible after SendWaitMultiFrame returns.
            bool received = false;
            FrameHandler.SendWaitMultiFrame(frame_send, receiveRetryTimes, retryInterval, frame_receive, frame_receive_temp =>
            {
                // A null frame means nothing arrived on this attempt; Continue keeps waiting
                // instead of counting it as a reply.
                if (frame_receive_temp == null)
                {
                    return ReceiveControl.Continue;
                }
                received = true;
                // Without a handler, the first reply ends reception and only the received flag
                // reports the outcome.
                if (handler == null)
                {
                    return ReceiveControl.Break;
                }
                // Each frame is parsed on its own, so the handler sees one Rsp per reply frame.
                var rsp = JsonConvert.DeserializeObject<Rsp>(CommunicationHelper.ConvertByteToString(frame_receive_temp.Data));
                return handler(rsp);
            });
            // False when no frame arrived at all.
            return received;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// 进入 Zigbee 生产测试模式
        /// 1、读取信号传输接口
        /// 2、设置测试方式
        /// 3、判断是否请求写入PID
        /// 4、判断是否请求写入SN
        /// </summary>
        /// <param name="rsp">
        /// SignalPath：信号传输方式：0是默认方式，1为生产测试信号接口
        /// TestType：测试方式，0为默认方式，1为离线测试模式
        /// IsWritePid：写入PID标志，1可以写入，0不可以写入
        /// IsWriteSN：写入SN模式设置，1可以写入 0不可以写入
        /// Reserved：预留值
        /// </param>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔,以毫秒为单位</param>
        public bool SwitchTestMode(out EnterTestModeRsp rsp, int receiveRetryTimes = 200, int retryInterval = 50)
        {
            // rsp is created up front so the out value is non-null even when the call fails, with
            // its byte fields zero and Reserved null.
            rsp = new EnterTestModeRsp();
            byte[] _rsp;
            // Command 0x00 with payload byte 0x00. The reply is parsed as byte[] rather than a
            // JSON object. The defaults give more retries at a shorter interval (200 at 50 ms)
            // than the other commands' 3 at 300 ms.
            bool result = SendData((byte)0x00, (byte)0x00, out _rsp, receiveRetryTimes, retryInterval);
            if (!result)
            {
                return false;
            }
            // The first four reply bytes are the four flags in order, so the reply must carry at
            // least four bytes.
            rsp.SignalPath = _rsp[0];
            rsp.TestType = _rsp[1];
            rsp.IsWritePid = _rsp[2];
            rsp.IsWriteSN = _rsp[3];
            // Bytes after the fourth are kept as Reserved. A 6-byte reply gives a 2-byte Reserved
            // copied from index 4. A 4-byte reply gives an empty array, and Array.Copy with length
            // 0 copies nothing.
            rsp.Reserved = new byte[_rsp.Length > 4 ? _rsp.Length - 4 : 0];
            Array.Copy(_rsp, 4, rsp.Reserved, 0, rsp.Reserved.Length);

            return true;
        }

        /// <summary>
        /// 读取Mac地址
        /// </summary>
        public bool ReadMAC(out MACRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The request carries the literal "read" in the mac field and is sent as command 0x01.
            var req = new MACReq { MAC = "read" };
            return SendData((byte)0x01, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// GPIO 测试
        /// </summary>
        public bool GPIOTest(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The payload is a single raw byte 0x00, as in the other argument-less commands here.
            return SendData((byte)0x02, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 写入PID
        /// </summary>
        /// <param name="req">
        /// 写入的PID值
        /// </param>
        public bool WritePIDTest(PIDReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // PIDReq goes out as JSON with key PID under command 0x03. A true result only means a
            // reply frame arrived; the caller must still check its ret flag.
            return SendData((byte)0x03, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 模块重置测试
        /// </summary>
        public bool ModelResetTest(int receiveRetryTimes = 3, int retryInterval = 300)
        {
            byte[] rsp;
            // Success needs both a reply and a first reply byte of 0x00. The && short-circuits, so
            // rsp is indexed only after SendData returned true.
            if (SendData((byte)0x04, (byte)0x00, out rsp, receiveRetryTimes, retryInterval) && rsp[0] == 0x00)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 读取PID
        /// </summary>
        public bool ReadPIDTest(out PIDRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Uses the same "read" marker as ReadMAC, here in the PID field under command 0x05.
            var req = new PIDReq { PID = "read" };
            return SendData((byte)0x05, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 读取主固件指纹
        /// </summary>
        public bool GetMasterFirmwareFingerTest(out GetFirmwareFingerRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The reply is parsed into GetFirmwareFingerRsp with keys firmName, firmVer, N and V.
            return SendData((byte)0x06, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 写入密钥
        /// </summary>
        public bool WriteFirmwareKeyTest(WriteFirmwareKeyReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0xE0 carries the WriteFirmwareKeyReq as JSON with key key.
            return SendData((byte)0xE0, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 设备离网
        /// </summary>
        public bool DeviceOffNetTest(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x10 with the raw no-argument byte 0x00.
            return SendData((byte)0x10, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 射频测试 - 进行射频测试，发送射频包给网关。
        /// </summary>
        /// <param name="req"></param>
        public bool RFTest(RFTestReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // RFTestReq is sent as JSON with key send under command 0x07.
            return SendData((byte)0x07, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 指示灯主板测试 - 模组按照参数请求指示灯主板进行相应的动作。
        /// </summary>
        public bool LEDTest(byte req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // req is sent as the single raw data byte, not as JSON, because Req is byte; for
            // example LEDTest(2, ...) sends data { 0x02 } under command 0x08.
            return SendData((byte)0x08, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 继电器主板测试 - 模组按照参数请求继电器主板进行相应的动作。
        /// </summary>
        public bool RelayTest(byte req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same raw single-byte argument as LEDTest, under command 0x09.
            return SendData((byte)0x09, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 按键测试 - 发送消息到上层进行按键调试
        /// </summary>
        public bool KeyTest(Func<KeyRsp, ReceiveControl> handler, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The only caller of the multi-frame overload. handler receives one KeyRsp per reply
            // frame and returns a ReceiveControl to keep listening or stop. A true result means at
            // least one frame came back.
            return SendData((byte)0x0A, (byte)0x00, handler, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 彩灯测试功能 - 模组传给 PC 端彩灯相应的 RGB 值，PC 端根据设计在彩灯模组效果。
        /// </summary>
        public bool ColorLightTest(byte req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Raw byte argument under command 0x0D.
            return SendData((byte)0x0D, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 电机测试功能 - 模组传给 PC 端电机相应的动作，PC 端根据设计在电机模组效果。
        /// </summary>
        public bool MotorTest(byte req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Raw byte argument under command 0x0E.
            return SendData((byte)0x0E, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 获取RSSI值测试
        /// </summary>
        public bool GetRSSITest(out RSSIRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The reply's ret key is read as an int into RSSIRsp, not as the bool of BaseRsp.
            return SendData((byte)0x0F, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 电量数据采集测试 - 模组传给 PC 端小板采集的原始 AD 值及物理值。
        /// </summary>
        public bool GetPowerValueTest(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The reply is parsed only as BaseRsp, so Json.NET drops any JSON keys other than ret.
            return SendData((byte)0x11, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 电量数据校准测试 - PC 端把采集到数据和生成的校准值发给模组，模组将校准值发给小板。
        /// </summary>
        public bool PowerValueCalibrateTest(PowerReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // PowerReq goes out as JSON with integer keys v and p under command 0x12.
            return SendData((byte)0x12, req, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 配置信息写入
        /// </summary>
        public bool ConfigDownloadTest(byte[] byties, out ConfigRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Req is byte[] and not byte, so the bytes go through JSON serialization. Json.NET
            // writes them as a quoted base64 string, so the module receives that text rather than
            // the raw bytes.
            return SendData((byte)0x80, byties, out rsp, receiveRetryTimes, retryInterval);
        }

        /// <summary>
        /// 配置信息校验
        /// </summary>
        public bool QueryConfigTest(out ConfigRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x81 pairs with 0x80 above; both return ConfigRsp, whose crc32 is a string.
            return SendData((byte)0x81, (byte)0x00, out rsp, receiveRetryTimes, retryInterval);
        }
        #endregion
    }
}
