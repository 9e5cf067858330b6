/*
 * Code-behind for the module-side door lock page. The constructor gives the page its own
 * BLEDoorLockCloudViewModel. LoadedControl passes the message panel id and the child controls'
 * names to that view model and then calls Register. UnloadedControl drops all of the view model's
 * Messenger registrations.
 */
using DebugHelper.Ble.ViewModel.doorlock;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.Ble.View.DoorLock
{
    /// <summary>
    /// BLEDoorLockCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class BLEDoorLockCloudUC : UserControl
    {
        public BLEDoorLockCloudUC()
        {
            InitializeComponent();
            DataContext = new BLEDoorLockCloudViewModel();
        }

        public void LoadedControl()
        {
            var vm = DataContext as BLEDoorLockCloudViewModel;
            // 门锁模组端的BLL与串口服务都写到页面上名为BLEDoorLockCloudShowMsg的消息面板
            vm.ToMainShowMsgUCId = "BLEDoorLockCloudShowMsg";
            vm.SerialPortName = BLEDoorLockCloudSerialPortUC.Name;
            vm.DataPointName = BLEDoorLockCloudDataPointUC.Name;
            vm.Register();
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext as BLEDoorLockCloudViewModel);
        }
    }
}
