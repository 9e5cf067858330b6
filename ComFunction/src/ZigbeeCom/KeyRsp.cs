/*
 * Per-frame key reply parsed in KeyTest: int keyID mapped to KeyID.
 */
using Newtonsoft.Json;

namespace ComFunction.ZigbeeCom
{
    public class KeyRsp
    {
        [JsonProperty(PropertyName = "keyID")]
        public int KeyID { get; set; }
    }
}
