using DebugHelper.Common.Enum;
using System;

namespace DebugHelper.ZigBee.Enum
{
    /// <summary>
    ///  //0x00:添加 
        //0x01:删除 
        //0x02:修改 
        //0x03:冻结
        //0x04:取消冻结
        //0x05:清除
    /// </summary>
    public enum TmpPasswordStatus
    {
        /// <summary>
        /// Values are the single status byte of a temporary password operation.
        /// </summary>
        Add = 0X00,
        Del = 0X01,
        Modify = 0X02,
        Freeze = 0X03,
        UnFreeze = 0X04,
        Clear = 0X05
    }

}
