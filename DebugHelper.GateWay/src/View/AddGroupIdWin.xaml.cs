/*
 * Dialog that asks for a group id. Confirm refuses an empty box; otherwise it sets DialogResult to
 * true and copies the text into GroupId. Cancel only closes.
 */
using DebugHelper.Common.Help;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// AddGroupIdWin.xaml 的交互逻辑
    /// </summary>
    public partial class AddGroupIdWin : MetroWindow
    {
        /// <summary>
        /// Stays null unless the dialog was confirmed, so read it only after a true DialogResult.
        /// </summary>
        public string GroupId;
        public AddGroupIdWin()
        {
            InitializeComponent();
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(GroupIdBox.Text))
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["ErrTip_EnterGroupId"].ToString());
                return;
            }
            this.DialogResult = true;
            GroupId = GroupIdBox.Text;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
