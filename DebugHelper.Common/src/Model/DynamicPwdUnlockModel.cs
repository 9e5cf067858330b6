/*
 * Models unlocking with a dynamic password: a list of administrators, each with a check flag, a
 * name and a password, plus the password the user types and a message text. AdminList is created
 * empty with the object and has a plain setter that raises no notification, so replacing the list
 * after binding leaves the view on the old one. The items report their own changes, and every
 * other property raises PropertyChanged on each assignment.
 */
namespace DebugHelper.Common.Model
{
    using GalaSoft.MvvmLight;
    using System.Collections.ObjectModel;

    /// <summary>
    /// 动态密码解锁显示Model
    /// </summary>
    public class DynamicPwdUnlockModel : ObservableObject
    {
        /// <summary>
        /// 管理员列表
        /// </summary>
        public ObservableCollection<AdminPwdModel> AdminList { get; set; } = new ObservableCollection<AdminPwdModel>();
        /// <summary>
        /// 输入的动态密码
        /// </summary>
        private string _inputDynamicPassword;

        /// <summary>
        /// 输入的动态密码
        /// </summary>
        public string InputDynamicPassword
        {
            // Null until typed or assigned; no length or digit check is made here.
            get { return _inputDynamicPassword; }
            set
            {
                _inputDynamicPassword = value;
                RaisePropertyChanged(() => InputDynamicPassword);
            }
        }
        /// <summary>
        /// 管理员密码消息
        /// </summary>
        private string _messageCmd;

        /// <summary>
        /// 管理员密码消息
        /// </summary>
        public string MessageCmd
        {
            // Plain text that the view shows; this setter does not build it from the admin list.
            get { return _messageCmd; }
            set
            {
                _messageCmd = value;
                RaisePropertyChanged(() => MessageCmd);
            }
        }
    }

    /// <summary>
    /// 管理员密码Model
    /// </summary>
    public class AdminPwdModel : ObservableObject
    {
        /// <summary>
        /// 选择框是否选中
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// 选择框是否选中
        /// </summary>
        public bool IsChecked
        {
            // Each admin's flag is independent, so several admins can be checked at once; nothing
            // here limits the choice to one.
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
        /// <summary>
        /// 管理员名称
        /// </summary>
        private string _adminName;

        /// <summary>
        /// 管理员名称
        /// </summary>
        public string AdminName
        {
            get { return _adminName; }
            set
            {
                _adminName = value;
                RaisePropertyChanged(() => AdminName);
            }
        }
        /// <summary>
        /// 管理员密码
        /// </summary>
        private string _password;

        /// <summary>
        /// 管理员密码
        /// </summary>
        public string Password
        {
            // Stored as plain text on the model, apart from InputDynamicPassword; no comparison
            // between the two is made here.
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }
    }

}
