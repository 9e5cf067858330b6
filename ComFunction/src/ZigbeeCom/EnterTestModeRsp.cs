namespace ComFunction.ZigbeeCom
{
    /// <summary>
    /// Filled field by field from the test-mode reply bytes, not from JSON; byte order follows the
    /// property order.
    /// </summary>
    public class EnterTestModeRsp
    {
        /// <summary>
        /// 信号传输方式：0是默认方式，1为生产测试信号接口 
        /// </summary>
        public byte SignalPath { get; set; }

        /// <summary>
        /// 测试方式，0为默认方式，1为离线测试模式 
        /// </summary>
        public byte TestType { get; set; }

        /// <summary>
        /// 写入PID标志，1可以写入，0不可以写入 
        /// </summary>
        public byte IsWritePid { get; set; }

        /// <summary>
        /// 写入SN模式设置，1可以写入 0不可以写入 
        /// </summary>
        public byte IsWriteSN { get; set; }

        /// <summary>
        /// 预留值 
        /// </summary>
        public byte[] Reserved { get; set; }
    }
}
