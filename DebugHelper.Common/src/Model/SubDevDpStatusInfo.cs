using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 获取子设备DP状态信息数据模型
    /// </summary>
    public class SubDevDpStatusInfo
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// dpid列表
        /// </summary>
        [JsonProperty(PropertyName = "dpid")]
        public List<int> DpId { get; set; }
    }
}
