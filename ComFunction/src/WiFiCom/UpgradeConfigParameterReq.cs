/*
 * Upgrade parameters sent as JSON with three ints: baud, crc32 and size. All are plain int, so
 * each serializes as a JSON number.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class UpgradeConfigParameterReq
    {
        [JsonProperty(PropertyName = "baud")]
        public int Baud { get; set; }
        [JsonProperty(PropertyName = "crc32")]
        public int Crc32 { get; set; }
        [JsonProperty(PropertyName = "size")]
        public int Size { get; set; }
    }
}
