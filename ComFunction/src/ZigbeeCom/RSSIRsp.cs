/*
 * RSSI reply whose ret key is read as an int, not as BaseRsp's bool.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class RSSIRsp
    {
        [JsonProperty(PropertyName = "ret")]
        public int ret { get; set; }
    }
}
