/*
 * Request carrying one ckey string under JSON key ckey.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class SetCkeyValueReq
    {
        [JsonProperty(PropertyName = "ckey")]
        public string Ckey { get; set; }
    }
}
