/*
 * Hosts a debug panel bound to its own DebugViewModel; the control's Name is copied into the view
 * model's TokenName only when Loaded fires.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// DebugUC.xaml 的交互逻辑
    /// </summary>
    public partial class DebugUC : UserControl
    {
        private readonly DebugViewModel debugViewModel = new DebugViewModel();

        public DebugUC()
        {
            InitializeComponent();
            DataContext = debugViewModel;
        }

        private void DebugUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            debugViewModel.TokenName = Name;
        }
    }
}
