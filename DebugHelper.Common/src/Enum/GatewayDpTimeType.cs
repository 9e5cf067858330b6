/*
 * Four time modes coded 0 to 3, and an unset value means NoTime.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum GatewayDpTimeType
    {
        NoTime = 0,

        LocalTime = 1,

        GreenTime = 2,

        Timestamp = 3,
    }
}
