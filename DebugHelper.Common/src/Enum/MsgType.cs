using System;

namespace DebugHelper.Common.Enum
{
    /// <summary>
    /// Explicit values 0 to 4; Default is 0 and is the zero value.
    /// </summary>
    public enum MsgType
    {
        //正常
        Default=0,

        //错误
        Error = 1,

        //警告
        Waring=2,

        //ToolTip样式
        Tooltip=3,

        //成功
        Success=4
    }
}
