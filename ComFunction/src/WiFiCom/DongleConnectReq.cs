/*
 * JSON request carrying ssid and mac strings for a dongle connection.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class DongleConnectReq
    {
        [JsonProperty(PropertyName = "ssid")]
        public string Ssid { get; set; }
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }
}
