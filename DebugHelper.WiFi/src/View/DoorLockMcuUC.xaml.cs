/*
 * Connects the MCU door-lock view model to this control's child controls through messenger ids and
 * manages the temporary-password grids. LoadControl hands ids in both directions: control names go
 * to the view model, and view-model ids go to PwdCheck and WiFiMcuDoorLockSelectData. It also
 * configures the DP exception control and calls Register. Two subscriptions follow. One fills the
 * Multi or Schedule password collection from an incoming list, and the other shows the matching
 * panel for a group type. Double-clicking a schedule row sends that password for viewing, and
 * UnloadedControl removes all registrations.
 */
using DebugHelper.WiFi.ViewModel;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.WiFi.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DebugHelper.Common.Enum;
using DebugHelper.Common;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// DoorLockMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class DoorLockMcuUC : UserControl
    {
        /// <summary>
        /// This one token is given to the view model through SetTempPwdMessageId and is also used
        /// for the list subscription below, so both sides use the same id.
        /// </summary>
        private readonly string sendTempPwdMessageId = "WiFiCloudDoorLockTempPwdCommond";

        public DoorLockMcuUC()
        {
            InitializeComponent();

            DataContext = new DoorLockMcuViewModel();
        }
        //加载控件
        public void LoadControl()
        {
            var dataModel = DataContext as DoorLockMcuViewModel;
            dataModel.SerialPortMessageId = WiFiDoorLockSerialPortUC.Name;
            dataModel.DataPointMessageId = WiFiDoorLockDataPointUC.Name;
            dataModel.DpReportUCName = WiFiDoorLockDataPointUC.Name;
            dataModel.SetTempPwdMessageId(sendTempPwdMessageId);
            // Here the id flows the other way, from the view model into the child control.
            PwdCheck.MessageId = dataModel.DynamicPasswordMessageId;

            WiFiMcuDoorLockSelectData.MessageId = dataModel.SelectDpMessageId;
            dataModel.InitSelectDpMessageId = WiFiMcuDoorLockSelectData.Name;

            dataModel.HexSendUCName = WiFiDoorLockHexSendUC.Name;

            //dp异常控件
            dataModel.DpExceptionName = this.WiFiDoorLockDpExceptionUC.Name;
            // The id is built by string concatenation: the exception control's Name followed by
            // the SendDpExceptionToHexSend suffix.
            WiFiDoorLockHexSendUC.DpExceptionMsgId = WiFiDoorLockDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;

            WiFiDoorLockDpExceptionUC.SetDpTypeCmd(0x05, 0x08);
            WiFiDoorLockDpExceptionUC.SetPortVer(0x00);

            dataModel.Register();

            Messenger.Default.Register<List<TempPwdModel>>(this, sendTempPwdMessageId, msg =>
            {
                InitTempPwd(msg);
            });

            // The token is read from McuModel.SendTempPwdType when this call runs, so a later
            // change to that property does not move the subscription.
            Messenger.Default.Register<TempPwdGroupType>(this, dataModel.McuModel.SendTempPwdType, msg =>
            {
                SetTempPwdControlShow(msg);
            });
        }

        private void InitTempPwd(List<TempPwdModel> list)
        {
            // A null or empty list is ignored, which leaves both existing collections unchanged.
            if (list == null || list.Count <= 0)
                return;

            Dispatcher.Invoke(() => {
                var data = DataContext as DoorLockMcuViewModel;
                // Only the first element decides which collection receives the whole list. A list
                // whose first item is of any other type changes nothing.
                if (list[0].TempPwdType == TempPwdGroupType.Multi)
                {
                    // The collection is created on first use. After that it is cleared and
                    // refilled in place, so the same instance is kept.
                    if (data.McuModel.TempPwdList == null)
                        data.McuModel.TempPwdList = new ObservableCollection<TempPwdModel>();
                    else
                        data.McuModel.TempPwdList.Clear();

                    list.ForEach(p =>
                    {
                        data.McuModel.TempPwdList.Add(p);
                    });
                }
                else if (list[0].TempPwdType == TempPwdGroupType.Schedule)
                {
                    if (data.McuModel.TempPwdScheduleList == null)
                        data.McuModel.TempPwdScheduleList = new ObservableCollection<TempPwdModel>();
                    else
                        data.McuModel.TempPwdScheduleList.Clear();

                    list.ForEach(p =>
                    {
                        data.McuModel.TempPwdScheduleList.Add(p);
                    });
                }
            });
        }

        private void SetTempPwdControlShow(TempPwdGroupType type)
        {
            // Group types Single, Multi and Schedule each show one panel. Any other value
            // collapses all three.
            SingleGrid.Visibility = type == TempPwdGroupType.Single ? Visibility.Visible : Visibility.Collapsed;
            TempPwdDataGrid.Visibility = type == TempPwdGroupType.Multi ? Visibility.Visible : Visibility.Collapsed;
            TempPwdScheduleDataGrid.Visibility = type == TempPwdGroupType.Schedule ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 双击计划密码，查看其时间计划
        /// </summary>
        private void TempPwdScheduleDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The pattern match also skips the case where nothing is selected.
            if (TempPwdScheduleDataGrid.SelectedItem is TempPwdModel pwd)
                Messenger.Default.Send(pwd, "ViewScheduleDetails");
        }

        public void UnloadedControl()
        {
            Messenger.Default.Unregister(this);

            (DataContext as DoorLockMcuViewModel).UnRegister();//注销消息
        }
    }
}
