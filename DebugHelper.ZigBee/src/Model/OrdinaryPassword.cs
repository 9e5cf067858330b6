/*
 * Holds one ordinary password entry, an ID and the password, both as strings, and notifies bound
 * views through ObservableObject whenever either is set.
 */
using GalaSoft.MvvmLight;
namespace DebugHelper.ZigBee.Model
{

    /// <summary>
    /// 常规密码
    /// </summary>
    public class OrdinaryPassword:ObservableObject
    {
        private string _id;
        /// <summary>
        /// 序号
        /// </summary>
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged(() => ID);
            }
        }
        private string _password;
        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                // Setting the same value again still raises the notification, because the setter
                // does not compare the old and new values.
                RaisePropertyChanged(() => Password); 
            }
        }
    }
}
