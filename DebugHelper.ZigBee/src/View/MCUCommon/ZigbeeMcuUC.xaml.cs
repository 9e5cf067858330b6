/*
 * Generic ZigBee MCU panel. One field-held view model serves as DataContext, gets its settings in
 * LoadedControl and is unregistered in UnloadedControl.
 */
using DebugHelper.Common;
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
namespace DebugHelper.ZigBee.View.MCUCommon
{
    public partial class ZigbeeMcuUC : UserControl
    {
        private ZigbeeMcuViewModel zigbeeMcu = new ZigbeeMcuViewModel();
        public ZigbeeMcuUC()
        {
            InitializeComponent();
            this.DataContext = zigbeeMcu;

            SerialPortPage.Name = "ZigbeeMcuSerialPorInfo"; 
            DataPointUc.Name = "ZigbeeMcuDataPoint";
        }
        public void UnloadedControl()
        {
            Messenger.Default.Unregister(zigbeeMcu);
        }

        public void LoadedControl()
        {
            // The view model and the hex-send control both build their ids from the exception
            // control's Name, so both stay tied to that one control.
            zigbeeMcu.DpExceptionName = ZigBeeCommonDpExceptionUC.Name;
            ZigbeeMcuHexSend.DpExceptionMsgId = this.ZigBeeCommonDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;
            this.ZigBeeCommonDpExceptionUC.SetReportMethodCmd(06,05);
            this.ZigBeeCommonDpExceptionUC.SetPortVer(0x02);

            zigbeeMcu.Register();
        }
    }
}
