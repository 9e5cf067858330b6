using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 添加子设备数据模型
    /// </summary>
    public class AddSubDevInfo
    {
        /// <summary>
        /// 添加子device的类型 0:常规设备添加; 1:pk设备添加
        /// </summary>
        [JsonProperty(PropertyName = "pk_type")]
        public int? PkType { get; set; }

        /// <summary>
        /// 子device ID
        /// </summary>
        [JsonProperty(PropertyName = "sub_id")]
        public string SubId { get; set; }

        /// <summary>
        /// 产品ID
        /// </summary>
        [JsonProperty(PropertyName = "pid")]
        public string Pid { get; set; }

        /// <summary>
        /// 版本信息 如1.0.0
        /// </summary>
        [JsonProperty(PropertyName = "ver")]
        public string Ver { get; set; }
    }
}
