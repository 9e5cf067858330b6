/*
 * Three connection kinds coded 0 to 2, and Default is also the zero value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum NetConnectType
    {
        Default = 0,
        LowPower = 1,
        Special = 2
    }
}
