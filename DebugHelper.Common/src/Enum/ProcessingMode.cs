/*
 * Accumulation is 0 and the default value, and ClearID is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ProcessingMode
    {
        //累加
        Accumulation = 0,
        //清零Id
        ClearID=1,
    }
}
