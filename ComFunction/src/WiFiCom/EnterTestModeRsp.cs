namespace ComFunction.WiFiCom
{
    /// <summary>
    /// Test-mode flags for WiFi modules, filled by position rather than from JSON.
    /// </summary>
    public class EnterTestModeRsp
    {
        /// <summary>
        /// 读取写入 SN 协议的版本：0 为默认协议，写入和读取值为一个字符串。1 为第二版协议，读取返回值为json字符串
        /// </summary>
        public byte ProtocolVersion { get; set; }

        /// <summary>
        /// 是否提供 MAC 地址服务：写入和读取返回只有 OK 支持测试软件提供本地的 MAC 地址服务0-不支持，1-支持。
        /// </summary>
        public byte IsProvideMac { get; set; }
    }
}
