/*
 * Dialog that asks for a sub-device id and a device key. Confirm requires only the id box to be
 * filled, copies both texts into SubId and DevKey and sets DialogResult to true.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.Help;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// DelSubDevWin.xaml 的交互逻辑
    /// </summary>
    public partial class DelSubDevWin : MetroWindow
    {
        public string SubId;
        public string DevKey;
        public DelSubDevWin()
        {
            InitializeComponent();
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SubIdBox.Text))
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["InputSubDevId"].ToString());
                return;
            }
            SubId = SubIdBox.Text;
            // Copied even when the box is empty, so DevKey can be an empty string on success.
            DevKey = DevkeyBox.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
