/*
 * Reply holding a country string alongside the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class GetCountryCodeRsp : BaseRsp
    {
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }
    }
}
