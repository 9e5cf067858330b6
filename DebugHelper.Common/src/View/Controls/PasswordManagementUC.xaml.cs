/*
 * Code-behind that creates a PasswordManagementViewModel and links it to the control in two ways.
 * A MessageId dependency property forwards each new value to the view model's
 * PwdModel.ReportMessageId. On the first load it registers the view model under the control's Name
 * and installs a callback through which the view model adds password entries to PwdInfo on the UI
 * thread.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// PasswordManagementUC.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordManagementUC : UserControl
    {
        public static readonly DependencyProperty MessageIdProperty =
            DependencyProperty.Register("MessageId", typeof(string),
                typeof(PasswordManagementUC),
                new PropertyMetadata(MessageIdPropertyChangedCallback)
            );

        public string MessageId
        {
            get { return (string)GetValue(MessageIdProperty); }
            set { SetValue(MessageIdProperty, value); }
        }

        /// <summary>
        /// Runs only when MessageId changes; a value set while DataContext is not a
        /// PasswordManagementViewModel is not forwarded and reaches the view model only on a later
        /// change.
        /// </summary>
        private static void MessageIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordManagementUC p))
            {
                return;
            }

            if (!(p.DataContext is PasswordManagementViewModel vm))
            {
                return;
            }

            vm.PwdModel.ReportMessageId = p.MessageId;
        }
        public PasswordManagementUC()
        {
            InitializeComponent();
            DataContext = new PasswordManagementViewModel();
        }

        private bool isFirstLoad = true;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Later Loaded events are ignored so RegisterInit runs and the handler is set only
            // once per instance.
            if (!isFirstLoad)
            {
                return;
            }
            PasswordManagementViewModel mm = DataContext as PasswordManagementViewModel;
            mm.RegisterInit(Name);
            mm.InitDataHandler = InitData;

            isFirstLoad = false;
        }

        /// <summary>
        /// Can be called from any thread; Dispatcher.Invoke blocks the caller until the entry is
        /// appended to the end of PwdInfo on the UI thread.
        /// </summary>
        private void InitData(PasswordDetailModel model)
        {
            Dispatcher.Invoke(() =>
            {
                (DataContext as PasswordManagementViewModel).PwdModel.PwdInfo.Add(model);
            });
        }
    }
}
