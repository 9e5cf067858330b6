/*
 * Turns messenger messages from the view models into message boxes and modal windows, and runs the
 * cloud upgrade check. It also watches native device-change messages and broadcasts which serial
 * ports have disappeared. The port list is kept as a snapshot that each device-change message
 * compares against and then replaces.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.View.Windows;
using ElleLin;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace DebugHelper.View
{
    /// <summary>
    /// 主窗体（绑定Locator.Main）：接收视图模型发给窗体的消息（提示、关于、发送设置、软件升级），
    /// 串口设备被拔出时通知页面
    /// </summary>
    public partial class MainWindow : Window
    {
        private AboutWindow aboutWindow;
        /// <summary>
        /// Baseline for removal detection, taken when the window is created. Ports plugged in later
        /// join the baseline at the next device-change message.
        /// </summary>
        private List<string> portNames = SerialPort.GetPortNames().ToList();

        public MainWindow()
        {
            // Registered before InitializeComponent: binding Locator.Main runs MainViewModel's
            // constructor, which reports start-up errors through SendCommonMessageShow.
            Messenger.Default.Register<string>(this, MessengerCmd.SendCommonMessageShow, msg => Dispatcher.Invoke(() => MessageBox.Show(msg)));
            // Each open replaces aboutWindow, and ShowDialog blocks until the dialog closes.
            // CloseAbout closes the current dialog and does nothing if none has been opened.
            Messenger.Default.Register<string>(this, MessengerCmd.OpenAboutPage, msg =>
            {
                aboutWindow = new AboutWindow { Owner = this };
                aboutWindow.ShowDialog();
            });
            Messenger.Default.Register<string>(this, MessengerCmd.CloseAbout, msg => aboutWindow?.Close());
            // The ToolType payload is ignored; every message opens a new modal settings window.
            Messenger.Default.Register<ToolType>(this, MessengerCmd.SendDataSetViewShow, msg => new SendDataSetWin { Owner = this }.ShowDialog());
            Messenger.Default.Register<string>(this, MessengerCmd.UpgradeSoftware, msg => CheckUpgrade());
            InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // The hook needs the native window handle, which exists only from OnSourceInitialized
            // on, not in the constructor.
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// WM_DEVICECHANGE：设备插拔后，把已消失的串口名发给页面（SerialPortChange），页面关闭正在用的该串口
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x0219)
            {
                var names = SerialPort.GetPortNames().ToList();
                // Except keeps the old names missing from the new list. For example, old {COM3,
                // COM4} and new {COM4} gives removed {COM3}. Added ports are never reported.
                var removed = portNames.Except(names).ToList();
                portNames = names;
                if (removed.Count > 0)
                {
                    Messenger.Default.Send(removed, MessengerCmd.SerialPortChange);
                }
            }
            // handled is left false, so WPF still processes the message normally.
            return IntPtr.Zero;
        }

        /// <summary>
        /// 软件升级：以程序名和版本向云端查询，显示查询结果
        /// </summary>
        private async void CheckUpgrade()
        {
            var name = Assembly.GetExecutingAssembly().GetName();
            var version = name.Version.ToString(3);
            // The cloud calls run on the thread pool so the UI stays responsive. The code after
            // await resumes on the UI thread, where the message box is shown.
            var rsp = await Task.Run(() =>
            {
                // loginUrl (App.config) is the cloud server asked; when it is not set, the release cloud.
                CalrebexCloudIf.SetUrlSftVer(version, name.Name, CalrebexCloudIf._LoginUrlType.Release, FileHelp.GetAppSetting("loginUrl"));
                return CalrebexCloudIf.SoftwareVersionUpgrade(new SoftwareVerUpgradeReqParas { softwareIdentity = name.Name, softwareVersion = version });
            });
            var dic = SingletonInfo.GetInstance().globalresdic;
            string text;
            // A null response, a failure flag or a missing result gives the error text. errorMsg,
            // or else status, is appended, and nothing is appended when rsp is null.
            if (rsp == null || !rsp.success || rsp.result == null)
            {
                text = dic["UpgradeCheckErr"] + (rsp?.errorMsg ?? rsp?.status);
            }
            else if (!rsp.result.hasNewVersion)
            {
                text = dic["CurrentVerNew"].ToString();
            }
            else
            {
                var ver = rsp.result.productionSoftwareVersionVO;
                // The description follows the current language setting, and each offered file's
                // URL is added on its own line.
                text = dic["UpgradeNewVer"] + ver?.version + Environment.NewLine
                    + (CommonPara.CurrentConf.Language == LanguageType.English ? ver?.upgradeEnDesc : ver?.upgradeCnDesc);
                foreach (var file in rsp.result.fileList ?? new List<ElleLin.FileInfo>())
                {
                    text += Environment.NewLine + file.url;
                }
            }
            MessageBox.Show(this, text);
        }
    }
}
