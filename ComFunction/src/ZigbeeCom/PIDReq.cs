/*
 * PID request; ReadPIDTest sends it with PID set to "read".
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class PIDReq
    {
        [JsonProperty(PropertyName = "PID")]
        public string PID { get; set; }
    }
}
