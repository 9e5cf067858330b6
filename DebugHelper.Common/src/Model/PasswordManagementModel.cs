/*
 * Bindable model of password records reported under one message id. PasswordManagementModel holds
 * the id and a PwdInfo list that is created empty at construction. Each PasswordDetailModel pairs
 * display names with byte ids for the operation and member type. It also holds a password, index
 * bytes, a selection flag, an edit flag and a state chosen from a list. Only the string, bool and
 * combo-box members raise PropertyChanged; the byte and byte-array members are plain
 * auto-properties.
 */
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：PasswordManagementModel
    /// </summary>
    public class PasswordManagementModel : ObservableObject
    {
        /// <summary>
        /// Plain text id that nothing here parses or checks. It starts null.
        /// </summary>
        private string _reportMessageId;
        /// <summary>
        /// Id
        /// </summary>
        public string ReportMessageId
        {
            get
            {
                return _reportMessageId;
            }
            set
            {
                _reportMessageId = value;
                RaisePropertyChanged(() => this.ReportMessageId);
            }
        }

        /// <summary>
        /// 信息
        /// </summary>
        public ObservableCollection<PasswordDetailModel> PwdInfo
        {
            // PwdInfo is never null after construction unless set to null, but its setter raises
            // no PropertyChanged. Rows should be added to the existing collection, because
            // assigning a new one leaves bound views showing the old.
            get; set;
        } = new ObservableCollection<PasswordDetailModel>();
    }

    /// <summary>
    /// 功能类型：创建
    /// 功    能：PasswordDetailModel
    /// </summary>
    public class PasswordDetailModel : ObservableObject
    {
        private bool _isChecked;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return this._isChecked;
            }
            set
            {
                this._isChecked = value;
                RaisePropertyChanged(() => this.IsChecked);
            }
        }

        /// <summary>
        /// OperationName and OperationId are set separately, and nothing here keeps the name
        /// matching the id.
        /// </summary>
        private string _operationName;
        /// <summary>
        /// 操作名
        /// </summary>
        public string OperationName
        {
            get
            {
                return this._operationName;
            }
            set
            {
                this._operationName = value;
                RaisePropertyChanged(() => this.OperationName);
            }
        }

        /// <summary>
        /// 操作Id
        /// </summary>
        public byte OperationId
        {
            // A byte holds 0 to 255. Converting a wider int needs an explicit cast, which in
            // unchecked code keeps the low 8 bits, so 300 becomes 44.
            get; set;
        }

        /// <summary>
        /// This is the member's display text. The numeric id is MemberTypeId, which is set
        /// separately and raises no change event.
        /// </summary>
        private string _memberType;
        /// <summary>
        /// 成员名
        /// </summary>
        public string MemberType
        {
            get
            {
                return this._memberType;
            }
            set
            {
                this._memberType = value;
                RaisePropertyChanged(() => this.MemberType);
            }
        }


        /// <summary>
        /// 成员Id
        /// </summary>
        public byte MemberTypeId
        {
            get; set;
        }

        private string _password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                return this._password;
            }
            set
            {
                this._password = value;
                RaisePropertyChanged(() => this.Password);
            }
        }

        /// <summary>
        /// Stored flag only. Setting it changes no other member here.
        /// </summary>
        private bool _isCanChangePassword;
        /// <summary>
        /// 是否可修改密码
        /// </summary>
        public bool IsCanChangePassword
        {
            get
            {
                return this._isCanChangePassword;
            }
            set
            {
                this._isCanChangePassword = value;
                RaisePropertyChanged(() => this.IsCanChangePassword);
            }
        }

        /// <summary>
        /// Each row has its own state list, starting null, so rows can offer different choices.
        /// State need not be an item of it.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _stateList;
        /// <summary>
        /// 状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> StateList
        {
            get
            {
                return this._stateList;
            }
            set
            {
                this._stateList = value;
                RaisePropertyChanged(() => this.StateList);
            }
        }

        private ComboBoxInfoModel<int> _state;
        /// <summary>
        /// 状态列表
        /// </summary>
        public ComboBoxInfoModel<int> State
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
                RaisePropertyChanged(() => this.State);
            }
        }

        /// <summary>
        /// 密码索引
        /// </summary>
        public byte[] PasswordNo
        {
            // Byte array with no enforced length and no change notification. It starts null.
            get; set;
        }
    }
}
