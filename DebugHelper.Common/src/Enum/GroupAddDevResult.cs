/*
 * Success is 0 and the default, and the failure reasons take codes 1 to 5.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum GroupAddDevResult
    {
        Success = 0,
        OverGroupLimit = 1,
        SubDevTime=2,
        OutOfRange=3,
        WriteFileErr=4,
        OtherErr=5
    }
}
