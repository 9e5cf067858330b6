/*
 * Main-controller firmware fingerprint reply: Newtonsoft fills the name and version from the
 * firmName and firmVer keys, plus ret from BaseRsp.
 */
using Newtonsoft.Json;

namespace ComFunction.LinuxCom
{
    public class GetMasterFirmwareFingerRsp : BaseRsp
    {
        /// <summary>
        /// 主控固件名称
        /// </summary>
        [JsonProperty("firmName")]
        public string MasterFirmwareName { get; set; }

        /// <summary>
        /// 主控固件版本
        /// </summary>
        [JsonProperty("firmVer")]
        public string MasterFirmwareVer { get; set; }
    }
}
