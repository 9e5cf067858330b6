/*
 * Zigbee result flag under JSON key ret; most ZigbeeComServer commands parse their reply as this
 * type.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class BaseRsp
    {
        [JsonProperty(PropertyName = "ret")]
        public bool Ret { get; set; }
    }
}
