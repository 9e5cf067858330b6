/*
 * Sets up the MCU side of the apartment door-lock panel by linking child controls and the view
 * model through message ids. The password, temporary-password and room-card controls take their
 * ids from LockModel. The view model takes its init, serial-port and hex-send ids from the
 * children's Name values. LoadControl links the DP-exception control to hex-send before the view
 * model registers.
 */
using DebugHelper.Common;
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;

namespace DebugHelper.ZigBee.View.DoorLock
{
    public partial class ZigBeeApartmentDoorLockUC : UserControl
    {
        public ZigBeeApartmentDoorLockUC()
        {
            InitializeComponent();
            var viewModel = new ZigBeeApartmentDoorLockViewModel(); 
            this.DataContext = viewModel;

            this.PwdUnlock.MessageId = viewModel.LockModel.DynamicPwdUnlock;

            this.ZigBeeDoorLockPwdManagementUC.MessageId = viewModel.LockModel.PackageSizePasswordManagementId;
            this.ZigBeeTempPwdManagementUC.MessageId = viewModel.LockModel.TempPasswordManagementId; 

            // These init ids come from Name values set in XAML, so renaming those children changes
            // the ids.
            viewModel.PwdManageUCInitId = this.ZigBeeDoorLockPwdManagementUC.Name;
            viewModel.TempPwdManageUCInitId = this.ZigBeeTempPwdManagementUC.Name;

            this.ZigBeeRoomCardManagementUC.MessageId = viewModel.LockModel.CardManagementId;

            viewModel.CardManagementUCInitId = this.ZigBeeRoomCardManagementUC.Name;

            SerialPortPage.Name = "ZigBeeMcu" + MessengerCmd.SerialPortStatus;
            viewModel.SerialPortMessageId = SerialPortPage.Name;
            viewModel.HexSendMessageId = this.ZigBeeApartmentLockMcuHexSendUC.Name;
        }

        public void LoadControl()
        {
            var viewModel = this.DataContext as ZigBeeApartmentDoorLockViewModel;
            viewModel.DpExceptionName = this.ZigBeeApartmentLockDpExceptionUC.Name;
            // This id is the exception control's name plus a suffix, so renaming that control
            // changes both this id and DpExceptionName.
            ZigBeeApartmentLockMcuHexSendUC.DpExceptionMsgId = this.ZigBeeApartmentLockDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;

            this.ZigBeeApartmentLockDpExceptionUC.SetDpTypeCmd((byte)05, (byte)0x23);
            this.ZigBeeApartmentLockDpExceptionUC.SetPortVer(0x03);
            // Register runs only after the ids and DP settings above are in place.
            viewModel.Register();
        }

        public void UnloadedControl()
        {
            var viewModel = this.DataContext as ZigBeeApartmentDoorLockViewModel;
            viewModel.UnRegister();
        }
    }
}
