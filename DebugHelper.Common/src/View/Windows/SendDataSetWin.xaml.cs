/*
 * Window that binds a new SendDataSetViewModel and closes itself when a string message arrives on
 * the "SendDataSetModelClose" token.
 */
using System.Windows;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Windows
{
    /// <summary>
    /// 发送设置窗口：保存或取消后，视图模型发出关闭消息
    /// </summary>
    public partial class SendDataSetWin : Window
    {
        public SendDataSetWin()
        {
            InitializeComponent();
            DataContext = new SendDataSetViewModel();
            Messenger.Default.Register<string>(this, "SendDataSetModelClose", msg => Close());
            // Unregistering on Closed stops later close messages from reaching the closed window.
            Closed += (s, e) => Messenger.Default.Unregister(this);
        }
    }
}
