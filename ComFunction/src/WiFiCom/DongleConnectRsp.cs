/*
 * Dongle connection reply: the inherited ret flag plus a msg string.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class DongleConnectRsp : BaseRsp
    {
        [JsonProperty(PropertyName = "msg")]
        public string Msg { get; set; }
    }
}
