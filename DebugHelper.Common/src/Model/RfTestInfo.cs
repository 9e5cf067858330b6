/*
 * JSON model for an RF test reply: a boolean under ret and the RSSI reading as a string under
 * rssi.
 */
using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    public class RfTestInfo
    {
        [JsonProperty(PropertyName = "ret")]
        public bool Ret { get; set; }

        [JsonProperty(PropertyName = "rssi")]
        public string Rssi { get; set; }
    }
}
