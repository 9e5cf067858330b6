/*
 * Dialog that gathers the settings for adding sub-devices: a file path (typed, or picked through
 * the browse button), the subBeats and PKType spinner values, a comma-separated id list, a version
 * and a MAC. Confirm requires the file box and the id box to be non-empty. It then copies every
 * field into the public properties and sets DialogResult to true.
 */
using DebugHelper.Common.Help;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Controls;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// BrowseAddSubdevicesWin.xaml 的交互逻辑
    /// </summary>
    public partial class BrowseAddSubdevicesWin : MetroWindow
    {
        public int subBeats { get; set; }
        public string filePath { get; set; }
        public int PKType { get; set; }

        public List<string> SubID{ get; set; }
        public string SubVersion { get; set; }

        public string SubMAC { get; set; }

        public BrowseAddSubdevicesWin()
        {
            InitializeComponent();
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(FileBox.Text))
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["InputSubDevSchame"].ToString());
                return;
            }
            if (string.IsNullOrEmpty(Subid_Textbox.Text))
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["InputSubDevId"].ToString());
                return;
            }
            filePath = FileBox.Text;
            // The spinner Value is a nullable double: .Value needs the spinner to hold a number,
            // and the int cast drops any fraction.
            subBeats = (int)subDevicesBeats_NumericUpDown.Value.Value;
            PKType = (int)PKType_NumericUpDown.Value.Value;
            // Split does no trimming and keeps empty pieces, so "a, ,b" yields three ids: "a", " "
            // and "b".
            SubID = Subid_Textbox.Text.Split(',').ToList();
            SubVersion = Version_Textbox.Text;
            SubMAC = MAC_Textbox.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ImportBtn_Click(object sender, RoutedEventArgs e)
        {
            FileBox.Text = FileHelp.BrowseRetFilePath();
        }
    }
}
