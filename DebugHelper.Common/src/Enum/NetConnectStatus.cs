/*
 * Offline is 0 and the default value, and Online is 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum NetConnectStatus
    {
        Offline = 0,
        Online = 1
    }
}
