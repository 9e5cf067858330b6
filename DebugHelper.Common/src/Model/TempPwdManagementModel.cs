/*
 * Row model for temporary-password management, built on MvvmLight's ObservableObject. It carries a
 * selection flag, TuyaNO, server and ClockfactoryNO numbers, and start and end strings. It also
 * holds a one-time flag kept both as display text and as an int id, the passcode, an operation
 * name and id, and a state picked from StateList. Most setters raise PropertyChanged on every
 * assignment, while IsDisposableId and OperationId raise nothing. The layout mirrors
 * RoomCardManagementModel, including the StatrTimeStr and EndTimeStr property names.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 临时密码管理
    /// </summary>
    public class TempPwdManagementModel : ObservableObject
    {
        private bool _isChecked;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            // Notifies on every assignment, even when the value is unchanged.
            set { _isChecked = value; RaisePropertyChanged(() => IsChecked); }
        }

        private string _tuyaNO;

        /// <summary>
        /// 密码编号
        /// </summary>
        public string TuyaNO
        {
            get { return _tuyaNO; }
            set { _tuyaNO = value; RaisePropertyChanged(() => TuyaNO); }
        }

        private string _serverNO;

        /// <summary>
        /// 服务器编号
        /// </summary>
        public string ServerNO
        {
            get { return _serverNO; }
            set { _serverNO = value; RaisePropertyChanged(() => ServerNO); }
        }

        private string _clockfactoryNO;

        /// <summary>
        /// 钟点工编号
        /// </summary>
        public string ClockfactoryNO
        {
            get { return _clockfactoryNO; }
            set { _clockfactoryNO = value; RaisePropertyChanged(() => ClockfactoryNO); }
        }

        /// <summary>
        /// The backing fields _startingtime and _terminaltime are named differently from their
        /// properties StatrTimeStr and EndTimeStr, so search by property name when tracing
        /// bindings.
        /// </summary>
        private string _startingtime;

        /// <summary>
        /// 生效时间
        /// </summary>
        public string StatrTimeStr
        {
            get { return _startingtime; }
            set { _startingtime = value; RaisePropertyChanged(() => StatrTimeStr); }
        }

        private string _terminaltime;

        /// <summary>
        /// 失效时间
        /// </summary>
        public string EndTimeStr
        {
            get { return _terminaltime; }
            set { _terminaltime = value; RaisePropertyChanged(() => EndTimeStr); }
        }

        /// <summary>
        /// The display text for the one-time flag and IsDisposableId are stored separately; setting
        /// one does not update the other.
        /// </summary>
        private string _isDisposableShow;

        /// <summary>
        /// 一次性标志
        /// </summary>
        public string IsDisposableShow
        {
            get { return _isDisposableShow; }
            set { _isDisposableShow = value; RaisePropertyChanged(() => IsDisposableShow); }
        }

        /// <summary>
        /// Starts at -1 rather than the int default of 0.
        /// </summary>
        private int _isDisposableId = -1;

        /// <summary>
        /// 一次性标志Id
        /// </summary>
        public int IsDisposableId
        {
            get { return _isDisposableId; }
            // Assigns only on change and raises no PropertyChanged, so views bound to
            // IsDisposableId are not refreshed.
            set { if (_isDisposableId != value) { _isDisposableId = value; } }
        }

        private string _passcode;

        /// <summary>
        /// 临时密码
        /// </summary>
        public string Passcode
        {
            get { return _passcode; }
            set { _passcode = value; RaisePropertyChanged(() => Passcode); }
        }

        private string _operationName;

        /// <summary>
        /// 操作名称
        /// </summary>
        public string OperationName
        {
            get { return _operationName; }
            set { _operationName = value; RaisePropertyChanged(() => OperationName); }
        }

        /// <summary>
        /// 操作ID
        /// </summary>
        public byte OperationId { get; set; }

        private ObservableCollection<ComboBoxInfoModel<int>> _stateList;

        /// <summary>
        /// 状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> StateList
        {
            get { return _stateList; }
            // Replacing the collection notifies bindings; item changes notify through the
            // ObservableCollection itself.
            set { _stateList = value; RaisePropertyChanged(() => StateList); }
        }

        private ComboBoxInfoModel<int> _state;

        /// <summary>
        /// 状态
        /// </summary>
        public ComboBoxInfoModel<int> State
        {
            get { return _state; }
            // State is not checked against StateList, so replacing StateList leaves State
            // referring to an entry of the old list.
            set { _state = value; RaisePropertyChanged(() => State); }
        }
    }
}
