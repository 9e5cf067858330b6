/*
 * Reply with a single sn string; it does not inherit the ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class GetSnValueRsp
    {
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }
}
