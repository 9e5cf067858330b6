/*
 * Request carrying one mac string under JSON key mac.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class SetMasterMacReq
    {
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }
}
