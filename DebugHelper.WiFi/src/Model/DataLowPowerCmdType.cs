/*
 * Names the command bytes of the WiFi low-power serial protocol, so a received command byte can be
 * cast straight to this byte enum. There is no member for 0x0F, so casting that byte gives an
 * unnamed value.
 */
namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// WiFi低功耗串口协议命令字
    /// </summary>
    public enum DataLowPowerCmdType : byte
    {
        QueryPrdInfo = 0x01,
        ReportDevNetStatus = 0x02,
        ResetWiFi = 0x03,
        SetWorkModel = 0x04,
        ReportDataStatus = 0x05,
        QueryLocalTime = 0x06,
        FuncTestCmd = 0x07,
        ReportRecordingType = 0x08,
        CmdDown = 0x09,
        WiFiFirmwareUpgradeReq = 0x0A,
        GetWifiSignalStrength = 0x0B,
        FirmwareUpgradeReq = 0x0C,
        NotifyUpgradePackageSize = 0x0D,
        UpgradePackageTrans = 0x0E,
        GetAllDpCache = 0x10
    }
}
