/*
 * Lists the command bytes of the WiFi door-lock serial protocol in two byte-based enums: one for
 * frames the MCU sends and one for frames it receives. A command present in both has the same
 * numeric value in each, so one byte can be compared against either enum. Neither enum has a
 * member for 0x0F.
 */
namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// WiFi门锁串口协议：MCU发给模组的命令字（应答与请求同一命令字）
    /// </summary>
    public enum WiFiDoorLockCommand_SEND : byte
    {
        QUERY_PRD_INFO_SEND = 0x01,
        REPORT_DEV_NET_STATUS_SEND = 0x02,
        RESET_WIFI_SEND = 0x03,
        SET_CONF_MODE_SEND = 0x04,
        REPORT_REALTIME_STATUS_SEND = 0x05,
        Query_LocalTime_SEND = 0x06,
        FUNCTEST_SEND = 0x07,
        WIFI_Firmware_Upgrade_SEND = 0x0A,
        Query_Rssi_SEND = 0x0B,
        FirmwareUpgradeReq_SEND = 0x0C,
        FirmwareUpgradeStart_SEND = 0x0D,
        UpgradePackageTrans_SEND = 0x0E,
        Query_GreenTime_SEND = 0x10,
        GET_CLOUD_PWD_SEND = 0x11,
        DYNAMIC_PWD_CHECK_SEND = 0x12,
        GET_CLOUD_PWD_MULTI_SEND = 0x13,
        SCHEDULE_TEMP_PWD_SEND = 0x14,
        GET_DP_CACHE_SEND = 0x15,
        QUERY_OFFLINE_DYNAMIC_PWD_CHECK_SEND = 0x16,
        REPROT_MCUSN_SEND = 0x17
    }

    /// <summary>
    /// WiFi门锁串口协议：MCU收到的模组命令字
    /// </summary>
    public enum WiFiDoorLockCommand_RECV : byte
    {
        QUERY_PRD_INFO_RECV = 0x01,
        REPORT_DEV_NET_STATUS_RECV = 0x02,
        RESET_WIFI_RECV = 0x03,
        SET_CONF_MODE_RECV = 0x04,
        REPORT_REALTIME_STATUS_RECV = 0x05,
        Query_LocalTime_RECV = 0x06,
        FUNCTEST_RECV = 0x07,
        /// <summary>
        /// 0x08 and 0x09 exist only on the receive side; the send enum has no names for those
        /// bytes.
        /// </summary>
        Report_RecordType_RECV = 0x08,
        CMD_DOWN_RECV = 0x09,
        WIFI_Firmware_Upgrade_RECV = 0x0A,
        Query_Rssi_RECV = 0x0B,
        FirmwareUpgradeReq_RECV = 0x0C,
        FirmwareUpgradeStart_RECV = 0x0D,
        UpgradePackageTrans_RECV = 0x0E,
        Query_GreenTime_RECV = 0x10,
        GET_CLOUD_PWD_RECV = 0x11,
        DYNAMIC_PWD_CHECK_RECV = 0x12,
        GET_CLOUD_PWD_MULTI_RECV = 0x13,
        SCHEDULE_TEMP_PWD_RECV = 0x14,
        GET_DP_CACHE_RECV = 0x15,
        QUERY_OFFLINE_DYNAMIC_PWD_CHECK_RECV = 0x16,
        REPROT_MCUSN_RECV = 0x17
    }
}
