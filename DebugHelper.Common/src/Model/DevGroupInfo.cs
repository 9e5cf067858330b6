using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 设备组地址查询数据模型
    /// </summary>
    public class DevGroupInfo
    {
        /// <summary>
        /// 设备组ID
        /// </summary>
        [JsonProperty(PropertyName = "gid")]
        public string GroupId { get; set; }

        /// <summary>
        /// 子设备ID列表
        /// </summary>
        [JsonProperty(PropertyName = "cids")]
        public List<string> IdList { get; set; }

        /// <summary>
        /// 子设备组地址列表设置情况
        /// </summary>
        [JsonProperty(PropertyName = "rets")]
        public List<int> RetList { get; set; }
    }
}
