/*
 * Read-only detail dialog that copies the fields of a GateWaySubdevicesModel into text boxes; OK
 * just closes it.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.GateWay.Model;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// McuSubDevDetailWin.xaml 的交互逻辑
    /// </summary>
    public partial class McuSubDevDetailWin : MahApps.Metro.Controls.MetroWindow
    {
        public McuSubDevDetailWin(GateWaySubdevicesModel info)
        {
            InitializeComponent();
            InitData(info);
        }

        private void InitData(GateWaySubdevicesModel info)
        {
            // With a null model every box keeps its XAML default and the window still opens.
            if (info == null)
            {
                return;
            }

            // Numeric fields are shown through ToString, and string fields are assigned directly.
            PkTypeBox.Text = info.pk_type.ToString();
            HeartbeatBox.Text = info.heartBeats.ToString();
            PidBox.Text = info.devkey;
            SubIdBox.Text = info.subid;
            VersionBox.Text = info.Ver;
            MacBox.Text = info.mac;
            DpPathBox.Text = info.DpFilePath;
        }

        private void Sure_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
