/*
 * Values are implicit: Active is 0 and the default, and Passive is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ReportMode
    {
        Active,
        Passive
    }
}
