/*
 * AsyncModel is 0 and the default, and SyncModel is implicitly 1.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ReportModel
    {
        AsyncModel = 0,
        SyncModel
    }
}
