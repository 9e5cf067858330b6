/*
 * Disposable is 0 and so the default, and Nodisposable is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum Isdisposable
    {
        Disposable = 0,
        Nodisposable = 1
    }
}
