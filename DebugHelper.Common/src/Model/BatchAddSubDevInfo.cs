/*
 * JSON payload for adding several sub-devices of one product at once; Newtonsoft.Json writes Pid,
 * IdList and Version under the keys pid, cids and ver.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DebugHelper.Common.Model
{
    public class BatchAddSubDevInfo
    {
        /// <summary>
        /// 产品ID
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        public string Pid { get; set; }

        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "cids")]
        public List<string> IdList { get; set; }

        /// <summary>
        /// 版本信息 如1.0.0
        /// </summary>
        [JsonProperty(PropertyName = "ver")]
        public string Version { get; set; }
    }
}
