/*
 * Creates its own view model as DataContext. On load, it hands the view model the names of its
 * serial-port and data-point child controls and the main display id, then registers it. Unloading
 * removes the view model from the default messenger.
 */
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.MCUCommon
{
    /// <summary>
    /// ZigBeeCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class ZigBeeCloudUC : UserControl
    {
        public ZigBeeCloudUC()
        {
            InitializeComponent();
            this.DataContext = new ZigBeeCloudViewModel();
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(this.DataContext as ZigBeeCloudViewModel);
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = this.DataContext as ZigBeeCloudViewModel;
            // The view model gets the child controls' names, not the controls themselves.
            vm.SerialPortName = ZigBeeCloudSerialPortUC.Name;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.DataPointName = ZigBeeCloudDataPointUC.Name;
            // Called after all three names are assigned.
            vm.Register();
        }
    }
}
