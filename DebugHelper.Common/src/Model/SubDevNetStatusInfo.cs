using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 获取子设备网络状态信息数据模型
    /// </summary>
    public class SubDevNetStatusInfo
    {
        /// <summary>
        /// 是否返回全量的设备 0:返回指定ID的状态; 1:返回全量的设备状态
        /// </summary>
        [JsonProperty(PropertyName = "all")]
        public int All { get; set; }

        /// <summary>
        /// 子device ID列表
        /// </summary>
        [JsonProperty(PropertyName = "cids")]
        public List<string> Cids { get; set; }

        /// <summary>
        /// 子device网络状态
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public int State { get; set; }
    }
}
