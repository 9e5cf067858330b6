/*
 * Code-behind for the MCU-side door lock page, which owns a BLEDoorLockMcuViewModel. LoadedControl
 * hands the view model the names of the serial port, data point and hex send controls, which it
 * uses as Messenger tokens, and then calls Register to wire them. UnloadedControl removes every
 * registration of that view model.
 */
using DebugHelper.Ble.ViewModel.doorlock;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.Ble.View.DoorLock
{
    /// <summary>
    /// BLEDoorLockMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class BLEDoorLockMcuUC : UserControl
    {
        public BLEDoorLockMcuUC()
        {
            InitializeComponent();
            DataContext = new BLEDoorLockMcuViewModel();
        }

        public void LoadedControl()
        {
            var vm = DataContext as BLEDoorLockMcuViewModel;
            // 门锁MCU端的BLL与串口服务都写到页面上名为BLEDoorLockMCUShowMsg的消息面板
            vm.ToMainShowMsgUCId = "BLEDoorLockMCUShowMsg";
            vm.SerialPortName = BLEDoorLockMcuSerialPortUC.Name;
            vm.DataPointName = BLEDoorLockMcuDataPointUC.Name;
            vm.HexSendName = BLEDoorLockMcuHexSendUC.Name;
            vm.Register();
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext as BLEDoorLockMcuViewModel);
        }
    }
}
