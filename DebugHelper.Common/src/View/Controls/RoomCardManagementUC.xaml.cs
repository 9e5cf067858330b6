/*
 * Code-behind that creates a RoomCardManagementViewModel and links it to the control in two ways.
 * A MessageId dependency property forwards each new value to the view model's ReportMessageId. On
 * the first load it registers the view model under the control's Name and installs a callback
 * through which the view model adds room card entries on the UI thread.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// RoomCardManagementUC.xaml 的交互逻辑
    /// </summary>
    public partial class RoomCardManagementUC : UserControl
    {
        public static readonly DependencyProperty MessageIdProperty =
            DependencyProperty.Register("MessageId", typeof(string),
                typeof(RoomCardManagementUC),
                new PropertyMetadata(MessageIdPropertyChangedCallback)
            );

        public string MessageId
        {
            get { return (string)GetValue(MessageIdProperty); }
            set { SetValue(MessageIdProperty, value); }
        }

        /// <summary>
        /// Runs only when MessageId changes; a value set while DataContext is not a
        /// RoomCardManagementViewModel is not forwarded and reaches the view model only on a later
        /// change.
        /// </summary>
        private static void MessageIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is RoomCardManagementUC p))
            {
                return;
            }

            if (!(p.DataContext is RoomCardManagementViewModel vm))
            {
                return;
            }

            vm.ReportMessageId = p.MessageId;
        }
        public RoomCardManagementUC()
        {
            InitializeComponent();
            DataContext = new RoomCardManagementViewModel();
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
            RoomCardManagementViewModel mm = DataContext as RoomCardManagementViewModel;
            mm.RegisterInit(Name);
            mm.InitDataHandler = InitData;

            isFirstLoad = false;
        }

        /// <summary>
        /// Can be called from any thread; Dispatcher.Invoke blocks the caller until the entry is
        /// inserted at index 0, so the newest card appears first.
        /// </summary>
        private void InitData(RoomCardManagementModel model)
        {
            Dispatcher.Invoke(() =>
            {
                (DataContext as RoomCardManagementViewModel).CardModel.Insert(0, model);
            });
        }
    }
}
