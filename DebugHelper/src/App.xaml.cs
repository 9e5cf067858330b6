/*
 * Starts the WPF application by running the base start-up and then creating and showing the main
 * window.
 */
using System.Windows;
using DebugHelper.View;

namespace DebugHelper
{
    /// <summary>
    /// 程序入口：加载资源（ViewModelLocator）后打开主窗体
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
