/*
 * Hosts the NB module-side control with its own NBCloudViewModel. LoadedControl passes it the
 * message list name and the names of the child serial port and data point controls, then calls
 * Register. UnloadedControl drops every Messenger registration of that view model.
 */
using DebugHelper.NB.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.NB.View
{
    /// <summary>
    /// NBCloudUC.xaml 的交互逻辑：模块端控件
    /// </summary>
    public partial class NBCloudUC : UserControl
    {
        public NBCloudUC()
        {
            InitializeComponent();
            DataContext = new NBCloudViewModel();
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = DataContext as NBCloudViewModel;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.SerialPortName = NBCloudSerialPortUC.Name;
            vm.DataPointName = NBCloudDataPointUC.Name;
            vm.Register();
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext);
        }
    }
}
