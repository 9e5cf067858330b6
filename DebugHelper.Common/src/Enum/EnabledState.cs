/*
 * Values are implicit: Enable is 0 and the default, and DisEnable is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum EnabledState
    {
        Enable,
        DisEnable
    }
}
