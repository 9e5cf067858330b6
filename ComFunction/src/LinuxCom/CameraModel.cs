using TuyaSmart.PMS.Models;
using Newtonsoft.Json;
using TuyaSmart.PMS.Models.CmdModels;

namespace ComFunction.LinuxCom
{
    /// <summary>
    /// 功能测试-声响测试-请求
    /// </summary>
    public class TestHornReq
    {
        /// <summary>
        /// 声响开关
        /// </summary>
        [JsonProperty(PropertyName = "sound")]
        public bool Sound { get; set; }
    }

    /// <summary>
    /// 功能测试-MIC测试-请求
    /// </summary>
    public class TestMikeReq
    {
        /// <summary>
        /// 功放控制
        /// </summary>
        [JsonProperty(PropertyName = "speaker")]
        public bool Speaker { get; set; }
    }

    /// <summary>
    /// 功能测试-补光灯控制-请求
    /// </summary>
    public class TestIRLEDReq
    {
        /// <summary>
        /// Serialized under the key "irLED"; true and false are the only two states this request
        /// can carry.
        /// </summary>
        [JsonProperty(PropertyName = "irLED")]
        public bool IRLED { get; set; }
    }

    /// <summary>
    /// 功能测试-摄像头视频预览-请求应答
    /// </summary>
    public class CameraTestRsp : BaseRsp
    {
        /// <summary>
        /// 预览URL
        /// </summary>
        [JsonProperty(PropertyName = "rtspUrl")]
        public string RTSPUrl { get; set; }
    }
}
