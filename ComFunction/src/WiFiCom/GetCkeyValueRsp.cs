/*
 * Reply holding a ckey string alongside the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class GetCkeyValueRsp:BaseRsp
    {
        [JsonProperty(PropertyName = "ckey")]
        public string Ckey { get; set; }
    }
}
