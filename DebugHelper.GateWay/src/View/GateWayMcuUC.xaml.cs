/*
 * Links the MCU gateway user control to a GateWayMcuViewModel. The constructor names child
 * controls, passes those names to the view model and the hex-send panel, sets the DP exception
 * panel's type and command bytes, then registers the view model and makes it the DataContext. The
 * hosting page later calls UnloadedControl and LoadedControl to drop and restore the view model's
 * Messenger registrations.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.GateWay.Model;
using DebugHelper.GateWay.ViewModel;
using DebugHelper.Common;
using DebugHelper.Common.SundryClass;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// GateWayMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class GateWayMcuUC : UserControl
    {
        public GateWayMcuUC()
        {
            InitializeComponent();

            GateWayMcuViewModel vm = new GateWayMcuViewModel();
            vm.DpExceptionName = GatewayDpExceptionUC.Name;
            HexSendUc.DpExceptionMsgId = GatewayDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;
            GatewayDpExceptionUC.SetDpTypeCmd((byte)DpType.Gateway_MCU, (byte)GatewayMsgIDMCU.CID_DP_ACTION_REQ);
            GatewayDpExceptionUC.SetPortVer(0);
            SerialPortPage.Name = "GateWayMcuSerialPorInfo";
            HexSendUc.Name = "GateWayMcuHexSend";
            vm.DataPointName = GatewayDataPointUc.Name;
            vm.Register();
            DataContext = vm;
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(this.DataContext as GateWayMcuViewModel);
        }

        /// <summary>
        /// Called by the owning page on load: registers the view model again after an unload, and
        /// only once.
        /// </summary>
        public void LoadedControl()
        {
            // Unregistering first means repeated loads leave one set of registrations instead of
            // stacking duplicates.
            UnloadedControl();
            (this.DataContext as GateWayMcuViewModel).Register();
        }
    }
}
