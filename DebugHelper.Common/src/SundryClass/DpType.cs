namespace DebugHelper.Common.SundryClass
{
    /// <summary>
    /// 各调试端上报普通DP点（不带时间）所用的命令字
    /// </summary>
    public enum DpType : byte
    {
        /// <summary>
        /// The underlying byte is the command code; changing a value changes the byte used for that
        /// command.
        /// </summary>
        Gateway_MCU = 0x0D,                         //网关MCU端：子设备状态上报
    }

    /// <summary>
    /// 网关MCU端的命令字
    /// </summary>
    public enum GatewayMsgIDMCU : byte
    {
        CID_DP_ACTION_REQ = 0x2C,                   //上报带时间的DP点数据
    }
}
