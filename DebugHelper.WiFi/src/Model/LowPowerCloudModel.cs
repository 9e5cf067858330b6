namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// 低功耗云调试数据模型：与门锁云调试的模组应答设置相同（联网状态、功能测试、信号强度、固件升级、OTA文件）
    /// </summary>
    public class LowPowerCloudModel : DoorLockCloudModel
    {
    }
}
