using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 获设备子device信息
    /// </summary>
    public class SubDevInfo
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// 子device版本号
        /// </summary>
        [JsonProperty(PropertyName = "ver")]
        public string Ver { get; set; }
    }
}
