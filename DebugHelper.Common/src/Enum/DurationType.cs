/*
 * Two options held as 0 and 1, so an unset value reads as Always.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum DurationType
    {
        Always = 0,

        Specified = 1

    }
}
