/*
 * Forwards the page's Loaded and Unloaded events to its two gateway user controls, so both attach
 * and detach their message handling along with the page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common;
using System.IO.Ports;
using DebugHelper.GateWay.Model;
using DebugHelper.Common.Help;

namespace DebugHelper.GateWay.View
{
    /// <summary>
    /// GateWayPage.xaml 的交互逻辑
    /// </summary>
    public partial class GateWayPage : Page
    {
        public GateWayPage()
        {
            InitializeComponent();
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            GateWayMcuUC.UnloadedControl();
            GateWayCloudUC.UnloadedControl();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The cloud control takes the name of the message display control as its argument.
            GateWayCloudUC.LoadedControl(GateWayCloudShowMsg.Name);
            GateWayMcuUC.LoadedControl();
        }

    }

}
