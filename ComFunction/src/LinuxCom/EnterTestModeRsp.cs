using Newtonsoft.Json;

namespace ComFunction.LinuxCom
{
    /// <summary>
    /// 进入测试模式响应
    /// </summary>
    public class EnterTestModeRsp
    {
        /// <summary>
        /// 通信协议
        /// </summary>
        [JsonProperty("comProtocol")]
        public string ComProtocol { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        [JsonProperty("deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// 测试过程是否会烧录mac(上位机是否需要比对上位机具有mac)
        /// </summary>
        [JsonProperty("writeMac")]
        public bool WriteMac { get; set; }
    }
}
