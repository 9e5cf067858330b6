/*
 * Code-behind for a cloud-side panel that ties its view model to the host page and its own child
 * controls. The constructor takes the view model from a new ViewModelLocator. LoadedControl hands
 * the view model the host display's name and two child control names, then calls Register.
 * UnLoadedControl unregisters the view model from the default messenger.
 */
using DebugHelper.Ble.ViewModel;
using DebugHelper.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.Ble.View
{
    /// <summary>
    /// BLECloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class BLECloudUC : UserControl
    {
        public BLECloudUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().BleCloud;
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = this.DataContext as BLECloudViewModel;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.SerialPortName = BLECloudSerialPortUC.Name;
            vm.DataPointName = BLECloudDataPointUC.Name;
            // Register runs only after the three names are assigned, so they are set when it runs.
            vm.Register();
        }

        public void UnLoadedControl()
        {
            var vm = this.DataContext as BLECloudViewModel;
            Messenger.Default.Unregister(vm);
        }

    }
}
