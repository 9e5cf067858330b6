/*
 * Three states coded 0 to 2, and NotConnected is the default value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ModuleNetStatus
    {
        NotConnected = 0,
        Connected = 1,
        NetworkAnomaly = 2,
    }
}
