namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 子设备临时DP数据模型
    /// </summary>
    public class SubDevTempDpModel
    {
        /// <summary>
        /// 子device ID
        /// </summary>
        public string SubId { get; set; }

        /// <summary>
        /// 数据路径
        /// </summary>
        public string DataPath { get; set; }

        /// <summary>
        /// DP数据
        /// </summary>
        public DpModel DataPoint { get; set; }
    }
}
