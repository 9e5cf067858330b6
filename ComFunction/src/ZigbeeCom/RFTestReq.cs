/*
 * RF test request with one send string, sent with command 0x07.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class RFTestReq
    {
        [JsonProperty(PropertyName = "send")]
        public string Send { get; set; }
    }
}
