/*
 * Page that hosts the mesh MCU panel and the mesh cloud panel. On load, each panel is given the
 * name of its own message display control. On unload, each panel unregisters its view model from
 * the default messenger.
 */
using DebugHelper.Ble.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.Ble.View
{
    /// <summary>
    /// BLEMeshPage.xaml 的交互逻辑
    /// </summary>
    public partial class BLEMeshPage : Page
    {
        public BLEMeshPage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            McuUC.LoadedControl(BLEMeshMCUShowMsg.Name);
            CloudUC.LoadedControl(BLEMeshCloudShowMsg.Name);
        }



        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            McuUC.UnLoadedControl();
            CloudUC.UnLoadedControl();
        }
    }
}
