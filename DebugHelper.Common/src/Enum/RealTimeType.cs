/*
 * CustomTime is 0 and the default value, and UnixTime is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum RealTimeType
    {
        CustomTime = 0,
        UnixTime = 1
    }
}
