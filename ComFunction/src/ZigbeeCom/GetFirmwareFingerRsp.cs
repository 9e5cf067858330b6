/*
 * Reply to command 0x06 carrying firmName, firmVer, N and V as strings plus the inherited ret
 * flag; the first two keys map to FirmwareName and FirmwareVer.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class GetFirmwareFingerRsp:BaseRsp
    {
        [JsonProperty(PropertyName = "firmName")]
        public string FirmwareName { get; set; }
        [JsonProperty(PropertyName = "firmVer")]
        public string FirmwareVer { get; set; }
        [JsonProperty(PropertyName = "N")]
        public string N { get; set; }
        [JsonProperty(PropertyName = "V")]
        public string V { get; set; }

    }
}
