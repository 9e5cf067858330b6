using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    /// <summary>
    /// Sent with "read" to request the MAC address.
    /// </summary>
    public class MACReq
    {
        /// <summary>
        /// 写的 MAC 地址值 
        /// </summary>
        [JsonProperty(PropertyName = "mac")]
        public string MAC { get; set; }
    }
}
