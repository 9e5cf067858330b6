/*
 * Connects the cloud door-lock view model to this control's child controls and sends offline
 * dynamic passwords. The constructor sets the view model as DataContext. LoadControl copies the
 * child control names and the message-area name into the view model as messenger ids, then calls
 * Register. It then listens for offline dynamic-password requests and answers each one from the
 * current UI state. UnloadedControl undoes both registrations.
 */
using DebugHelper.Common;
using DebugHelper.WiFi.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// DoorLockCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class DoorLockCloudUC : UserControl
    {
        public DoorLockCloudUC()
        {
            InitializeComponent();

            // LoadControl, UnloadedControl and SendOffLineDynamicPwd all cast DataContext back to
            // this type, so the cast result is null if DataContext is replaced with another type.
            DataContext = new DoorLockCloudViewModel();
        }

        /// <summary>
        /// 加载控件
        /// </summary>
        /// <param name="mainShowMsgUCName">消息显示控件名称</param>
        public void LoadControl(string mainShowMsgUCName)
        {
            var dataModel = DataContext as DoorLockCloudViewModel;
            // The XAML Name of each child control is used as its messenger id, so renaming a
            // control in XAML changes the id the view model uses.
            dataModel.SerialPortMessageId = this.WiFiCloudDoorLockSerialPortUC.Name;
            dataModel.DataPointMessageId = this.WiFiCloudDoorLockDataPointUC.Name;
            dataModel.MessageShowId = mainShowMsgUCName;
            
            dataModel.CloudModel.CloudTempPwdControlName = this.WiFiCloudDoorLockCloudTempPwdUC.Name;

            // This is a fixed string rather than a control name, and the same value is used as the
            // token in the registration below.
            dataModel.CloudModel.OffLineDynamicPwdId = "OffLineDynamicPwdMessageId";//注册离线动态密码控件Id
            dataModel.CloudModel.DataPointListControlName = this.WiFiCloudDataPointListUC.Name;//控件的Name

            // Register runs only after every id above has been assigned.
            dataModel.Register();

            // Any string sent with this token starts a send; the values sent are read from the
            // radio buttons and the model, not from the message text.
            Messenger.Default.Register<string>(this, dataModel.CloudModel.OffLineDynamicPwdId, msg =>
            {
                SendOffLineDynamicPwd(msg);
            });
        }

        public void UnloadedControl()
        {
            (DataContext as DoorLockCloudViewModel).UnRegister();//注销消息

            // This removes every registration held for this control, including the
            // offline-password handler.
            Messenger.Default.Unregister(this);
        }

        private void SucRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            // Checked may be raised while InitializeComponent is still building the XAML, before
            // CorrectPanel has been assigned.
            if (CorrectPanel != null)
                CorrectPanel.IsEnabled = true;
        }

        private void ErrRadioBtn_Checked(object sender, RoutedEventArgs e)
        {
            CorrectPanel.IsEnabled = false;
        }

        private void SendOffLineDynamicPwd(string msg)
        {
            // Invoke is synchronous, so the radio button and the model are read on the UI thread
            // even when the message arrives from another thread.
            this.Dispatcher.Invoke(() => {
                var dataModel = DataContext as DoorLockCloudViewModel;

                // True only when SucRadioBtn is checked.
                bool isSendCorrect = SucRadioBtn.IsChecked.Value ? true : false;
                int dynamicType = dataModel.CloudModel.OffLineDynamicPwdType.Key;
                string declassified = dataModel.CloudModel.DeclassifiedData;

                dataModel.SendOffLineDynamicPwd(isSendCorrect, dynamicType, declassified);
            });
        }
    }
}
