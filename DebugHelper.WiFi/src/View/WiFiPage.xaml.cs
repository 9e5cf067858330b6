/*
 * Names the page's message control and forwards page load and unload to the MCU and cloud user
 * controls.
 */
using System.Windows.Controls;
using System.Windows;
using DebugHelper.Common;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// WiFiPage.xaml 的交互逻辑
    /// </summary>
    public partial class WiFiPage : Page
    {
        public WiFiPage()
        {
            InitializeComponent();
            //给所用到的自定义UserControl赋唯一的id 便于在ViewModel中识别
            WiFiMCUShowMsg.Name = MessengerCmd.WiFiMCUShowMsg;
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloading releases both controls' messenger registrations.
            WiFiMcuUC.UnloadedControl();
            WiFiCloudUC.UnloadedControl();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The cloud control receives its message control's name.
            WiFiCloudUC.LoadedControl(WiFiCloudShowMsg.Name);
            WiFiMcuUC.LoadedControl();
        }
    }

   
}
