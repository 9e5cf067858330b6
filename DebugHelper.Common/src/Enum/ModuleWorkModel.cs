/*
 * Two modes, and MCUandModule is 0, so it is the default value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ModuleWorkModel
    {
        MCUandModule = 0,
        ModuleSigle = 1,
    }
}
