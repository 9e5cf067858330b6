/*
 * A WPF waiting indicator whose progress bar and surrounding panel are shown or collapsed together
 * by a single call.
 */
namespace DebugHelper.Common.View.Controls
{
    using System.Windows.Controls;

    /// <summary>
    ///     WaitingUC.xaml 的交互逻辑
    /// </summary>
    public partial class WaitingUC : UserControl
    {
        public WaitingUC()
        {
            this.InitializeComponent();
        }

        public void SetControlShow(bool isShow)
        {
            // Collapsed, unlike Hidden, also frees the panel's layout space while it is not shown.
            this.ProgressBarPanel.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            this.ProgressBar.Visibility = isShow ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
    }
}
