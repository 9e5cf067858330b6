/*
 * Defines string tokens that pair Messenger senders with receivers across the program. A message
 * reaches only recipients registered with the same token and the same message type, so both sides
 * must use identical text. Each constant's value equals its name. Referencing the constant on both
 * sides keeps the pair matched; a literal typed elsewhere must copy the exact spelling.
 */
namespace DebugHelper.Common
{
    /// <summary>
    /// 消息令牌：发送方与接收方共用
    /// </summary>
    public static class MessengerCmd
    {
        /// <summary>
        /// Sent with a LanguageType payload; TempPwdManagementViewModel relabels its listed rows
        /// when it arrives.
        /// </summary>
        public const string ChangeLanguage = "ChangeLanguage";
        public const string CloseAbout = "CloseAbout";
        public const string CloseSerialPort = "CloseSerialPort";
        public const string InfraredStatusShowMsg = "InfraredStatusShowMsg";
        public const string OpenAboutPage = "OpenAboutPage";
        public const string ReportMdouleNetStatus = "ReportMdouleNetStatus";
        public const string ReportSelectedInfo = "ReportSelectedInfo";
        public const string SendCommonMessageShow = "SendCommonMessageShow";
        public const string SendDataSetModelInfo = "SendDataSetModelInfo";
        public const string SendDataSetViewShow = "SendDataSetViewShow";
        public const string SendDpException = "SendDpException";
        public const string SendDpExceptionToHexSend = "SendDpExceptionToHexSend";
        public const string SerialPortChange = "SerialPortChange";
        public const string SerialPortStatus = "SerialPortStatus";
        public const string SetFlowTransBtnFlag = "SetFlowTransBtnFlag";
        public const string SetWiFiMcuViewAttribute = "SetWiFiMcuViewAttribute";
        public const string StopSendDpException = "StopSendDpException";
        public const string UpgradeSoftware = "UpgradeSoftware";
        public const string WIFIRssiStatus = "WIFIRssiStatus";
        public const string WiFiCurrentVer = "WiFiCurrentVer";
        public const string WiFiMCUShowMsg = "WiFiMCUShowMsg";
        public const string WiFiMcuDataPoint = "WiFiMcuDataPoint";
        public const string WiFiMcuSerialPorInfo = "WiFiMcuSerialPorInfo";
        public const string WiFiMemoryInfo = "WiFiMemoryInfo";
        public const string WiFiModuelWorkStatus = "WiFiModuelWorkStatus";
        public const string ZigBeeCloudShowMsg = "ZigBeeCloudShowMsg";
        public const string ZigBeeMCUShowMsg = "ZigBeeMCUShowMsg";
    }
}
