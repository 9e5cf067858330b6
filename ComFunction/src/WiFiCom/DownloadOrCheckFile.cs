/*
 * Length and checksum pair, both ints, under JSON keys len and crc32.
 */
using Newtonsoft.Json;

namespace ComFunction.WiFiCom
{
    public class DownloadOrCheckFile
    {
        [JsonProperty(PropertyName = "len")]
        public int Len { get; set; }
        [JsonProperty(PropertyName = "crc32")]
        public int Crc32 { get; set; }
    }
}
