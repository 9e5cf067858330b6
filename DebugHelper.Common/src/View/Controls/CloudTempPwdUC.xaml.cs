/*
 * Edits a temporary password held in a CloudTempPwdViewModel and exchanges it over the MVVM Light
 * messenger. After the first load, a TempPwdGroupType sent under this control's Name stamps that
 * type on the password model and sends the model back under Name plus "DataCommand". A schedule
 * request opens a dialog whose result replaces the matching item's schedule. Three checked
 * handlers switch which of three grids is visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.View.Windows;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// CloudTempPwdUC.xaml 的交互逻辑
    /// </summary>
    public partial class CloudTempPwdUC : UserControl
    {
        /// <summary>
        /// Loaded fires again whenever the control re-enters the visual tree; this flag keeps the
        /// subscriptions from being registered twice.
        /// </summary>
        private bool isLoaded = false;
        private CloudTempPwdViewModel model = null;
        public CloudTempPwdUC()
        {
            InitializeComponent();

            model = new CloudTempPwdViewModel();
            DataContext = model;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded == false)
            {
                Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
                 {
                     ChangeLanguage(msg);
                 });

                // Name is read at first load, so it must already be set by then, and senders must
                // use it as the token.
                Messenger.Default.Register<TempPwdGroupType>(this, Name, (msg) =>
                {
                    SendTempPwd(msg);
                });

                // This token is the same for every instance, so each loaded instance of this
                // control receives the message.
                Messenger.Default.Register<CloudTempPwdInfoModel>(this, "ManageScheduleMsg", (msg) =>
                {
                    ManageSchedule(msg);
                });

                isLoaded = true;
            }
        }

        private void ChangeLanguage(LanguageType type)
        {
            model?.InitIsDisposable();
            model?.InitValidStatus();
        }

        private void SendTempPwd(TempPwdGroupType type)
        {
            Dispatcher.Invoke(() =>
            {
                model.PwdModel.PwdType = type;
                Messenger.Default.Send(model.PwdModel, Name + "DataCommand");
            });
        }

        private void ManageSchedule(CloudTempPwdInfoModel msg)
        {
            var win = new TempPwdScheduleWin(msg);
            // A cancelled or closed dialog (false or null) leaves the schedule unchanged.
            if (win.ShowDialog() != true)
                return;

            // The list entry is found by Equals against the message object; with no match, the
            // dialog's result is dropped.
            var item = model.PwdModel.PwdScheduleList.FirstOrDefault(p => p.Equals(msg));
            if (item == null)
                return;

            item.ScheduleList = win.ScheduleList.ToList();
        }

        private void SingleBtn_Checked(object sender, RoutedEventArgs e)
        {
            if (SingleGrid != null)
                SingleGrid.Visibility = Visibility.Visible;
            if (MultiGrid != null)
                MultiGrid.Visibility = Visibility.Collapsed;
            if (ScheduleGrid != null)
                ScheduleGrid.Visibility = Visibility.Collapsed;
        }

        private void MultiBtn_Checked(object sender, RoutedEventArgs e)
        {
            SingleGrid.Visibility = Visibility.Collapsed;
            MultiGrid.Visibility = Visibility.Visible;
            ScheduleGrid.Visibility = Visibility.Collapsed;
        }

        private void ScheduleBtn_Checked(object sender, RoutedEventArgs e)
        {
            SingleGrid.Visibility = Visibility.Collapsed;
            MultiGrid.Visibility = Visibility.Collapsed;
            ScheduleGrid.Visibility = Visibility.Visible;
        }
    }
}
