/*
 * Hosts the WiFi MCU panel: it gives child controls messenger-key names, attaches a new view
 * model, and listens for a bool message that enables or disables the version, model and work-mode
 * inputs. The owning page calls LoadedControl on load to pass child control names to the view
 * model and register messages. It calls UnloadedControl on unload to drop every messenger
 * registration for this control and its view model.
 */
using DebugHelper.Common;
using DebugHelper.WiFi.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.WiFi.View
{
    public partial class WiFiMcuUC : UserControl
    {
        public WiFiMcuUC()
        {
            InitializeComponent();
            // Child names are set to messenger keys so messages can target these specific
            // instances.
            SerialPortPage.Name = MessengerCmd.WiFiMcuSerialPorInfo;
            DataPointExUC.Name = MessengerCmd.WiFiMcuDataPoint;
            this.DataContext = new WiFiMcuViewModel();
            this.Register();
        }

        private void Register()
        {
            // The handler applies one flag to all four inputs at once.
            Messenger.Default.Register<bool>(this, MessengerCmd.SetWiFiMcuViewAttribute, (msg) =>
            {
                this.WiFiCurrentVer.IsEnabled = msg;
                this.WiFiUpagdeVer.IsEnabled = msg;
                this.WifiMcuModelComboBox.IsEnabled = msg;
                this.WorkModeComboBox.IsEnabled = msg;
            },false);
        }
        public void LoadedControl()
        {
            var wiFiMcuViewModel = this.DataContext as WiFiMcuViewModel;
            wiFiMcuViewModel.HexSendName = WiFiHexSendUC.Name;
            wiFiMcuViewModel.DpExceptionName = WiFiDpExceptionUC.Name;
            WiFiHexSendUC.DpExceptionMsgId = WiFiDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;
            WiFiDpExceptionUC.SetCmd(7, 34);
            WiFiDpExceptionUC.SetPortVer(3);
            wiFiMcuViewModel.Register();
            // Unregistering first keeps repeated loads from stacking a second handler on the same
            // token.
            Messenger.Default.Unregister<bool>(this, MessengerCmd.SetWiFiMcuViewAttribute);
            this.Register();
        }
        public void UnloadedControl()
        {
            // This drops the handler added by Register as well, so only a later LoadedControl
            // restores it.
            Messenger.Default.Unregister(this);
            var wiFiMcuViewModel = this.DataContext as WiFiMcuViewModel;
            wiFiMcuViewModel.UnRegister();
        }

        private void DataGrid_LoadingRow(object sender, System.Windows.Controls.DataGridRowEventArgs e)
        {
            // Row headers are 1-based, so index 0 shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
