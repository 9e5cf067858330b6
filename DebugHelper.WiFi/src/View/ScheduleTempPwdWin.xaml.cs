/*
 * Shows the time schedule of one temporary password. The grid is bound to its ScheduleList, and
 * the password number is shown above it.
 */
using DebugHelper.WiFi.Model;
using MahApps.Metro.Controls;
using System.Windows.Controls;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// ScheduleTempPwdWin.xaml 的交互逻辑
    /// </summary>
    public partial class ScheduleTempPwdWin : MetroWindow
    {
        public ScheduleTempPwdWin(TempPwdModel pwd)
        {
            InitializeComponent();

            this.PwdDataGrid.ItemsSource = pwd.ScheduleList;
            this.PasswordNoBox.Text = pwd.PasswordNo;
        }

        private void PwdDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // GetIndex is zero-based, so the first row's header shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }
    }
}
