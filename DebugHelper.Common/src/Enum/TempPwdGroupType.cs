/*
 * Three group kinds coded 0 to 2, and Single is the default value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum TempPwdGroupType
    {
        Single =0,

        Multi =1,

        Schedule =2
    }
}
