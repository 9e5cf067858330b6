/*
 * Fail is 0, so an unset value reads as failure.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum ResultType
    {
        //失败
        Fail=0,

        //成功
        Success=1
    }
}
