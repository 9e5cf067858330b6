/*
 * Reply with rssi as a string plus the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class WifiFunctionTestRsp:BaseRsp
    {
        [JsonProperty(PropertyName = "rssi")]
        public string Rssi { get; set; }
    }
}
