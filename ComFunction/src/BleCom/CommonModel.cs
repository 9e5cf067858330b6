using Newtonsoft.Json;

namespace ComFunction.BleCom
{
    /// <summary>
    /// 请求基础
    /// </summary>
    public class BaseReq
    {
    }

    /// <summary>
    /// 应答基础
    /// </summary>
    public class BaseRsp
    {
        /// <summary>
        /// Reply classes that derive from this carry the device's own pass or fail flag under
        /// "ret", separate from the transport result returned by the send methods.
        /// </summary>
        [JsonProperty(PropertyName = "ret")]
        public bool Ret { get; set; }
    }

    /// <summary>
    /// 产测-测试模式切换----回应
    /// </summary>
    public class EnterTestModeRsp
    {
        /// <summary>
        /// 固件自身属性
        /// </summary>
        public byte FirmwareAttribute { get; set; }

        /// <summary>
        /// 通信协议
        /// </summary>
        public byte ProtocolVersion { get; set; }
    }

    /// <summary>
    /// 获取设备ID----回应
    /// </summary>
    public class GetEquipmentIdRsp : BaseRsp
    {
        /// <summary>
        /// 无线mac地址
        /// </summary>
        [JsonProperty(PropertyName = "hid")]
        public string Hid { get; set; }
    }

    /// <summary>
    /// 获取设备ID----请求
    /// </summary>
    public class GetEquipmentIdReq
    {
        /// <summary>
        /// 无线mac地址
        /// </summary>
        [JsonProperty(PropertyName = "hid")]
        public string Hid { get; set; }
    }

    /// <summary>
    /// BLE 功能测试请求
    /// </summary>
    public class BleFunctionTestReq
    {
        /// <summary>
        /// Ssid
        /// </summary>
        [JsonProperty(PropertyName = "ssid")]
        public string Ssid { get; set; }
    }

    /// <summary>
    /// BLE 功能测试应答
    /// </summary>
    public class BleFunctionTestRsp : BaseRsp
    {
        /// <summary>
        /// Rssi
        /// </summary>
        [JsonProperty(PropertyName = "rssi")]
        public string Rssi { get; set; }
    }

    /// <summary>
    /// 获取主机指纹回应
    /// </summary>
    public class GetMasterFirmwareFingerRsp : BaseRsp
    {
        /// <summary>
        /// 固件名称
        /// </summary>
        [JsonProperty(PropertyName = "firmName")]
        public string MasterFirmwareName { get; set; }

        /// <summary>
        /// 固件版本
        /// </summary>
        [JsonProperty(PropertyName = "firmVer")]
        public string MasterFirmwareVer { get; set; }
    }

    /// <summary>
    /// 产测 写入配置信息请求
    /// </summary>
    public class SetConfigInfoReq
    {
        /// <summary>
        /// 固件授权码
        /// </summary>
        [JsonProperty(PropertyName = "auzkey")]
        public string Auzkey { get; set; }

        /// <summary>
        /// UUID
        /// </summary>
        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// MAC
        /// </summary>
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }

        /// <summary>
        /// 产测标识
        /// </summary>
        [JsonProperty(PropertyName = "prod_test")]
        public string ProdTest { get; set; }

        /// <summary>
        /// PID
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        public string Pid { get; set; }
    }

    /// <summary>
    /// 产测 读取配置信息 回应
    /// </summary>
    public class GetConfigInfoRsp
    {
        /// <summary>
        /// 固件授权码
        /// </summary>
        [JsonProperty(PropertyName = "auzkey")]
        public string Auzkey { get; set; }

        /// <summary>
        /// UUID
        /// </summary>
        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }

        /// <summary>
        /// MAC
        /// </summary>
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }

        /// <summary>
        /// 产测标识
        /// </summary>
        [JsonProperty(PropertyName = "prod_test")]
        public string ProdTest { get; set; }

        /// <summary>
        /// PID
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        public string Pid { get; set; }
    }

    /// <summary>
    /// 产测 写入固建授权码 请求
    /// </summary>
    public class SetFirmwareAuthorizationCodeReq
    {
        /// <summary>
        /// 固件授权码
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
    }

    /// <summary>
    /// 连接MVD请求
    /// </summary>
    public class DongleConnectReq
    {
        /// <summary>
        /// MACmvd
        /// </summary>
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }

    /// <summary>
    /// 连接MVD回应
    /// </summary>
    public class DongleConnectRsp : BaseRsp
    {
        /// <summary>
        /// msg
        /// </summary>
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }
    }
}
