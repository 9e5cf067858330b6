/*
 * Page for the door-lock MCU and cloud panels. The constructor names the two message display
 * controls after InitializeComponent. Page_Loaded calls each panel's parameterless LoadedControl,
 * and Page_Unloaded calls each panel's UnloadedControl. The panels receive no display names from
 * this page.
 */
using DebugHelper.Ble.ViewModel.doorlock;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Effects;
using System.Windows.Ink;

namespace DebugHelper.Ble.View.DoorLock
{
    /// <summary>
    /// BLEDoorLockPage.xaml 的交互逻辑
    /// </summary>
    public partial class BLEDoorLockPage : System.Windows.Controls.Page
    {
        public BLEDoorLockPage()
        {
            InitializeComponent();
            // These are set after InitializeComponent, so they replace any names the markup gave
            // the two display controls.
            BLEDoorLockMcuShowMsg.Name = "BLEDoorLockMCUShowMsg";
            BLEDoorLockCloudShowMsg.Name = "BLEDoorLockCloudShowMsg";
        }

        private void Page_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.BLEDoorLockMcuUC.UnloadedControl();
            this.BLEDoorLockCloudUC.UnloadedControl();
        }

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            
            // Both panels are set up on load and torn down on unload.
            this.BLEDoorLockMcuUC.LoadedControl();
            this.BLEDoorLockCloudUC.LoadedControl();
        }
    }
}
