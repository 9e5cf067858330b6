/*
 * Reply with muid and mac strings plus the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class GetMacAndMuidRsp:BaseRsp
    {
        [JsonProperty(PropertyName = "muid")]
        public string Muid { get; set; }
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }
}
