/*
 * Page hosting the generic MCU panel and a cloud panel, passing Loaded and Unloaded on to both.
 */
using DebugHelper.Common;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.MCUCommon
{
    public partial class ZigbeePage : Page
    {
        public ZigbeePage()
        {
            InitializeComponent();

            ZigbeeMcuShowMsg.Name = "ZigbeeMcuShowMsg";
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ZigbeeMcuUC.UnloadedControl();
            this.ZigBeeCloudUC.UnloadedControl();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.ZigbeeMcuUC.LoadedControl();
            // The cloud panel gets its display control's name as set in XAML, since only the MCU
            // display is renamed above.
            this.ZigBeeCloudUC.LoadedControl(ZigBeeCloudShowMsg.Name);
        }
    }
}
