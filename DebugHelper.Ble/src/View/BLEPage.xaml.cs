/*
 * Page that hosts the MCU and cloud panels. Page_Loaded passes each panel the name of its own
 * message display so their messages stay separate. Page_Unloaded calls UnLoadedControl on both
 * panels, which unregisters their view models.
 */
using DebugHelper.Ble.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.Ble.View
{
    /// <summary>
    /// BLEPage.xaml 的交互逻辑
    /// </summary>
    public partial class BLEPage : Page
    {
        public BLEPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            McuUC.LoadedControl(BLEMCUShowMsg.Name);
            CloudUC.LoadedControl(BLECloudShowMsg.Name);
        }



        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            McuUC.UnLoadedControl();
            CloudUC.UnLoadedControl();
        }
    }
}
