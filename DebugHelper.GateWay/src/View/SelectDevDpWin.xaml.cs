/*
 * Dialog that lists the data points of a DpModel for one device id and lets the user tick some. It
 * returns true only when at least one row is ticked. On load, each DpDataItem becomes a
 * SelectDevDpModel row in dpList, which the caller reads afterwards. GetSendMode turns each item's
 * mode string into a localized label.
 */
using DebugHelper.Common.Model;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DebugHelper.GateWay.Model;
using DebugHelper.Common.Help;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// SelectDevDpWin.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDevDpWin : MahApps.Metro.Controls.MetroWindow
    {
        public List<SelectDevDpModel> dpList = new List<SelectDevDpModel>();

        private DpModel dpInfo;

        public SelectDevDpWin(string id,DpModel dpInfo)
        {
            InitializeComponent();
            this.dpInfo = dpInfo;
            IdBox.Text = id;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (DpDataItem info in dpInfo.Dp_Data)
            {
                SelectDevDpModel tempInfo = new SelectDevDpModel();
                tempInfo.DpName = info.Name;
                // If Property is present, its type is used; otherwise the item's own Type is used.
                tempInfo.DataType = info.Property?.Type ?? info.Type;
                tempInfo.SendMode = GetSendMode(info.Mode);
                tempInfo.DpId = info.Id;
                dpList.Add(tempInfo);
            }
            DpDataGrid.ItemsSource = dpList;
        }

        private string GetSendMode(string type)
        {
            // A mode that matches none of the three constants, null included, falls back to the
            // localized unknown label.
            if (type == Common.CommonPara.DpAll)
            {
                return SingletonInfo.GetInstance().globalresdic[Common.Const.UiString.Dict_CanReportAndDown].ToString();
            }
            else if (type == Common.CommonPara.DpOnlyReport)
            {
                return SingletonInfo.GetInstance().globalresdic[Common.Const.UiString.Dict_OnlyReport].ToString();
            }
            else if (type == Common.CommonPara.DpOnlyDown)
            {
                return SingletonInfo.GetInstance().globalresdic[Common.Const.UiString.Dict_OnlyDown].ToString();
            }
            else
            {
                return SingletonInfo.GetInstance().globalresdic[Common.Const.UiString.TitleUnknown].ToString();
            }
        }

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Row headers are 1-based, so the row at index 0 shows 1.
            e.Row.Header = e.Row.GetIndex() + 1;
        }

        private void SureBtn_Click(object sender, RoutedEventArgs e)
        {
            // FindIndex returns -1 when no row is ticked; in that case a message is shown and the
            // dialog stays open.
            var isCheck = dpList.FindIndex(p => { return p.IsChecked; });
            if (isCheck == -1)
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic[Common.Const.UiString.ErrTip_NoSelecteDpInfo].ToString());
                return;
            }
            this.DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
