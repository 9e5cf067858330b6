/*
 * Hosts a SelectDataViewModel created in the constructor and asks it, once only, on the first
 * Loaded event, to send its initial data.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.ViewModel;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// SelectDataUC.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDataUC : UserControl
    {
        private bool isFirstLoad = true;
        public SelectDataUC()
        {
            InitializeComponent();
            DataContext = new SelectDataViewModel();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is re-added to the visual tree; the flag
            // keeps SendInitData to a single call.
            if (isFirstLoad)
            {
                var vm = DataContext as SelectDataViewModel;
                vm.SendInitData();

                isFirstLoad = false;
            }
        }
    }
}
