/*
 * Four status codes 0 to 3, with ReceivedSuccess as 0 and the default.
 */
using System;

namespace DebugHelper.Common.Enum
{
    /// <summary>
    /// 串口上网设备信息状态
    /// </summary>
    public enum SerialPortNetType
    {
        ReceivedSuccess = 0,

        NotInNet = 1,

        JsonDataErr = 2,

        OtherErr = 3
    }
}
