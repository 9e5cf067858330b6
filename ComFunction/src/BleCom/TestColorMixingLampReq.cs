namespace ComFunction.BleCom
{
    /// <summary>
    /// 测试彩光灯 -> 请求
    /// </summary>
    class TestColorMixingLampReq
    {
        /// <summary>
        /// R
        /// </summary>
        public byte R { get; set; }
        /// <summary>
        /// G
        /// </summary>
        public byte G { get; set; }
        /// <summary>
        /// B
        /// </summary>
        public byte B { get; set; }
        /// <summary>
        /// 亮度
        /// </summary>
        public byte Brightness { get; set; }
        /// <summary>
        /// 色温
        /// </summary>
        public byte ColorTemperature { get; set; }
    }
}
