using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 数据json实体
    /// </summary>
    public class SelectDataJsonModel
    {
        /// <summary>
        /// 数据
        /// </summary>
        [JsonProperty("data")]
        public List<SourceData> Data { get; set; }
    }

    /// <summary>
    /// 数据实体类
    /// </summary>
    public class SourceData
    {
        /// <summary>
        /// key
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// value
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
