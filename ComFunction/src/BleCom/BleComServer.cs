/*
 * Runs a device test protocol from the PC side against a module. Each public method picks a
 * command byte, plus a two-byte subcommand under command 0xF0, and builds a payload. It then
 * passes that payload to one of three private SendData overloads. Those overloads wrap the payload
 * in a BasicFrame or BasicFrameEx that starts 0x55 0xAA with version 0x00, and give FrameHandler a
 * reply template with the same header, version and command. Replies come back either as a cloned
 * byte array or as JSON text deserialized into a response type. Only TestKey uses the multi-frame
 * wait, so that a caller-supplied handler can consume a stream of reports.
 */
using ComFunction.WiFiCom;
using Newtonsoft.Json;
using System;
using System.Text;
using TuyaSmart.PMS.Models;
using TuyaSmart.PMS.Modules;
using TuyaSmart.PMS.Utils;

namespace ComFunction.BleCom
{
    /// <summary>
    /// Keeps no fields of its own; every exchange goes through FrameHandler, reached from the
    /// CommunicationServer base, as one request followed by a wait for its reply.
    /// </summary>
    class BleComServer : CommunicationServer
    {
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <typeparam name="TReq"></typeparam>
        /// <typeparam name="TRsp"></typeparam>
        /// <param name="cmd"></param>
        /// <param name="req"></param>
        /// <param name="rsp"></param>
        /// <param name="receiveRetryTimes"></param>
        /// <param name="retryInterval"></param>
        /// <returns></returns>
        bool SendData<TReq, TRsp>(byte cmd, TReq req, out TRsp rsp, int receiveRetryTimes, int retryInterval)
        {
            // Plain frames carry no subcommand. A null request sends a zero length (0x00 0x00) and
            // no data; any other request is serialized to JSON and UTF-8 encoded, and
            // CommunicationHelper.CalculateLength turns its byte count into the two-byte length
            // field.
            rsp = default(TRsp);
            //请求数据
            var data = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            var frameSend = new BasicFrame
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = data == null ? new byte[] { 0x00, 0x00 } : CommunicationHelper.CalculateLength(data.Length, 2),
                Data = data
            };
            //响应数据
            var frameReceive = new BasicFrame()
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd }
            };
            BasicFrame result;
            // The reply template carries only header, version and command, with no length or data,
            // and is handed to SendWaitFrame next to the outgoing frame; result comes back null
            // when nothing usable arrived within the retries.
            FrameHandler.SendWaitFrame(frameSend, receiveRetryTimes, retryInterval, frameReceive, out result);
            // On failure rsp keeps the default value set at the top, so callers must check the
            // return value before reading it.
            if (result == null) return false;

            //响应数据处理
            if (typeof(TRsp) == typeof(byte[]))
            {
                // Clone gives the caller its own copy of the reply bytes rather than the array
                // held by the received frame.
                rsp = (TRsp)result.Data.Clone();
            }
            else
            {
                // Any other response type is treated as JSON: the reply data is turned into text
                // with ConvertByteToString and deserialized into TRsp.
                rsp = JsonConvert.DeserializeObject<TRsp>(result.Data.ConvertByteToString());
            }
            return true;
        }
        bool SendData<TReq, TRsp>(byte cmd, byte[] subCmd, TReq req, out TRsp rsp, int receiveRetryTimes, int retryInterval)
        {
            // Unlike the first overload, a byte[] request goes out unchanged instead of being
            // serialized, which lets the peripheral tests send raw one-byte or multi-byte
            // payloads.
            rsp = default(TRsp);
            //请求数据
            byte[] data;
            if (typeof(TReq) == typeof(byte[]))
            {
                data = req as byte[];
            }
            else
            {
                data = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            }

            // The length field counts the three sub-protocol bytes as well as the payload. For
            // example, a one-byte LED state gives 1 + 3 = 4, and a null payload gives exactly 0x00
            // 0x03.
            var frameSend = new BasicFrameEx
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = data == null ? new byte[] { 0x00, 0x03 } : CommunicationHelper.CalculateLength(data.Length + 3, 2),//子协议类型(1) + 子命令序号(2) + 响应数据(n)    
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd,
                Data = data
            };
            //响应数据
            var frameReceive = new BasicFrameEx
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd
            };
            BasicFrameEx result;
            // The template repeats ProtocolType 0x01 and the same subCmd, so the reply it
            // describes belongs to the same subcommand that was sent.
            FrameHandler.SendWaitFrame(frameSend, receiveRetryTimes, retryInterval, frameReceive, out result);
            if (result == null) return false;

            //响应数据处理
            if (typeof(TRsp) == typeof(byte[]))
            {
                rsp = (TRsp)result.Data.Clone();
            }
            else
            {
                rsp = JsonConvert.DeserializeObject<TRsp>(result.Data.ConvertByteToString());
            }
            return true;
        }
        /// <summary>
        /// Unlike the byte[]-aware overload, this one always JSON-serializes a non-null request.
        /// </summary>
        bool SendData<TReq, TRsp>(byte cmd, byte[] subCmd, TReq req, Func<TRsp, ReceiveControl> handler, int receiveRetryTimes, int retryInterval)
        {
            //请求数据
            var data = req == null ? null : Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(req));
            var frameSend = new BasicFrameEx
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                DataLength = data == null ? new byte[] { 0x00, 0x03 } : CommunicationHelper.CalculateLength(data.Length + 3, 2),//子协议类型(1) + 子命令序号(2) + 响应数据(n)    
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd,
                Data = data
            };
            //响应数据
            var frameReceive = new BasicFrameEx
            {
                Header = new byte[] { 0x55, 0xaa },
                Version = new byte[] { 0x00 },
                CMD = new byte[] { cmd },
                ProtocolType = new byte[] { 0x01 },
                SubCMD = subCmd
            };

            // The callback runs once per received frame. A null frame keeps the wait going,
            // and a null handler stops after the first frame. Otherwise the handler's
            // ReceiveControl decides whether to keep listening, so the loop continues for as long
            // as the module keeps reporting key events.
            bool received = false;
            FrameHandler.SendWaitMultiFrame(frameSend, receiveRetryTimes, retryInterval, frameReceive, frame =>
            {
                if (frame == null) return ReceiveControl.Continue;
                received = true;
                if (handler == null) return ReceiveControl.Break;
                // Each non-null frame is deserialized as JSON into TRsp before the handler sees
                // it, so a frame whose data is not valid JSON for TRsp fails here rather than in
                // the handler.
                var rsp = JsonConvert.DeserializeObject<TRsp>(frame.Data.ConvertByteToString());
                return handler(rsp);
            });
            // False when no reply came at all within the retries.
            return received;
        }

        /// <summary>
        /// 切换测试模式
        /// 初次上电模块需要等待10s后，才能响应PC发送的命令
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool SwitchTestMode(out EnterTestModeRsp rsp, int receiveRetryTimes = 200, int retryInterval = 50)
        {
            // rsp is filled from raw reply bytes rather than JSON, and is created before the send,
            // so it is a non-null empty object even when the call fails.
            rsp = new EnterTestModeRsp();
            byte[] result;
            // Command 0x00 with no payload. With the default budget, 200 retries × 50 ms comes to
            // 10 000 ms, which covers the 10 s power-up delay noted above.
            var isOk = SendData<BaseReq, byte[]>(0x00, null, out result, receiveRetryTimes, retryInterval);
            if (!isOk) return false;
            // Byte 0 of the reply is the firmware attribute and byte 1 the protocol version, so
            // the reply must carry at least two bytes.
            rsp.FirmwareAttribute = result[0];
            rsp.ProtocolVersion = result[1];
            return true;
        }
        /// <summary>
        /// 测试GPIO
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestGpio(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x03 with an empty payload; the JSON reply becomes a BaseRsp.
            return SendData<BaseReq, BaseRsp>(0x03, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 模块ble功能测试
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool BleFunctionTest(BleFunctionTestReq req, out BleFunctionTestRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x04; the request object is sent as JSON and the type arguments are inferred
            // from req and rsp.
            return SendData(0x04, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 读主固件指纹
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool GetMasterFirmwareFinger(out GetMasterFirmwareFingerRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x05 with no payload; the reply is JSON for GetMasterFirmwareFingerRsp.
            return SendData<BaseReq, GetMasterFirmwareFingerRsp>(0x05, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 配置模块信息
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool SetConfigInfo(SetConfigInfoReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x06; the configuration request goes out as JSON.
            return SendData(0x06, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 读信息
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool GetConfigInfo(out GetConfigInfoRsp req, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0x07 with no payload; the out parameter carries the parsed reply despite its
            // name.
            return SendData<BaseReq, GetConfigInfoRsp>(0x07, null, out req, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 模块芯片复位
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool ModuleReset(int receiveRetryTimes = 3, int retryInterval = 300)
        {
            byte[] rsp;
            // The reply is read as raw bytes, not JSON.
            var isOk = SendData<BaseReq, byte[]>(0x08, null, out rsp, receiveRetryTimes, retryInterval);
            // Success needs both a reply and a first status byte of 0x00; any other status byte
            // counts as failure, just like a timeout.
            if (isOk && rsp[0] == 0x00) return true;
            return false;
        }
        /// <summary>
        /// 设置授权码
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool SetFirmwareAuthorizationCode(SetFirmwareAuthorizationCodeReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Command 0xE0 is outside the 0x00–0x08 group but still uses the plain frame with a
            // JSON payload.
            return SendData(0xE0, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 连接WIFI模块
        /// 先配WIFI，配完后APP切断
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool DongleConnect(DongleConnectReq req, out DongleConnectRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommands starting 0xFF under command 0xF0 handle the dongle link: 0xFF 0x00
            // connects and 0xFF 0x01 closes. The request is JSON because DongleConnectReq is not a
            // byte array.
            return SendData(0xF0, new byte[] { 0xFF, 0x00 }, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 断开Dongle连接
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool DongleClose(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Same 0xFF group as DongleConnect, second entry, with a null payload so only the
            // three sub-protocol bytes are counted.
            return SendData<BaseReq, BaseRsp>(0xF0, new byte[] { 0xFF, 0x01 }, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试LED
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestLed(TestLedReq.LedStateType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The enum value is narrowed to a single byte and sent raw, because a byte[] request
            // bypasses JSON in the subcommand overload; the reply is still parsed as JSON.
            var data = new byte[] { (byte)req };
            return SendData(0xF0, new byte[] { 0x00, 0x01 }, data, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试继电器
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestRelay(TestRelayReq.RelayActionType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommand 0x00 0x02 receives TestRelayReq.RelayActionType as one raw byte, so only
            // values 0 to 2 of that enum are defined.
            var data = new byte[] { (byte)req };
            return SendData(0xF0, new byte[] { 0x00, 0x02 }, data, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试KEY(扬声器，电位器)
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestKey(Func<TestKeyRsp, ReceiveControl> handler, int receiveRetryTimes = 30, int retryInterval = 300)
        {
            // Key testing is peripheral test 0x00 0x03 of command 0xF0, with a streamed response.
            // The 30 retries at 300 ms allow about 9 s for the operator to press keys.
            return SendData<BaseReq, TestKeyRsp>(0xF0, new byte[] { 0x00, 0x03 }, null, handler, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试湿度温度传感器
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestSimulationSensor(TestSimulationSensorReq.SimulationSensorType req, out TestSimulationSensorRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommand 0x00 0x06 receives the sensor type as one raw byte, and the reply is
            // parsed as JSON into TestSimulationSensorRsp.
            var data = new byte[] { (byte)req };
            return SendData(0xF0, new byte[] { 0x00, 0x06 }, data, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试强电机械(继电器)
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestElectricMachinery(TestElectricMachineryReq.RelayActionType req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommand 0x00 0x07 uses TestElectricMachineryReq.RelayActionType, values 0 to 5.
            // It is separate from TestRelay's enum even though some names overlap, and the numbers
            // do not match: Open is 1 there but 4 here.
            var data = new byte[] { (byte)req };
            return SendData(0xF0, new byte[] { 0x00, 0x07 }, data, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 电量计数(电量校准)
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool SetElectricQuantityCalibration(SetElectricQuantityCalibrationReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Only req.Ref is sent, and its static type chooses the encoding: raw bytes if it is a
            // byte array, JSON otherwise.
            return SendData(0xF0, new byte[] { 0x00, 0x08 }, req.Ref, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 电量计数上报
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool ElectricQuantityCalibration(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommand 0x00 0x09 with no payload triggers the count report that follows the
            // calibration set above.
            return SendData<BaseReq, BaseRsp>(0xF0, new byte[] { 0x00, 0x09 }, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 测试彩光灯
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestColorMixingLamp(TestColorMixingLampReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The five colour values are packed in a fixed order, R, G, B, brightness, colour
            // temperature, making the length field 5 + 3 = 8.
            var data = new byte[] { req.R, req.G, req.B, req.Brightness, req.ColorTemperature };
            return SendData(0xF0, new byte[] { 0x00, 0x0A }, data, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 老化功能测试
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool TestAgeing(byte[] req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // The caller's byte array goes out unchanged; a null array leaves only the three
            // sub-protocol bytes in the length.
            return SendData(0xF0, new byte[] { 0x00, 0x0B }, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 红外发射
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool InfraredEmission(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommands 0x00 0x0C to 0x00 0x0E drive infrared as three payload-less commands:
            // emit once, enter receive mode, exit receive mode.
            return SendData<BaseReq, BaseRsp>(0xF0, new byte[] { 0x00, 0x0C }, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 进入红外接收模式
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool EnterInfraredReceivingMode(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData<BaseReq, BaseRsp>(0xF0, new byte[] { 0x00, 0x0D }, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 退出红外接收模式
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool ExitInfraredReceivingMode(out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            return SendData<BaseReq, BaseRsp>(0xF0, new byte[] { 0x00, 0x0E }, null, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 设置sn值
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool SetSnValueMode(SetSnValueReq req, out BaseRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Subcommand 0x00 0x0F sends the SN request as JSON, and 0x00 0x10 below reads it
            // back.
            return SendData(0xF0, new byte[] { 0x00, 0x0F }, req, out rsp, receiveRetryTimes, retryInterval);
        }
        /// <summary>
        /// 获取sn值
        /// </summary>
        /// <param name="receiveRetryTimes">重试次数</param>
        /// <param name="retryInterval">重试间隔，单位ms</param>
        public bool GetSnValueMode(out GetSnValueRsp rsp, int receiveRetryTimes = 3, int retryInterval = 300)
        {
            // Last subcommand in the 0x00 group; the reply is JSON for GetSnValueRsp.
            return SendData<BaseReq, GetSnValueRsp>(0xF0, new byte[] { 0x00, 0x10 }, null, out rsp, receiveRetryTimes, retryInterval);
        }
    }
}
