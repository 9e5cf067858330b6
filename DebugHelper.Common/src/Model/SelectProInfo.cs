using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 设置产品信息
    /// </summary>
    public class SelectProInfo
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        [JsonProperty(PropertyName = "p")]
        public string Pid { get; set; }

        /// <summary>
        /// 产品版本号
        /// </summary>
        [JsonProperty(PropertyName = "v")]
        public string Ver { get; set; }

        /// <summary>
        /// 产品响应模式
        /// </summary>
        [JsonProperty(PropertyName = "m")]
        public string Mode { get; set; }
    }
}
