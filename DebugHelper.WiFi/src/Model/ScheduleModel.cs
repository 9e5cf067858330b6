namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// 计划临时密码下的一条时间计划
    /// </summary>
    public class ScheduleModel
    {
        /// <summary>
        /// 是否全天有效
        /// </summary>
        public string EffectiveTypeShow { get; set; }

        /// <summary>
        /// 生效时段 HH:MM-HH:MM
        /// </summary>
        public string EffectiveTimeShow { get; set; }

        /// <summary>
        /// 生效的星期
        /// </summary>
        public string WeekCycleShow { get; set; }
    }
}
