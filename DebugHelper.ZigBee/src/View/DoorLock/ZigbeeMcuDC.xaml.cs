/*
 * MCU door-lock panel that creates its view model and gives its serial-port, data-point, hex-send
 * and debug children fixed names. The hosting page calls UnloadedControl to remove the view
 * model's Messenger registrations.
 */
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigbeeMcuDC : UserControl
    {
        public ZigbeeMcuDC()
        {
            InitializeComponent();
            this.DataContext = new ZigbeeMcuDoorClockViewModel();
            this.SerialPortPage.Name = "ZigbeeMcuDoorClockSerialPorInfo";
            this.DataPointUc.Name = "ZigbeeMcuDoorClockDataPoint";
            this.HexSendUc.Name = "ZigbeeMcuDoorClockHexSend";
            this.DebugUC.Name = "ZigbeeMcuDoorClockDebug";
        }
        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext as ZigbeeMcuDoorClockViewModel); 
        }
    }
}
