/*
 * Two operations, Check as 0 and Open as 1, so Check is the default value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum DynamicPwdControlOperationType
    {
        Check = 0,

        Open = 1
    }
}
