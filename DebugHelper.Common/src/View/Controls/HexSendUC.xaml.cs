/*
 * Code-behind that creates its own HexSendViewModel as the data context and, on the first Loaded
 * event only, gives that view model the control's Name as its token and registers it with
 * DpExceptionMsgId.
 */
using System.Windows;
using System.Windows.Controls;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Common.View.Controls
{
    /// <summary>
    /// HexSendUC.xaml 的交互逻辑
    /// </summary>
    public partial class HexSendUC : UserControl
    {
        private bool isFirst = true;
        private HexSendViewModel hexsendVM;
        /// <summary>
        /// Dp断电异常事件上报：Id
        /// </summary>
        public string DpExceptionMsgId;

        public HexSendUC()
        {
            InitializeComponent();
            hexsendVM = new HexSendViewModel();
            DataContext = hexsendVM;
        }


        private void HexSendUC_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (isFirst)
            {
                hexsendVM.TokenName = Name;
                // DpExceptionMsgId is read only here, once, so it must be assigned before the
                // control first loads; later changes are never passed on.
                hexsendVM.Register(DpExceptionMsgId);
                isFirst = false;
            }
        }

        private void Register()
        {

        }
    }
}
