/*
 * Two small enums that each start at 0, so ScanSpecifiedRoutes and NoSsid are their defaults.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum FuncTestType
    {
        ScanSpecifiedRoutes = 0,

        ConnectSpecifiedRoutes = 1,
    }

    public enum FuncTestErrType
    {
        NoSsid = 0,
        NoKey = 1
    }
}
