/*
 * Forwards page load and unload to the MCU and cloud door-lock controls.
 */
using System.Windows;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// DoorLockPage.xaml 的交互逻辑
    /// </summary>
    public partial class DoorLockPage
    {
        public DoorLockPage()
        {
            InitializeComponent();
            // The MCU message control is renamed to the shared WiFiMCUShowMsg value. The cloud
            // control's message-area name is passed to it directly on load.
            WiFiDoorLockMCUShowMsg.Name = Common.MessengerCmd.WiFiMCUShowMsg;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            DoorLockMcuUC.LoadControl();
            DoorLockCloudUC.LoadControl(WiFiDoorLockCloudShowMsg.Name);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DoorLockMcuUC.UnloadedControl();
            DoorLockCloudUC.UnloadedControl();
        }
    }
}
