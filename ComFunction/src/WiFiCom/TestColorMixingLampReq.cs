namespace ComFunction.WiFiCom
{
    /// <summary>
    /// Each channel is one byte, so values range from 0 to 255.
    /// </summary>
    public class TestColorMixingLampReq
    {
        /// <summary>
        /// 红
        /// </summary>
        public byte R { get; set; }

        /// <summary>
        /// 绿
        /// </summary>
        public byte G { get; set; }

        /// <summary>
        /// 蓝
        /// </summary>
        public byte B { get; set; }

        /// <summary>
        /// 亮度
        /// </summary>
        public byte Brightness { get; set; }

        /// <summary>
        /// 色温值
        /// </summary>
        public byte ColorTemperature { get; set; }
    }
}
