/*
 * Firmware key request with one key string, sent with command 0xE0.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class WriteFirmwareKeyReq
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
    }
}
