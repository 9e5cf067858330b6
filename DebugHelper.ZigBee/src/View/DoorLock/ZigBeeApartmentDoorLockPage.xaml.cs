/*
 * Hosts the MCU and cloud apartment door-lock panels, naming their message-display controls with
 * MessengerCmd ids and passing the page's Loaded and Unloaded events on to both panels.
 */
using DebugHelper.Common;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigBeeApartmentDoorLockPage : Page
    {
        public ZigBeeApartmentDoorLockPage()
        {
            InitializeComponent();
            ZigbeeMcuDoorClockShowMsg.Name = MessengerCmd.ZigBeeMCUShowMsg;
            ZigbeeCloudDoorClockShowMsg.Name = MessengerCmd.ZigBeeCloudShowMsg;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Each panel registers its view model here, and Page_Unloaded undoes both in the same
            // order.
            McuDoorLockUC.LoadControl();
            CloudDoorLockUC.LoadControl();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            McuDoorLockUC.UnloadedControl();
            CloudDoorLockUC.UnloadedControl();
        }
    }
}
