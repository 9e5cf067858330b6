/*
 * Request carrying the ssid string for a WiFi function test.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class WifiFunctionTestReq
    {
        [JsonProperty(PropertyName = "ssid")]
        public string Ssid { get; set; }
    }
}
