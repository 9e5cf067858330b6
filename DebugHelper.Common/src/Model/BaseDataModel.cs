/*
 * Base class for the debug pages' data models; it raises change notifications through MvvmLight's
 * ObservableObject so bound controls refresh. Every property follows one pattern: it stores the
 * backing field and then raises PropertyChanged through an expression that names the property. It
 * raises the event even when the new value equals the old one. Derived models add their own
 * bindable fields on top of this product, file and button state.
 */
using GalaSoft.MvvmLight;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 各调试页面数据模型的基类：产品信息、DP点文件和开始、功能按钮的状态
    /// </summary>
    public class BaseDataModel : ObservableObject
    {
        private string _pid;
        /// <summary>
        /// 产品ID（来自DP点文件）
        /// </summary>
        public string Pid
        {
            get { return _pid; }
            // The lambda form lets the compiler check the property name; the notification fires on
            // every set, including a set to the same value.
            set { _pid = value; RaisePropertyChanged(() => Pid); }
        }

        private string _proVer;
        /// <summary>
        /// 产品（MCU）版本，如1.0.0
        /// </summary>
        public string ProVer
        {
            get { return _proVer; }
            set { _proVer = value; RaisePropertyChanged(() => ProVer); }
        }

        private string _proUpagdeVer;
        /// <summary>
        /// 升级后的产品版本
        /// </summary>
        public string ProUpagdeVer
        {
            get { return _proUpagdeVer; }
            set { _proUpagdeVer = value; RaisePropertyChanged(() => ProUpagdeVer); }
        }

        private string _version;
        /// <summary>
        /// 协议版本
        /// </summary>
        public string Version
        {
            get { return _version; }
            set { _version = value; RaisePropertyChanged(() => Version); }
        }

        /// <summary>
        /// The initial caption is the literal "Start", not a language resource lookup.
        /// </summary>
        private string _mainBtnName = "Start";
        /// <summary>
        /// 开始按钮的文字：Start或Stop
        /// </summary>
        public string MainBtnName
        {
            get { return _mainBtnName; }
            set { _mainBtnName = value; RaisePropertyChanged(() => MainBtnName); }
        }

        private string _dataPointPath;
        /// <summary>
        /// 导入的DP点文件路径
        /// </summary>
        public string DataPointPath
        {
            get { return _dataPointPath; }
            set { _dataPointPath = value; RaisePropertyChanged(() => DataPointPath); }
        }

        private string _otaUpgradeFilePath;
        /// <summary>
        /// OTA升级文件路径
        /// </summary>
        public string OtaUpgradeFilePath
        {
            get { return _otaUpgradeFilePath; }
            set { _otaUpgradeFilePath = value; RaisePropertyChanged(() => OtaUpgradeFilePath); }
        }

        /// <summary>
        /// Defaults to false, so the start button stays disabled until a page sets this.
        /// </summary>
        private bool _isCanStart;
        /// <summary>
        /// 开始按钮是否可用（串口已打开且已导入DP点文件）
        /// </summary>
        public bool IsCanStart
        {
            get { return _isCanStart; }
            set { _isCanStart = value; RaisePropertyChanged(() => IsCanStart); }
        }

        /// <summary>
        /// Also defaults to false; functional buttons stay disabled until a page enables them.
        /// </summary>
        private bool _isCanFunc;
        /// <summary>
        /// 功能按钮是否可用（已开始并收到产品信息）
        /// </summary>
        public bool IsCanFunc
        {
            get { return _isCanFunc; }
            set { _isCanFunc = value; RaisePropertyChanged(() => IsCanFunc); }
        }

        private bool _isShowTest;
        /// <summary>
        /// 是否显示测试功能（发送设置中的测试功能开关）
        /// </summary>
        public bool IsShowTest
        {
            get { return _isShowTest; }
            set { _isShowTest = value; RaisePropertyChanged(() => IsShowTest); }
        }
    }
}
