using Newtonsoft.Json;
using TuyaSmart.PMS.Models.CmdModels;

namespace ComFunction.LinuxCom
{
    /// <summary>
    /// 写入国家码(固件授权码)
    /// </summary>
    public class WriteCountryCodeReq
    {
        /// <summary>
        /// 国家码
        /// </summary>
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

    }

    /// <summary>
    /// 读取国家码(固件授权码)------回应
    /// </summary>
    public class ReadCountryCodeRsp : BaseRsp
    {
        /// <summary>
        /// 国家码
        /// </summary>
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

    }
}
