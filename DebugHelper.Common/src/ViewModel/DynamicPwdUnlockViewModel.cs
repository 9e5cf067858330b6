/*
 * Gathers a dynamic password and the checked administrator passwords from UnlockModel, validates
 * them and broadcasts a snapshot over the MVVM Light messenger. Both commands run
 * SendDynamicPassword. The unlock path checks only that a password exists, while the check path
 * also requires an 8-byte password and administrator passwords of equal length. Errors go out as
 * localized text on MessengerCmd.SendCommonMessageShow, and the validated snapshot is sent with
 * UnlockModel.MessageCmd as the token, so that token must be set first.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace DebugHelper.Common.ViewModel
{
    public class DynamicPwdUnlockViewModel : ViewModelBase
    {
        DynamicPwdUnlockModel unlockModel;
        public DynamicPwdUnlockModel UnlockModel
        {
            get => unlockModel;
            set
            {
                unlockModel = value;
                RaisePropertyChanged(() => UnlockModel);
            }
        }
       
        public DynamicPwdUnlockViewModel() 
        {
            UnlockModel = new DynamicPwdUnlockModel();
        }
        private RelayCommand _dynamicPasswordUnlockCommand;

        public RelayCommand DynamicPasswordUnlockCommand
        {
            get
            {
                // Until a command is assigned through the setter, every get returns a new
                // RelayCommand bound to OpenDoor.
                if (_dynamicPasswordUnlockCommand == null)
                {
                    return new RelayCommand(OpenDoor);
                }
                return _dynamicPasswordUnlockCommand;
            }
            set
            {
                _dynamicPasswordUnlockCommand = value;
            }
        }

        private RelayCommand _checkPwdCommand;

        public RelayCommand CheckPwdCommand
        {
            get
            {
                if (_checkPwdCommand == null)
                {
                    return new RelayCommand(CheckPwd);
                }
                return _checkPwdCommand;
            }
            set
            {
                _checkPwdCommand = value;
            }
        }

        private void OpenDoor()
        {
            SendDynamicPassword(false);
        }

        private void CheckPwd()
        {
            SendDynamicPassword(true);
        }

        private void SendDynamicPassword(bool isCheckLen)
        {
            // With no MessageCmd token there is no receiver to address, so the call ends without
            // sending any message.
            if (string.IsNullOrEmpty(UnlockModel.MessageCmd))
            {
                return;
            }
            if (string.IsNullOrEmpty(UnlockModel.InputDynamicPassword))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["DynamicPwdNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The length is counted in bytes of Encoding.Default, not in characters, so a
            // multi-byte character counts more than once.
            if (isCheckLen && Encoding.Default.GetBytes(UnlockModel.InputDynamicPassword).Length != 8)
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["DynamicPwdLenErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The new model receives only the password and the filtered list, so receivers get a
            // separate collection rather than UnlockModel.AdminList itself.
            DynamicPwdUnlockModel unlockModel = new DynamicPwdUnlockModel();
            unlockModel.InputDynamicPassword = UnlockModel.InputDynamicPassword;
            // Keeps entries that are checked and have a non-empty password. For example, three
            // checked entries where one has an empty password leave two.
            unlockModel.AdminList = new ObservableCollection<AdminPwdModel>(UnlockModel.AdminList.Cast<AdminPwdModel>().ToList().FindAll(p => p.IsChecked && !string.IsNullOrEmpty(p.Password)));
            if (unlockModel.AdminList?.Count > 0 && isCheckLen)
            {
                foreach (var item in unlockModel.AdminList)
                {
                    // Compares every pair, so the list is rejected as soon as any two kept
                    // passwords differ in length, e.g. one of 6 characters and one of 8.
                    foreach (var item1 in unlockModel.AdminList)
                    {
                        if (item.Password.Length != item1.Password.Length)
                        {
                            Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["AdminPwdLenErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                            return;
                        }
                    }
                }
            }
            Messenger.Default.Send<DynamicPwdUnlockModel>(unlockModel, UnlockModel.MessageCmd);
        }
    }
}
