/*
 * Sets up the cloud side of the apartment door-lock panel. The constructor creates the view model
 * and gives it message ids taken from child control names. The hosting page must call LoadControl
 * and UnloadedControl so the view model's Register and UnRegister calls come in pairs.
 */
using DebugHelper.Common;
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigBeeApartmentCloudDoorLockUC : UserControl
    {
        public ZigBeeApartmentCloudDoorLockUC()
        {
            InitializeComponent();
            var viewModel = new ZigBeeApartmentCloudDoorLockViewModel();
            this.DataContext = viewModel;

            viewModel.DpInitMessageId = "";
            // The serial-port child is renamed first and its Name is then copied, so the control
            // and the view model hold the same id.
            SerialPortPage.Name = "ZigBeeCloud" + MessengerCmd.SerialPortStatus; 
            viewModel.SerialPortMessageId = SerialPortPage.Name; 
        }

        public void LoadControl()
        {
            var viewModel = this.DataContext as ZigBeeApartmentCloudDoorLockViewModel;

            viewModel.Register();
        }

        public void UnloadedControl()
        {
            var viewModel = this.DataContext as ZigBeeApartmentCloudDoorLockViewModel;
            viewModel.UnRegister();
        }
    }
}
