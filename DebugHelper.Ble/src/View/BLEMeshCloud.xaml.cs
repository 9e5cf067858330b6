/*
 * Code-behind for a mesh cloud panel whose view model comes from a new ViewModelLocator. On load
 * the view model gets the host display's name and the names of its serial-port and data-point
 * controls before Register is called. On unload, Messenger.Default.Unregister drops every
 * registration held by that view model.
 */
using DebugHelper.Ble.ViewModel;
using DebugHelper.Common;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.Ble.View
{
    /// <summary>
    /// BLEMeshCloud.xaml 的交互逻辑
    /// </summary>
    public partial class BLEMeshCloud : UserControl
    {
        public BLEMeshCloud()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().BleMeshCloud;
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = this.DataContext as BLEMeshCloudViewModel;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.SerialPortName = BLEMeshCloudSerialPortUC.Name;
            vm.DataPointName = BLEMeshCloudDataPointUC.Name;
            vm.Register();
        }

        public void UnLoadedControl()
        {
            var vm = this.DataContext as BLEMeshCloudViewModel;
            Messenger.Default.Unregister(vm);
        }

    }
}
