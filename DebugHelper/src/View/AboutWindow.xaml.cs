/*
 * Code-behind for the about dialog; its constructor only loads the window's markup.
 */
using System.Windows;

namespace DebugHelper.View
{
    /// <summary>
    /// 关于窗体（绑定Locator.About）；由主窗体收到OpenAboutPage时打开、CloseAbout时关闭
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
