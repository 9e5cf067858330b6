/*
 * Hosts the cloud page: the constructor attaches a view model from a ViewModelLocator,
 * LoadedControl gives it the child control names and a caller-supplied message ID and calls
 * Register, and UnloadedControl removes the model from Messenger.Default.
 */
using DebugHelper.Common.Help;
using DebugHelper.WiFi.ViewModel;
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.WiFi.View
{
    /// <summary>
    /// WiFiCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class WiFiCloudUC : UserControl
    {
        public WiFiCloudUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().Cloud;

        }
        /// <summary>
        /// 卸载控件
        /// </summary>
        public void UnloadedControl()
        {
            //销毁控件通过模型
            var model = DataContext as WiFiCloudViewModel;
            // Unregisters the model from Messenger.Default directly rather than through a
            // view-model method; a missing or other-typed DataContext is skipped.
            if (model != null) Messenger.Default.Unregister(model);
        }
        /// <summary>
        /// 载入控件
        /// </summary>
        /// <param name="mainShowName"></param>
        public void LoadedControl(string mainShowName)
        {
            var model = DataContext as WiFiCloudViewModel;
            model.SerialPortName = WiFiCloudSerialPortUC.Name;
            model.ToMainShowMsgUCId = mainShowName;
            model.DataPointName = WiFiCloudDataPointUC.Name;
            model.Register();
        }
    }
}
