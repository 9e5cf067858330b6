/*
 * Carries one temporary password for display. Raw values such as EffectiveTimes and CurrentStatus
 * sit beside string counterparts ending in Show, and ScheduleList holds the time plans of a
 * scheduled password. These are plain auto-properties without change notification, so a bound view
 * does not see later edits.
 */
using DebugHelper.Common.Enum;
using System.Collections.Generic;

namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// 模组下发的临时密码（周期或计划）
    /// </summary>
    public class TempPwdModel
    {
        /// <summary>
        /// 密码类型
        /// </summary>
        public TempPwdGroupType TempPwdType { get; set; }

        /// <summary>
        /// 密码编号
        /// </summary>
        public string PasswordNo { get; set; }

        /// <summary>
        /// 生效次数
        /// </summary>
        public int EffectiveTimes { get; set; }

        public string EffectiveTimesShow { get; set; }

        /// <summary>
        /// 当前状态：0为有效
        /// </summary>
        public int CurrentStatus { get; set; }

        public string CurrentStatusShow { get; set; }

        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// 计划密码的时间计划
        /// </summary>
        public List<ScheduleModel> ScheduleList { get; set; }
    }
}
