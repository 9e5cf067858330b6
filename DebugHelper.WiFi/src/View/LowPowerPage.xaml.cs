/*
 * Forwards page load and unload to the MCU and cloud low-power controls. Both events handle the
 * MCU control first and the cloud control second.
 */
using System.Windows;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// LowPowerPage.xaml 的交互逻辑
    /// </summary>
    public partial class LowPowerPage
    {
        public LowPowerPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            LowPowerMcuUC.LoadControl();
            LowPowerCloudUC.LoadControl();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            LowPowerMcuUC.UnLoadControl();
            LowPowerCloudUC.UnLoadControl();
        }
    }
}
