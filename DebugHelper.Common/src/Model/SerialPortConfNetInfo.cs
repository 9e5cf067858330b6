using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 串口配网
    /// </summary>
    public class SerialPortConfNetInfo
    {
        /// <summary>
        /// 名称
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public string SSID { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public string Password { get; set; }

        /// <summary>
        /// token
        /// </summary>
        [JsonProperty(PropertyName = "t")]
        public string Token { get; set; }
    }
}
