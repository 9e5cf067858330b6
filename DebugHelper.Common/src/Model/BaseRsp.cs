/*
 * Response base with one flag, which Json.NET reads and writes under the JSON key "ret".
 */
using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 所有IOT请求Response的头
    /// </summary>
    public class BaseRsp
    {

        [JsonProperty(PropertyName = "ret")]
        public bool Ret { get; set; }

        public BaseRsp()
        {

        }

    }
}
