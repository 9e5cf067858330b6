/*
 * Request carrying one sn string under JSON key sn.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class SetSnValueReq
    {
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
    }
}
