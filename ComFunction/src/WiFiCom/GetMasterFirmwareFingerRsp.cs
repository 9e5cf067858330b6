/*
 * Reply whose JSON keys firmName and firmVer fill MasterFirmwareName and MasterFirmwareVer, plus
 * the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class GetMasterFirmwareFingerRsp : BaseRsp
    {
        [JsonProperty(PropertyName = "firmName")]
        public string MasterFirmwareName { get; set; }
        [JsonProperty(PropertyName = "firmVer")]
        public string MasterFirmwareVer { get; set; }
    }
}
