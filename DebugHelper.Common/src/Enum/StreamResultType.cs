/*
 * Success is 0 here, while ResultType uses 1 for it, and the other codes run 1 to 4.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum StreamResultType
    {
        //成功
        Success=0,

        //无当前功能
        NoFunc =1,

        //无连接
        NoConnect=2,

        //超时
        TimeOut=3,
         
        //长度错误
        LenError=4
    }
}
