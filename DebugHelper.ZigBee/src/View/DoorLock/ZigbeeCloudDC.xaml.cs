/*
 * Cloud door-lock panel whose constructor creates the view model and names two children. Changing
 * the row in the temporary-password grid sends a null message on a fixed token.
 */
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigbeeCloudDC : UserControl
    {
        public ZigbeeCloudDC()
        {
            InitializeComponent();
            this.DataContext = new ZigbeeCloudDoorClockViewModel();

            this.SerialPortPage.Name = "ZigbeeCloudDoorClockSerialPorInfo";
            this.DataPointUc.Name = "ZigbeeCloudDoorClockDataPoint";
        }

        private void Dgtmppassword_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null typed as object makes this an object message, so receivers must register for
            // object with this token.
            object para = null;
            Messenger.Default.Send(para,"UpdateCloudTmpPasswordShow");
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext as ZigbeeCloudDoorClockViewModel);
        }
    }
}
