/*
 * Defines the enumerations shared by the debug helpers for device kinds, data-point formats,
 * time-sync modes, network status and message direction. Several carry Description attributes
 * holding display text, and some keep explicit numeric values that appear in protocol data.
 */
using System;
using System.ComponentModel;

namespace DebugHelper.Common.Enum
{
    /// <summary>
    /// BLE 时间类型
    /// </summary>
    public enum BLERealTime
    {
        /// <summary>
        /// Time formats: 0 for a calendar date and time, 1 for Unix time.
        /// </summary>
        commonTime = 0,
        unixTime = 1
    }

    /// <summary>
    /// 蓝牙状态
    /// </summary>
    public enum BLEModelStatus
    {
        /// <summary>
        /// Binding and connection state of the Bluetooth module, from unbound (0) to bound and
        /// connected (2).
        /// </summary>
        unbind = 0,
        bindUnconnect = 1,
        bindConnect = 2
    }

    /// <summary>
    /// SigMesh 设备信息提示
    /// </summary>
    public enum DevicesCapability
    {
        [Description("支持本地组")]
        LocalGroup = 0,
        [Description("支持本地场景")]
        LocalScene = 1,
        [Description("网关自定义功能dp点")]
        GatewayFunctionDP = 2,
        [Description("sigmesh,指不支持wifi/nb/zigbee")]
        Sigmesh = 3,
        [Description("升级时支持指定子设备升级功能(otapid=5)")]
        SupportMCUUpgrade = 4,
        [Description("如果子设备带subid则上报0x04命令为带subid的，否则为不带subid的")]
        WithSubid = 5
    }

    /// <summary>
    /// 产测项使用类型
    /// </summary>
    public enum DpUseType
    {
        /// <summary>
        /// Kinds of product-test items; each Description holds the display name.
        /// </summary>
        [Description("悦恒通用模块")]
        Default = 0,
        [Description("ZigBee公寓门锁")]
        ZigBeeApartmentDoorLock = 1,
        [Description("WiFi门锁")]
        WiFiDoorLock = 2,
        [Description("蓝牙门锁")]
        BleDoorLock = 3,
        [Description("WiFi低功耗")]
        WiFiLowPower = 4,
        [Description("NB设备")]
        NB = 5,
        [Description("蓝牙单品")]
        BleSinglePoint = 6,
        [Description("网关(Wi-Fi/NB网关)")]
        Gateway = 7,
        [Description("Zigbee透传")]
        ZigBeeUart = 8
    }

    /// <summary>
    /// 设备使用类型
    /// </summary>
    public enum DebugHelperType
    {
        /// <summary>
        /// Chosen by BaseDataBLL to pick a frame message type in DefaultSend, CloseSerialPort and
        /// the product-info timeout; None matches no case, so nothing is sent.
        /// </summary>
        [Description("设备类型")]
        None = 0,
        [Description("WiFi")]
        WiFi = 1,
        [Description("蓝牙")]
        Ble = 2,
        [Description("ZigBee")]
        ZigBee = 3,
        [Description("网关")]
        Gateway = 4,
        [Description("NB设备")]
        NB = 5
    }

    /// <summary>
    /// DP数据发送方式
    /// </summary>
    public enum DataSendMode
    {
        /// <summary>
        /// Data-point send modes: one send or repeated timed sends.
        /// </summary>
        Single = 0,
        Timing = 1
    }

    /// <summary>
    /// DP格式类型
    /// </summary>
    public enum DataType
    {
        //兼容1.0.5之前的发送Ordinary = 0x07
        Ordinary = 7,
        //兼容部分设备特殊功能使用需要Statistic = 17
        Statistic = 17
    }

    /// <summary>
    /// 数据发送格式
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// Data send formats: sent in sections (0) or combined (1).
        /// </summary>
        Subsection = 0,
        Combination = 1
    }

    /// <summary>
    /// 数据接收发送状态
    /// </summary>
    public enum DataState
    {
        /// <summary>
        /// Direction recorded on display messages; BaseDataBLL marks locally generated errors and
        /// notices as Receive.
        /// </summary>
        Send = 0,
        Receive = 1
    }

    public enum BleDoorLockDpTimeType
    {
        // 模组上报0x1C命令自动下发时间
        [Description("1C命令模组上报")]
        ModuleReport = 0,
        // 连续下发0x00查询时间/0x1C查询时间
        [Description("不上报")]
        None = 1,
        // MCU上报0x03命令,0x04回复
        [Description("03命令MCU上报")]
        McuReport = 2
    }

    /// <summary>
    /// 设备网络状态
    /// </summary>
    public enum DevNetStatus
    {
        /// <summary>
        /// Network status codes 0 to 6; each Description holds the display text for that status.
        /// </summary>
        [Description("一键配网模式")]
        EZ = 0,
        [Description("智能配网模式")]
        AP = 1,
        [Description("设备未连接路由器")]
        NotConnectedRoute = 2,
        [Description("设备已连接路由器")]
        ConnectedRoute = 3,
        [Description("设备已连接云端")]
        ConnectedCloud = 4,
        [Description("设备已连接云端低功耗")]
        LowPower = 5,
        [Description("设备保留")]
        None = 6
    }

    public enum DpDataType
    {
        //0对应普通DP格式
        Normal = 0,
        //1对应特殊设备DP格式
        Record = 1
    }

    /// <summary>
    /// DP格式时间
    /// </summary>
    public enum DpTimeType
    {
        /// <summary>
        /// 网关下发
        /// </summary>
        GetWay = 0,
        /// <summary>
        /// MCU上报
        /// </summary>
        MCUReport = 1
    }
}
