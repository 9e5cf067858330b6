using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 设备组地址更新数据模型
    /// </summary>
    public class UpdateGroupAddressInfo
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// 设备组ID
        /// </summary>
        [JsonProperty(PropertyName = "gid")]
        public string GroupId { get; set; }
    }
}
