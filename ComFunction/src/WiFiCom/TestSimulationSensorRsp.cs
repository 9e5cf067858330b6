/*
 * Simulated sensor reply with two ints under JSON keys S1 and S2.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class TestSimulationSensorRsp
    {
        [JsonProperty(PropertyName = "S1")]
        public int S1 { get; set; }
        [JsonProperty(PropertyName = "S2")]
        public int S2 { get; set; }
    }
}
