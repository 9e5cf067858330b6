/*
 * Reply with an int size plus the inherited ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class IpcScreenshotsRsp:BaseRsp
    {
        [JsonProperty(PropertyName = "size")]
        public int Size { get; set; }
    }
}
