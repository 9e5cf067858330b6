/*
 * Read-only dialog that shows the fields of a UiSubDevInfo in text boxes and closes on OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.GateWay.Model;
using MahApps.Metro.Controls;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// SubDevDetailWin.xaml 的交互逻辑
    /// </summary>
    public partial class SubDevDetailWin : MetroWindow
    {
        public SubDevDetailWin(UiSubDevInfo info)
        {
            InitializeComponent();
            InitData(info);
        }

        private void InitData(UiSubDevInfo info)
        {
            if (info == null)
            {
                // A null info leaves every box at its XAML default.
                return;
            }

            // PkType is the only field checked for null, because it is converted with ToString; a
            // null value shows as empty text.
            PkTypeBox.Text = info.PkType == null ? "" : info.PkType.ToString();
            PidBox.Text = info.Pid;
            GroupIdBox.Text = info.GroupId;
            SubIdBox.Text = info.SubId;
            VersionBox.Text = info.Version;
            DevKeyBox.Text = info.DevKey;
            HeartbeatBox.Text = info.Heartbeat;
            StateBox.Text = info.State;
            DpPathBox.Text = info.DataPointPath;
        }

        private void Sure_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
