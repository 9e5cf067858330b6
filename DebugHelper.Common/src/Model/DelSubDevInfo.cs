using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 子设备删除数据模型
    /// </summary>
    public class DelSubDevInfo
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// 子device使用证书
        /// </summary>
        [JsonProperty(PropertyName = "devkey")]
        public string DevKey { get; set; }
    }
}
