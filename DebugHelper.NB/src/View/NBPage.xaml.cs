/*
 * Pairs the MCU-side and module-side NB controls. On Loaded each one gets the name of its own
 * message list and registers, and on Unloaded both unregister, so they handle messages only while
 * the page is shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.NB.View
{
    /// <summary>
    /// NBPage.xaml 的交互逻辑：左侧MCU端，右侧模块端，各有一个消息列表
    /// </summary>
    public partial class NBPage : Page
    {
        public NBPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            NBMcuUC.LoadedControl(NBMCUShowMsg.Name);
            NBCloudUC.LoadedControl(NBCloudShowMsg.Name);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            NBMcuUC.UnloadedControl();
            NBCloudUC.UnloadedControl();
        }
    }
}
