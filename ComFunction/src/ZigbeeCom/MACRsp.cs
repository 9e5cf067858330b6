using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    /// <summary>
    /// Reply to the MAC read command.
    /// </summary>
    public class MACRsp
    {
        /// <summary>
        /// 返回 MAC 地址值
        /// </summary>
        [JsonProperty(PropertyName = "mac")]
        public string MAC { get; set; }
    }
}
