/*
 * Hosts the NB MCU-side control with its own NBMcuViewModel. LoadedControl sets the message list
 * and child control names before Register, because Register builds its Messenger tokens from them.
 * UnloadedControl removes every registration again.
 */
using DebugHelper.NB.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.NB.View
{
    /// <summary>
    /// NBMcuUC.xaml 的交互逻辑：MCU端控件
    /// </summary>
    public partial class NBMcuUC : UserControl
    {
        public NBMcuUC()
        {
            InitializeComponent();
            DataContext = new NBMcuViewModel();
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = DataContext as NBMcuViewModel;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.SerialPortName = NBMcuSerialPortUC.Name;
            vm.DataPointName = NBMcuDataPointUC.Name;
            vm.Register();
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(DataContext);
        }
    }
}
