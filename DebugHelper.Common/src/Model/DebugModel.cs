/*
 * Bindable state for a debug panel: an exception-simulation sub-model, two command text boxes, a
 * send switch for each, and two change flags. Each setter stores its value and raises
 * PropertyChanged only for its own property, so no field here changes another.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Dynamic;
using System.Windows;
using System.Xml.Serialization;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：DebugModel
    /// </summary>
    public class DebugModel : ObservableObject
    {
        /// <summary>
        /// 功能：异常模拟
        /// </summary>
        private ExceptionModel _exceptionModel;

        /// <summary>
        /// 功能：异常模拟
        /// </summary>
        public ExceptionModel exceptionModel
        {
            get
            {
                return _exceptionModel;
            }
            // exceptionModel starts null, so bindings into its members show nothing until an
            // instance is assigned. Replacing the instance notifies only this property, so
            // bindings re-read the sub-model as a whole.
            set
            {
                _exceptionModel = value;
                RaisePropertyChanged(() => this.exceptionModel);
            }
        }

        /// <summary>
        /// txtCmdFirst and txtCmdSecond start null, and every bool switch below starts false.
        /// </summary>
        private string _txtCmdFirst;

        public string txtCmdFirst
        {
            get
            {
                return this._txtCmdFirst;
            }
            set
            {
                this._txtCmdFirst = value;
                RaisePropertyChanged(() => this.txtCmdFirst);
            }
        }

        private string _txtCmdSecond;

        /// <summary>
        /// 文本框内容
        /// </summary>
        public string txtCmdSecond
        {
            get
            {
                return this._txtCmdSecond;
            }
            set
            {
                this._txtCmdSecond = value;
                RaisePropertyChanged(() => this.txtCmdSecond);
            }
        }

        /// <summary>
        /// sendFirst goes with txtCmdFirst by name only. No setter here reads the other field.
        /// </summary>
        private bool _sendFirst;

        /// <summary>
        /// 第一个发送开关
        /// </summary>
        public bool sendFirst
        {
            get
            {
                return _sendFirst;
            }
            set
            {
                _sendFirst = value;
                RaisePropertyChanged(() => this.sendFirst);
            }
        }

        private bool _sendSecond;

        /// <summary>
        /// 第二个发送开关
        /// </summary>
        public bool sendSecond
        {
            get
            {
                return _sendSecond;
            }
            set
            {
                _sendSecond = value;
                RaisePropertyChanged(() => this.sendSecond);
            }
        }

        /// <summary>
        /// changeFirst and changeSecond are independent flags. Setting one does not clear the
        /// other.
        /// </summary>
        private bool _changeFirst;

        /// <summary>
        /// 第一次切换
        /// </summary>
        public bool changeFirst
        {
            get
            {
                return _changeFirst;
            }
            set
            {
                _changeFirst = value;
                RaisePropertyChanged(() => this.changeFirst);
            }
        }

        private bool _changeSecond;

        /// <summary>
        /// 第二次切换
        /// </summary>
        public bool changeSecond
        {
            get
            {
                return _changeSecond;
            }
            set
            {
                _changeSecond = value;
                RaisePropertyChanged(() => this.changeSecond);
            }
        }
    }
}
