/*
 * Calibration request with ints under JSON keys v and p, sent with command 0x12.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class PowerReq
    {
        [JsonProperty(PropertyName = "v")]
        public int V { get; set; }
        [JsonProperty(PropertyName = "p")]
        public int P { get; set; }
    }
}
