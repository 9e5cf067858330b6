/*
 * Four states coded 0 to 3, and AtSend is the default value.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum InfraredStatus
    {
        AtSend=0,
        EndSend=1,
        StartLearn=2,
        EndLearn=3
    }
}
