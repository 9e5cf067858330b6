/*
 * Dialog that builds one row per sub-device passed in and lets the user pick a data-point file for
 * each. The caller reads FileList after a true DialogResult.
 */
using DebugHelper.Common.Model;
using DebugHelper.GateWay.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DebugHelper.Common.Help;
using DebugHelper.Common.Const;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// ImportDpFileWin.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDpFileWin : MahApps.Metro.Controls.MetroWindow
    {
        private List<UiSubDevInfo> idList;

        public List<ImportDpFileInfo> FileList = new List<ImportDpFileInfo>();

        public ImportDpFileWin(List<UiSubDevInfo> idList)
        {
            InitializeComponent();
            this.idList = idList;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            string devName = SingletonInfo.GetInstance().globalresdic[UiString.Title_Equipment].ToString();
            idList.ForEach(p =>
            {
                ImportDpFileInfo importInfo = new ImportDpFileInfo();
                importInfo.SubId = p.SubId;
                // The number is the list's size before the add plus one, so three ids give the
                // localized equipment title followed by _1, _2 and _3.
                importInfo.DevName= devName + "_" + (FileList.Count + 1);
                FileList.Add(importInfo);
            });

            FileListBox.ItemsSource = FileList;
        }

        private void BrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Each row's Browse button carries that row's ImportDpFileInfo as its DataContext, so
            // the chosen path is written to the matching entry.
            ImportDpFileInfo info = (sender as Button).DataContext as ImportDpFileInfo;
            string filepath = FileHelp.BrowseFilePath();
            // An empty path, as when the browse dialog is cancelled, leaves the row's earlier path
            // unchanged.
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }
            info.DpFilePath = filepath;
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Close();
        }
    }
}
