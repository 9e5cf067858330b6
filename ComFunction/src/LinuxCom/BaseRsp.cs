/*
 * Defines the JSON request and reply bodies exchanged with a device. Each property is bound by a
 * Newtonsoft JsonProperty attribute to the short key used on the wire, so renaming a C# property
 * is harmless, but changing a key string changes the protocol. Replies that derive from BaseRsp
 * also carry the boolean "ret" result. Those that do not, such as the MAC, SN, BSN, config and key
 * replies, carry only their payload. The Slave requests add an integer "cpu" field to pick the
 * coprocessor.
 */
using Newtonsoft.Json;

namespace ComFunction.LinuxCom
{
    /// <summary>
    /// Shared result flag: Newtonsoft fills Ret from the "ret" key, and it stays false when a reply
    /// omits that key.
    /// </summary>
    public class BaseRsp
    {
        [JsonProperty("ret")]
        public bool Ret { get; set; }


    }
    public class GetSlaveFirmwareFingerReq
    {
        /// <summary>
        /// The cpu index is the only field sent, so a request with CPU left at 0 still serializes
        /// as "cpu":0.
        /// </summary>
        [JsonProperty("cpu")]
        public int CPU { get; set; }
    }

    /// <summary>
    /// Binds the same firmName and firmVer keys as GetMasterFirmwareFingerRsp, so both replies
    /// parse the same way; only the JSON keys, not the property names, decide what gets filled.
    /// </summary>
    public class GetSlaveFirmwareFingerRsp : BaseRsp
    {
        /// <summary>
        /// 协处理器固件名称
        /// </summary>
        [JsonProperty("firmName")]
        public string MasterFirmwareName { get; set; }

        /// <summary>
        /// 协处理器固件版本
        /// </summary>
        [JsonProperty("firmVer")]
        public string MasterFirmwareVer { get; set; }
    }

    public class WriteConfigInfoReq
    {
        /// <summary>
        /// AuthKey is bound to the key "auzkey" exactly as written, and ReadConfigInfoRsp binds the
        /// same key.
        /// </summary>
        [JsonProperty("auzkey")]
        public string AuthKey { get; set; }

        [JsonProperty("uuid")]
        public string UUID { get; set; }

        [JsonProperty("pid")]
        public string PID { get; set; }
    }

    /// <summary>
    /// Has no pid and no ret, so a pid present in the reply is skipped during deserialization under
    /// Newtonsoft's default handling of unknown members.
    /// </summary>
    public class ReadConfigInfoRsp
    {
        [JsonProperty("auzkey")]
        public string AuthKey { get; set; }

        [JsonProperty("uuid")]
        public string UUID { get; set; }
    }

    public class WriteMasterMACReq
    {
        /// <summary>
        /// 主控 MAC
        /// </summary>
        [JsonProperty("mac")]
        public string MAC { get; set; }
    }

    public class ReadMasterMACRsp
    {
        /// <summary>
        /// 主控 MAC
        /// </summary>
        [JsonProperty("mac")]
        public string MAC { get; set; }
    }

    public class WriteSlaveMACReq
    {
        [JsonProperty("cpu")]
        public int CPU { get; set; }

        /// <summary>
        /// 协处理器 MAC
        /// </summary>
        [JsonProperty("mac")]
        public string MAC { get; set; }
    }

    public class ReadSlaveMACReq
    {
        [JsonProperty("cpu")]
        public int CPU { get; set; }
    }

    public class ReadSlaveMACRsp
    {
        /// <summary>
        /// 协处理器 MAC
        /// </summary>
        [JsonProperty("mac")]
        public string MAC { get; set; }
    }

    public class TestKeyRsp
    {
        /// <summary>
        /// 按键事件
        /// </summary>
        [JsonProperty("keyEvent")]
        public string KeyEvent { get; set; }
    }

    public class TestLEDReq
    {
        /// <summary>
        /// No string-enum converter is attached, so Newtonsoft writes LightAction as its number;
        /// for example, Twinkle goes out as 2, and the listed values must stay in step with the
        /// device.
        /// </summary>
        public enum LightActionType
        {
            /// <summary>
            /// 灯亮
            /// </summary>
            AllOn = 0x00,

