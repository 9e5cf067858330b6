/*
 * Configuration record that inherits the ret flag from BaseRsp, so its JSON carries that key
 * beside the nine declared here. The JsonProperty names, not the C# names, set the wire keys:
 * Auzkey is written as auzKey, Appwd as ap_pwd, ProdTest as prod_test and Prod_idx as prod_idx.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class ConfigInfoReqAndRsp : BaseRsp
    {
        [JsonProperty(PropertyName = "auzKey")]
        public string Auzkey { get; set; }
        [JsonProperty(PropertyName = "uuid")]
        public string Uuid { get; set; }
        [JsonProperty(PropertyName = "prod_test")]
        public bool ProdTest { get; set; }
        [JsonProperty(PropertyName = "ap_ssid")]
        public string ApSsid { get; set; }
        [JsonProperty(PropertyName = "ap_pwd")]
        public string Appwd { get; set; }
        [JsonProperty(PropertyName = "firmName")]
        public string FirmName { get; set; }
        [JsonProperty(PropertyName = "firmVer")]
        public string FirmVer { get; set; }
        [JsonProperty(PropertyName = "prod_idx")]
        public string Prod_idx { get; set; }
        [JsonProperty(PropertyName = "mac")]
        public string Mac { get; set; }
    }
}
