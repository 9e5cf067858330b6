using Newtonsoft.Json;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// Wi-Fi credentials for the function test, serialized under the keys ssid and password.
    /// </summary>
    public class FuncTestInfo
    {
        /// <summary>
        /// wifi ssid
        /// </summary>
        [JsonProperty(PropertyName = "ssid")]
        public string SSID { get; set; }

        /// <summary>
        /// wifi 密码
        /// </summary>
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }
}
