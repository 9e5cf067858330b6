/*
 * NoWithLocalTime is 0 and the default value, and WithLocalTime is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum WiFiLowPowerDpTimeType
    {
        NoWithLocalTime =0,
        WithLocalTime =1
    }
}
