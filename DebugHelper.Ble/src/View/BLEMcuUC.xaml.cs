/*
 * Code-behind for an MCU-side panel that wires its view model to the host display and four child
 * controls. LoadedControl passes the view model the controls' names. It then links the hex-send
 * control to the exception control through a message id and configures the exception control.
 * Register is called last. UnLoadedControl removes the view model's registrations from the default
 * messenger.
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
    /// BLEMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class BLEMcuUC : UserControl
    {
        public BLEMcuUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().BleMcu;
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = this.DataContext as BLEMcuViewModel;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.SerialPortName = BleMcuSerialPortUC.Name;
            vm.DataPointName = BLEDataPointUC.Name;
            vm.HexSendName = BLEHexSendUC.Name;
            vm.DpExceptionName = BLEDpExceptionUC.Name;
            // The id is the exception control's name plus the shared MessengerCmd suffix, so
            // renaming that control changes the id.
            BLEHexSendUC.DpExceptionMsgId = BLEDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;

            BLEDpExceptionUC.SetDpTypeCmd(7, 0xE0);
            BLEDpExceptionUC.SetPortVer(0);
            vm.Register();
        }

        public void UnLoadedControl()
        {
            var vm = this.DataContext as BLEMcuViewModel;
            Messenger.Default.Unregister(vm);
        }

    }
}
