/*
 * Holds the password entries shown for password management, turns entries received on a messenger
 * token into localized rows and sends the checked ones out for reporting. RegisterInit subscribes
 * InitPwdInfo to the given token. A known entry is updated in place, while a new one is prepared
 * and passed to InitDataHandler. A language change refreshes the names and state options of every
 * row in PwdModel.PwdInfo, keeping each row's selected state by position.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.Common.ViewModel
{
    public class PasswordManagementViewModel :ViewModelBase
    {
        public delegate void InitDataDelegate(PasswordDetailModel model);
        /// <summary>
        /// Callback that receives each new entry from InitPwdInfo. This class does not add the
        /// entry to PwdModel.PwdInfo itself.
        /// </summary>
        public InitDataDelegate InitDataHandler;

        PasswordManagementModel pwdModel;
        public PasswordManagementModel PwdModel
        {
            get => pwdModel;
            set
            {
                pwdModel = value;
                RaisePropertyChanged(() => PwdModel);
            }
        }
        /// <summary>
        /// Maps state keys 0 to 4 to resource keys. SetState translates them when it builds a row's
        /// state list.
        /// </summary>
        Dictionary<int, string> stateDec;

        public PasswordManagementViewModel() 
        {
            PwdModel = new PasswordManagementModel();
            Messenger.Default.Register<DebugHelper.Common.Enum.LanguageType>(this,MessengerCmd.ChangeLanguage, (msg) => ChangeLanguage(msg));
            stateDec = new Dictionary<int, string>();
            stateDec.Add(0, "Fail");
            stateDec.Add(1, "Success");
            stateDec.Add(2, "PasswordRepetition");
            stateDec.Add(3, "ParameterError");
            stateDec.Add(4, "Other");
        }

        public void RegisterInit(string initId) 
        {
            Messenger.Default.Register<PasswordDetailModel>(this, initId, (msg) => InitPwdInfo(msg));
        }

        private RelayCommand _reportCommand;

        public RelayCommand ReportCommand
        {
            get
            {
                if (_reportCommand == null)
                {
                    return new RelayCommand(ReportPwd);
                }
                return _reportCommand;
            }
            set
            {
                _reportCommand = value;
            }
        }

        private void InitPwdInfo(PasswordDetailModel model) {
            // An entry counts as known when both OperationId and MemberTypeId match an existing
            // row.
            var old = PwdModel.PwdInfo.Cast<PasswordDetailModel>().ToList().Find(p => model.OperationId == p.OperationId && model.MemberTypeId == p.MemberTypeId);
            if (old != null) {
                old.OperationName = GetOperationName(old.OperationId);
                old.MemberType = GetMemberTypeName(old.MemberTypeId);
                // Only the password is taken from the incoming model; the existing row's state and
                // check mark stay as they were.
                old.Password = model.Password;
            }
            else
            {
                // Only rows with OperationId 1 can change their password.
                model.IsCanChangePassword = model.OperationId == 1 ? true : false;
                model.OperationName = GetOperationName(model.OperationId);
                model.MemberType = GetMemberTypeName(model.MemberTypeId);
                model.StateList = new ObservableCollection<ComboBoxInfoModel<int>>();
                SetState(model.StateList);
                // A new row starts at the first state entry built by SetState.
                model.State = model.StateList[0];
                // With no handler attached, the prepared entry is dropped.
                if (InitDataHandler != null)
                {
                    InitDataHandler(model);
                }
            }

        }

        void ChangeLanguage(DebugHelper.Common.Enum.LanguageType type)
        {
            int index = 0;
            PwdModel.PwdInfo.Cast<PasswordDetailModel>().ToList().ForEach(p => {
                p.OperationName = GetOperationName(p.OperationId);
                p.MemberType = GetMemberTypeName(p.MemberTypeId);
                // The selected state is remembered by position, because SetState creates new
                // objects and the old State reference would not be in the rebuilt list.
                index = p.StateList.Cast<ComboBoxInfoModel<int>>().ToList().IndexOf(p.State);
                p.StateList.Clear();
                SetState(p.StateList);
                p.State = p.StateList[index];
            });
            
        }

        private string GetOperationName(byte id) {
            if (id == 1)
            {
                return SingletonInfo.GetInstance().globalresdic["Modify"].ToString();
            }
            else if (id == 2)
            {
                return SingletonInfo.GetInstance().globalresdic["Freeze"].ToString();
            }
            else if (id == 3)
            {
                return SingletonInfo.GetInstance().globalresdic["Unfreeze"].ToString();
            }
            else if (id == 4)
            {
                return SingletonInfo.GetInstance().globalresdic["Reset"].ToString();
            }
            else {
                return SingletonInfo.GetInstance().globalresdic["UnknownState"].ToString();
            }
        }

        private string GetMemberTypeName(byte id) {
            if (id == 1)
            {
                return SingletonInfo.GetInstance().globalresdic["Administrator"].ToString();
            }
            else if (id == 2)
            {
                return SingletonInfo.GetInstance().globalresdic["Housekeeper"].ToString();
            }
            else
            {
                // Any id other than 1 or 2 is treated as a tenant numbered from id minus 9. For
                // example, id 10 shows the Tenant text followed by 1, and id 12 shows it followed
                // by 3.
                return SingletonInfo.GetInstance().globalresdic["Tenant"].ToString() + (id - 9);
            }
        }

        private void SetState(ObservableCollection<ComboBoxInfoModel<int>> list) {
            foreach (KeyValuePair<int,string> item in stateDec)
            {
                ComboBoxInfoModel<int> model = new ComboBoxInfoModel<int>();
                model.Key = item.Key;
                model.DisplayName = SingletonInfo.GetInstance().globalresdic[item.Value].ToString();
                list.Add(model);
            }
        }

        private void ReportPwd()
        {
            // Nothing is sent when there are no rows. If there are rows but none is checked, an
            // empty list is still sent.
            if (PwdModel.PwdInfo.Count <= 0)
            {
                return;
            }
            List<PasswordDetailModel> list = new List<PasswordDetailModel>();
            PwdModel.PwdInfo.Cast<PasswordDetailModel>().ToList().ForEach(p =>
            {
                if (p.IsChecked)
                {
                    list.Add(p);
                }
            });
            // The list holds the row objects themselves and goes out with ReportMessageId as the
            // token.
            Messenger.Default.Send<List<PasswordDetailModel>>(list,PwdModel.ReportMessageId);
        }
    }
}
