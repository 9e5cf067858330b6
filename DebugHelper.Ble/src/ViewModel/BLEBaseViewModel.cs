using DebugHelper.Common.ViewModel;

namespace DebugHelper.Ble.ViewModel
{
    /// <summary>
    /// BLE方案视图模型的基类：端口、数据点、上报与下发等共用逻辑都在BaseDataViewModel中
    /// </summary>
    public class BLEBaseViewModel : BaseDataViewModel
    {
    }
}
