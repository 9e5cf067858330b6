/*
 * Key reply: int keyID mapped to KeyId, with no ret flag.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class TestKeyRsp
    {
        [JsonProperty(PropertyName = "keyID")]
        public int KeyId { get; set; }
    }
}
