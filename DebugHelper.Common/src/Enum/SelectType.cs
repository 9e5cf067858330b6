using System;

namespace DebugHelper.Common.Enum
{
    /// <summary>
    /// 选择类型
    /// </summary>
    public enum SelectType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All = 0,

        /// <summary>
        /// 不是全部
        /// </summary>
        NotAll
    }
}
