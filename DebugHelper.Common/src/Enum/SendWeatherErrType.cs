/*
 * A single code, NoAuthority as 1, so the zero default has no name.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum SendWeatherErrType
    {
        NoAuthority=1,
    }
}
