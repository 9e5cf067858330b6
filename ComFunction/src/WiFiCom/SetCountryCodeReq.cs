/*
 * Request carrying one country string under JSON key country.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class SetCountryCodeReq
    {
        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }
    }
}
