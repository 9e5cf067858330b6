/*
 * Local is 0 and the default, and None is 2, not the zero value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum WiFiDoorLockDpTimeType
    {
        Local = 0,

        Green =1,

        None =2
    }
}
