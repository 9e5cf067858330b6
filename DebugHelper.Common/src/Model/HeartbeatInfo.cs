using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 获取子设备心跳数据模型
    /// </summary>
    public class HeartbeatInfo
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// 设备心跳时间
        /// </summary>
        [JsonProperty(PropertyName = "hb_time")]
        public int HeartbeatTime { get; set; }
    }
}