            /// <summary>
            /// 灯灭
            /// </summary>
            AllOff = 0x01,

            /// <summary>
            /// 闪烁
            /// </summary>
            Twinkle = 0x02
        }

        /// <summary>
        /// lightAction说明：0：灯亮、1：灯灭、2：灯闪烁
        /// </summary>
        [JsonProperty("lightAction")]
        public LightActionType LightAction { get; set; }

    }

    /// <summary>
    /// The five-character limit described below is not checked by this class, so the value is
    /// serialized exactly as the caller sets it.
    /// </summary>
    public class WriteBSNReq
    {
        /// <summary>
        /// 批次SN(BSN)只能包含英文、数字五个字符(例如:TA003)
        /// </summary>
        [JsonProperty("bsn")]
        public string BSN { get; set; }
    }

    public class ReadBSNRsp
    {
        /// <summary>
        /// 批次SN(BSN)
        /// </summary>
        [JsonProperty("bsn")]
        public string BSN { get; set; }
    }

    public class WriteSNReq
    {
        /// <summary>
        /// 设备SN(例如:604216657ceb6119a7w7)
        /// </summary>
        [JsonProperty("sn")]
        public string SN { get; set; }
    }

    public class ReadSNRsp
    {
        /// <summary>
        /// 设备SN
        /// </summary>
        [JsonProperty("sn")]
        public string SN { get; set; }
    }

    public class TestMasterRFReq_Wifi
    {
        [JsonProperty("ssid")]
        public string SSID { get; set; }
    }

    /// <summary>
    /// Derives from BaseRsp, so ret and rssi arrive in the same JSON object.
    /// </summary>
    public class TestMasterRFRsp_Wifi : BaseRsp
    {
        [JsonProperty("rssi")]
        public int RSSI { get; set; }
    }

    /// <summary>
    /// Both fields are plain integers with no range check; the reply type has its own separate num
    /// field.
    /// </summary>
    public class TestMasterRFReq_Zigbee
    {
        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("num")]
        public int Num { get; set; }
    }

    public class TestMasterRFRsp_Zigbee : BaseRsp
    {
        [JsonProperty("num")]
        public int Num { get; set; }
    }

    /// <summary>
    /// Same as the master Wi-Fi request, with the cpu index added to pick the coprocessor.
    /// </summary>
    public class TestSlaveRFReq_Wifi
    {
        [JsonProperty("cpu")]
        public int CPU { get; set; }

        [JsonProperty("ssid")]
        public string SSID { get; set; }
    }

    public class TestSlaveRFRsp_Wifi : BaseRsp
    {
        [JsonProperty("rssi")]
        public int RSSI { get; set; }
    }

    /// <summary>
    /// Master Zigbee fields plus cpu; all three are serialized as integers.
    /// </summary>
    public class TestSlaveRFReq_Zigbee
    {
        [JsonProperty("cpu")]
        public int CPU { get; set; }

        [JsonProperty("channel")]
        public int Channel { get; set; }

        [JsonProperty("num")]
        public int Num { get; set; }
    }

    public class TestSlaveRFRsp_Zigbee : BaseRsp
    {
        [JsonProperty("num")]
        public int Num { get; set; }
    }

    public class TestBandwidthReq
    {
        [JsonProperty("thresh")]
        public int Thresh { get; set; }
    }
    /// <summary>
    /// Bandwidth comes back as an int next to ret in the same reply object.
    /// </summary>
    public class TestBandwidthRsp: BaseRsp
    {
        [JsonProperty("bandwidth")]
        public int Bandwidth { get; set; }
    }

    public class PreviewVideoReq
    {
        [JsonProperty("thresh")]
        public int Thresh { get; set; }
    }

    /// <summary>
    /// RTSPUrl is read from the "rtspUrl" key alongside ret.
    /// </summary>
    public class PreviewVideoRsp : BaseRsp
    {
        [JsonProperty("rtspUrl")]
        public string RTSPUrl { get; set; }
    }

    public class TestIRCUTReq
    {
        /// <summary>
        /// Plain int with no validation, so any value the caller sets is sent unchanged.
        /// </summary>
        [JsonProperty("ircutSwitch")]
        public int IRCUTSwitch { get; set; }
    }
}
