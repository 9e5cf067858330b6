using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 获取网关产品信息
    /// </summary>
    public class GatewayPrdInfo
    {
        /// <summary>
        /// 产品版本号
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public string Ver { get; set; }

        /// <summary>
        /// 产品响应模式
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public int Mode { get; set; }

        /// <summary>
        /// 产品能力
        /// </summary>
        [JsonProperty(PropertyName = "cap")]
        public int Capability { get; set; }

        /// <summary>
        /// 子类型
        /// </summary>
        [JsonProperty(PropertyName = "tp")]
        public int SubType { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public string Pid { get; set; }
    }
}
