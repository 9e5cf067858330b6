/*
 * Request carrying nine string fields for HomeKit provisioning, each under an explicit JSON key
 * such as accessoryName, atoken, setupSalt and setupId. It has no ret flag. GetHomekitAtokenRsp
 * uses the same nine keys, so the two key sets stay aligned only if they are edited together.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class SetHomekitAtokenReq
    {
        [JsonProperty(PropertyName = "accessoryName")]
        public string AccessoryName { get; set; }
        [JsonProperty(PropertyName = "manufacture")]
        public string Manufacture { get; set; }
        [JsonProperty(PropertyName = "model")]
        public string Model { get; set; }
        [JsonProperty(PropertyName = "sn")]
        public string Sn { get; set; }
        [JsonProperty(PropertyName = "auuid")]
        public string Auuid { get; set; }
        [JsonProperty(PropertyName = "atoken")]
        public string Atoken { get; set; }
        [JsonProperty(PropertyName = "setupSalt")]
        public string SetupSalt { get; set; }
        [JsonProperty(PropertyName = "setupVerify")]
        public string SetupVerify { get; set; }
        [JsonProperty(PropertyName = "setupId")]
        public string SetupId { get; set; }
    }
}
