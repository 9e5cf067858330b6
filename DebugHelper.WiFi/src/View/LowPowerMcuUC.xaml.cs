/*
 * Hosts the low-power MCU page: the constructor attaches a view model from a ViewModelLocator, and
 * LoadControl passes it the names of the child serial-port, data-point, select-data, hex-send and
 * DP-exception controls, links those children through derived message IDs, configures the
 * exception control and then calls Register; UnLoadControl calls UnRegister.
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
    /// LowPowerMcuUC.xaml 的交互逻辑
    /// </summary>
    public partial class LowPowerMcuUC : UserControl
    {
        public LowPowerMcuUC()
        {
            InitializeComponent();
            DataContext = new ViewModelLocator().LowPowerMcu;
        }
        /// <summary>
        /// 载入控件
        /// </summary>
        public void LoadControl()
        {
            var dataContext = DataContext as LowPowerMcuViewModel;
            if (dataContext == null)
            {
                CommonPara.Log.Warn
                    (SingletonInfo.GetInstance().globalresdic["WiFiLowPowerMcu"] + "-载入MCU主控件时，无上下文数据");
                return;
            }
            dataContext.SerialPortName = WiFiMcuLowPowerSerialPortUC.Name;
            dataContext.ToMainShowMsgUCId = "WiFiLowPowerMCUShowMsg";
            dataContext.DataPointName = WiFiMcuLowPowerDataPointUC.Name;
            dataContext.SelectDataName = WiFiMcuLowPowerSelectData.Name;
            // The ID is derived from the control's own name, e.g. a name of
            // WiFiMcuLowPowerSelectData gives WiFiMcuLowPowerSelectDataMessageId.
            WiFiMcuLowPowerSelectData.MessageId = dataContext.SelectDataName + "MessageId";
            dataContext.HexSendUCName = WiFiLowPowerHexSendUC.Name;
            dataContext.DpExceptionName = WiFiLowPowerDpExceptionUC.Name;
            // The hex-send control's ID is the exception control's name followed by
            // MessengerCmd.SendDpExceptionToHexSend, so it changes if that control is renamed.
            WiFiLowPowerHexSendUC.DpExceptionMsgId =
                WiFiLowPowerDpExceptionUC.Name + MessengerCmd.SendDpExceptionToHexSend;
            //异常报文使用低功耗MCU规则
            WiFiLowPowerDpExceptionUC.SetDpTypeCmd(5, 8);
            WiFiLowPowerDpExceptionUC.SetPortVer(0);
            // Register runs last, after every name, ID and exception setting above is in place.
            dataContext.Register();
        }
        /// <summary>
        /// 卸载控件
        /// </summary>
        public void UnLoadControl()
        {
            (DataContext as LowPowerMcuViewModel)?.UnRegister();
        }
    }
}
