/*
 * Code-behind for a mesh MCU panel. LoadedControl gives the view model the host display's name and
 * four child control names. It points the hex-send control at the exception control through a
 * name-based message id and sets the exception control's command and port values. Register is
 * called only after all of this. UnLoadedControl unregisters the view model from the default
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
    /// BLEMeshMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class BLEMeshMcuUC : UserControl
    {
        public BLEMeshMcuUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().BleMeshMcu;
        }

        public void LoadedControl(string mainShowName)
        {
            var vm = this.DataContext as BLEMeshMcuViewModel;
            vm.SerialPortName = BleMeshMcuSerialPortUC.Name;
            vm.ToMainShowMsgUCId = mainShowName;
            vm.DataPointName = BLEMeshMcuDataPointUC.Name;
            vm.HexSendName = BLEMeshMcuHexSendUC.Name;
            vm.DpExceptionName = BLEMeshDpExceptionUC.Name;

            // The message id is built from the exception control's name, so it matches whatever
            // that control is named.
            BLEMeshMcuHexSendUC.DpExceptionMsgId = BLEMeshDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;

            BLEMeshDpExceptionUC.SetCmd((byte)7, (byte)0);
            BLEMeshDpExceptionUC.SetPortVer((byte)0);
            vm.Register();
        }

        public void UnLoadedControl()
        {
            var vm = this.DataContext as BLEMeshMcuViewModel;
            Messenger.Default.Unregister(vm);
        }

    }
}
