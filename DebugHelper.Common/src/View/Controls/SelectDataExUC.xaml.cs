/*
 * Code-behind that creates a SelectDataExViewModel, passes the MessageId dependency property into
 * its ControlName, and on first load subscribes through the Messenger to lists of SourceData sent
 * with the control's Name as token. Each received list replaces the view model's source list and
 * empties its current selection, with the work done on the UI thread.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// SelectDataExUC.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDataExUC : UserControl
    {
        /// <summary>
        /// The default is the empty string, so the callback fires only once MessageId is set to
        /// some other value.
        /// </summary>
        public static readonly DependencyProperty MessageIdProperty =
            DependencyProperty.Register("MessageId", typeof(string),
                typeof(SelectDataExUC),
                new PropertyMetadata("", MessageIdPropertyChangedCallback)
            );

        public string MessageId
        {
            get { return (string)GetValue(MessageIdProperty); }
            set { SetValue(MessageIdProperty, value); }
        }

        private static void MessageIdPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is SelectDataExUC suc))
            {
                return;
            }

            if (!(suc.DataContext is SelectDataExViewModel vm))
            {
                return;
            }

            // A value set while DataContext is not a SelectDataExViewModel is not forwarded until
            // MessageId changes again.
            vm.ControlName = suc.MessageId;
        }
        public SelectDataExUC()
        {
            InitializeComponent();
            DataContext = new SelectDataExViewModel();
        }

        private bool isFirst = true;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration happens only on the first load, so reloading the control does not add a
            // second handler.
            if (isFirst)
            {
                Messenger.Default.Register<List<SourceData>>(this, Name, (msg) =>
                {
                    InitSrc(msg);
                });
                isFirst = false;
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread and blocks the sender until done. The selection is
        /// cleared along with the source list, so no selected item remains that is missing from the
        /// new list; an empty list leaves both collections empty.
        /// </summary>
        private void InitSrc(List<SourceData> list)
        {
            Dispatcher.Invoke(() =>
            {
                var model = (DataContext as SelectDataExViewModel);
                model.SelectDataModel.SrcList.Clear();
                model.SelectDataModel.SelectedList.Clear();
                list.ForEach((p) =>
                {
                    model.SelectDataModel.SrcList.Add(p);
                });
            });
        }
    }
}
