/*
 * Reply to ReadPIDTest holding the PID string, with no ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class PIDRsp
    {
        [JsonProperty(PropertyName = "PID")]
        public string PID { get; set; }
    }
}
