/*
 * Config reply with crc32 as a string, returned for commands 0x80 and 0x81.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class ConfigRsp : BaseRsp
    {
        [JsonProperty(PropertyName = "crc32")]
        public string Crc32 { get; set; }
    }
}
