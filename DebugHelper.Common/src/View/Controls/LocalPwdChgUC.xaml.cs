/*
 * Code-behind that gives the control a new LocalPwdChgViewModel and, on every Loaded event, copies
 * the control's Name into the view model's ControlName.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// LocalPwdChgUC.xaml 的交互逻辑
    /// </summary>
    public partial class LocalPwdChgUC : UserControl
    {
        public LocalPwdChgUC()
        {
            InitializeComponent();
            DataContext = new LocalPwdChgViewModel();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as LocalPwdChgViewModel).ControlName = Name;
        }
    }
}
