/*
 * Code-behind for the temporary password management panel, which owns a TempPwdManagementViewModel
 * set in the constructor. A MessageId dependency property is copied into the view model's
 * ReportMessageId each time it changes. On first load the view model is registered with the
 * control's Name and given InitData, which inserts each received model at the top of its list on
 * the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// TempPwdManagementUC.xaml 的交互逻辑
    /// </summary>
    public partial class TempPwdManagementUC : UserControl
    {
        public static readonly DependencyProperty MessageIdProperty = DependencyProperty.Register("MessageId",
            typeof(string),
            typeof(TempPwdManagementUC),
            new PropertyMetadata(MessageIdPropertyChangedCallback));

        public string MessageId
        {
            get { return (string)GetValue(MessageIdProperty); }
            set { SetValue(MessageIdProperty, value); }
        }

        /// <summary>
        /// 临时密码管理工具-隔离设备上报的Message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MessageIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TempPwdManagementUC control = sender as TempPwdManagementUC;
            if (control == null)
            {
                return;
            }

            // A change arriving while DataContext is not a TempPwdManagementViewModel is dropped,
            // not stored for later.
            TempPwdManagementViewModel dataContext = control.DataContext as TempPwdManagementViewModel;
            if (dataContext == null)
            {
                return;
            }

            dataContext.ReportMessageId = control.MessageId;
        }

        private bool isFirstLoad = true;
        public TempPwdManagementUC()
        {
            InitializeComponent();
            DataContext = new TempPwdManagementViewModel();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is re-added, so registration and handler
            // assignment happen only once.
            if (!isFirstLoad)
            {
                return;
            }
            var dataContext = DataContext as TempPwdManagementViewModel;
            dataContext.RegisterInit(Name);
            dataContext.InitDataHandler = InitData;

            isFirstLoad = false;
        }

        private void InitData(TempPwdManagementModel model)
        {
            // Invoke runs the insert synchronously on the UI thread, so the handler may be called
            // from any thread; index 0 keeps the newest model first.
            Dispatcher.Invoke(() =>
            {
                (DataContext as TempPwdManagementViewModel).TempModel.Insert(0, model);
            });
        }
    }
}
