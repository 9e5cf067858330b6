/*
 * Hosts the low-power cloud page: the constructor attaches a view model from a ViewModelLocator,
 * LoadControl hands it the names of the child serial-port, data-point and data-point-list controls
 * plus a fixed message ID and then calls Register, and UnLoadControl calls UnRegister.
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
    /// LowPowerCloudUC.xaml 的交互逻辑
    /// </summary>
    public partial class LowPowerCloudUC : UserControl
    {
        public LowPowerCloudUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().LowPowerCloud;
        }
        /// <summary>
        /// 载入控件
        /// </summary>
        public void LoadControl()
        {
            // When DataContext is not a LowPowerCloudViewModel, nothing is wired and only a
            // warning is logged.
            var dataContext = DataContext as LowPowerCloudViewModel;
            if (dataContext == null)
            {
                CommonPara.Log.Warn
                   (SingletonInfo.GetInstance().globalresdic["WiFiLowPowerCloud"]+"-载入云主控件时，无上下文数据");
                return;
            }
            // All names and the ID are set before Register is called, so the view model already
            // holds them when it registers.
            dataContext.SerialPortName = WiFiCloudLowPowerSerialPortUC.Name;
            // A fixed ID, whereas the cloud control's LoadedControl takes its ID from the caller.
            dataContext.ToMainShowMsgUCId = "WiFiLowPowerCloudShowMsg";
            dataContext.DataPointName = WiFiCloudLowPowerDataPointUC.Name;
            dataContext.DataModel.DataPointListControlName = WiFiCloudLowPowerDataPointListUC.Name;
            dataContext.Register();

        }
        /// <summary>
        /// 卸载控件
        /// </summary>
        public void UnLoadControl()
        {
            (DataContext as LowPowerCloudViewModel)?.UnRegister();
        }
    }
}
