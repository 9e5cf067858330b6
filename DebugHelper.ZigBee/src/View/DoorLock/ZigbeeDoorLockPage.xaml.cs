/*
 * Page holding the MCU and cloud door-lock panels. It names their message-display controls with
 * MessengerCmd ids, and on unload both panels drop their view models' Messenger registrations.
 */
using DebugHelper.Common;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigbeeDoorLockPage : Page
    {
        public ZigbeeDoorLockPage()
        {
            InitializeComponent();
            this.ZigbeeMcuDoorClockShowMsg.Name = MessengerCmd.ZigBeeMCUShowMsg;
            this.ZigbeeCloudDoorClockShowMsg.Name = MessengerCmd.ZigBeeCloudShowMsg;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ZigbeeMcuDC.UnloadedControl();
            this.ZigbeeCloudDC.UnloadedControl();
        }
    }
}
