/*
 * Holds the two values the main window binds to, the help-site URL and the display name of the
 * current protocol, and raises change notifications when either is set.
 */
using GalaSoft.MvvmLight;

namespace DebugHelper.Model
{
    /// <summary>
    /// 主窗体对应的model
    /// </summary>
    public class MainWindowModel : ObservableObject
    {
        private string _iotUrl;
        /// <summary>
        /// iot帮助文档
        /// </summary>
        public string IotUrl
        {
            get { return _iotUrl; }
            set
            {
                _iotUrl = value;
                // The lambda form names the property through an expression, so renaming IotUrl
                // keeps the notification in step.
                RaisePropertyChanged(() => IotUrl);
            }
        }
        private string _currentProtocol;
        /// <summary>
        /// 当前协议
        /// </summary>
        public string CurrentProtocol
        {
            get { return _currentProtocol; }
            set
            {
                _currentProtocol = value;
                RaisePropertyChanged(() => CurrentProtocol);
            }
        }
    }
}
