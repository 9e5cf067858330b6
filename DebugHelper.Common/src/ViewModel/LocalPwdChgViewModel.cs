/*
 * Drives two linked selectors for a local password change: a member type list and an operation
 * list that depends on the chosen member type. operationTypeDic maps member type keys 1, 2 and 3
 * to their allowed operations, and each operation's DisplayName is a resource key that is
 * translated when the operation list is built. Rebuilding either list keeps the previous selection
 * by key where possible. A language change rebuilds both lists, and ChangePwd sends PwdInfo with
 * ControlName as the messenger token.
 */
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.ViewModel {
    public class LocalPwdChgViewModel : ViewModelBase {
        /// <summary>
        /// Set while ChangeLanguage rebuilds the lists, so that ChangeRemberType ignores selection
        /// changes during that rebuild.
        /// </summary>
        bool isLanguageChanging;
        LocalPwdChgModel pwdInfo;
        public LocalPwdChgModel PwdInfo {
            get => pwdInfo;
            set {
                pwdInfo = value;
                RaisePropertyChanged(() => pwdInfo);
            }
        }
        /// <summary>
        /// Maps a member type key to its operation choices. It is filled once in the constructor
        /// and only read afterwards.
        /// </summary>
        Dictionary<int, List<ComboBoxInfoModel<int>>> operationTypeDic = new Dictionary<int, List<ComboBoxInfoModel<int>>>();
        /// <summary>
        /// Messenger token used by ChangePwd; it starts empty.
        /// </summary>
        public string ControlName = "";

        public LocalPwdChgViewModel()
        {
            PwdInfo = new LocalPwdChgModel();
            InitOperationTypeDic();
            InitMemberType();

            // A language change message rebuilds the selectors with the new resource texts.
            Messenger.Default.Register<DebugHelper.Common.Enum.LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });
        }

        private void InitOperationTypeDic()
        {
            List<ComboBoxInfoModel<int>> adminlist = new List<ComboBoxInfoModel<int>>();
            // DisplayName here is a resource key, not shown text. InitOperationType looks it up in
            // globalresdic each time it builds the list.
            adminlist.Add(new ComboBoxInfoModel<int>() { Key = 3, DisplayName = "Modify" });
            operationTypeDic.Add(1, adminlist);
            List<ComboBoxInfoModel<int>> operateManagerList = new List<ComboBoxInfoModel<int>>();
            operateManagerList.Add(new ComboBoxInfoModel<int>() { Key = 3, DisplayName = "Modify" });
            operateManagerList.Add(new ComboBoxInfoModel<int>() { Key = 4, DisplayName = "Freeze" });
            operateManagerList.Add(new ComboBoxInfoModel<int>() { Key = 5, DisplayName = "Unfreeze" });
            operateManagerList.Add(new ComboBoxInfoModel<int>() { Key = 7, DisplayName = "Reset" });
            operationTypeDic.Add(2, operateManagerList);
            List<ComboBoxInfoModel<int>> userManagerList = new List<ComboBoxInfoModel<int>>();
            userManagerList.Add(new ComboBoxInfoModel<int>() { Key = 1, DisplayName = "AddNew" });
            userManagerList.Add(new ComboBoxInfoModel<int>() { Key = 2, DisplayName = "Del" });
            userManagerList.Add(new ComboBoxInfoModel<int>() { Key = 3, DisplayName = "Modify" });
            userManagerList.Add(new ComboBoxInfoModel<int>() { Key = 6, DisplayName = "Clear" });
            operationTypeDic.Add(3, userManagerList);

        }

        private void InitMemberType() {
            // Remembers the current member type key so the rebuilt list can reselect it; -1 means
            // nothing was selected.
            int index = -1;
            if (PwdInfo.MemberTypeList == null) {
                PwdInfo.MemberTypeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            if (PwdInfo.MemberType != null) {
                index = PwdInfo.MemberType.Key;
            }
            PwdInfo.MemberTypeList.Clear();
            PwdInfo.MemberType = null;
            ComboBoxInfoModel<int> admin = new ComboBoxInfoModel<int> { Key = 1, DisplayName = SingletonInfo.GetInstance().globalresdic["Administrator"].ToString() };
            PwdInfo.MemberTypeList.Add(admin);
            ComboBoxInfoModel<int> master = new ComboBoxInfoModel<int> { Key = 2, DisplayName = SingletonInfo.GetInstance().globalresdic["Housekeeper"].ToString() };
            PwdInfo.MemberTypeList.Add(master);
            ComboBoxInfoModel<int> user = new ComboBoxInfoModel<int> { Key = 3, DisplayName = SingletonInfo.GetInstance().globalresdic["Tenant"].ToString() };
            PwdInfo.MemberTypeList.Add(user);
            // Only keys 2 and 3 are restored explicitly. Anything else, including having no
            // previous selection, falls back to Administrator.
            if (index == 2) {
                PwdInfo.MemberType = master;
            }
            else if (index == 3) {
                PwdInfo.MemberType = user;
            }
            else {
                PwdInfo.MemberType = admin;
            }
            // The operation list always follows the member type, so it is rebuilt here too.
            InitOperationType(PwdInfo.MemberType.Key);
        }

        private void InitOperationType(int key) {
            int index = -1;
            if (PwdInfo.OperationTypeList == null)
            {
                PwdInfo.OperationTypeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            if (PwdInfo.OperationType != null)
            {
                index = PwdInfo.OperationType.Key;
            }
            PwdInfo.OperationTypeList.Clear();
            PwdInfo.OperationType = null;
            // Only the entry whose key matches is used, and the loop breaks after it. A key with
            // no entry leaves the list empty and OperationType null.
            foreach (KeyValuePair<int, List<ComboBoxInfoModel<int>>> item in operationTypeDic)
            {
                if (item.Key == key)
                {
                    item.Value.ForEach(p =>
                    {
                        ComboBoxInfoModel<int> info = new ComboBoxInfoModel<int> { Key = p.Key, DisplayName = SingletonInfo.GetInstance().globalresdic[p.DisplayName].ToString() };
                        // Keeps the previous operation when the new list has the same key. For
                        // example, Modify (3) survives a switch from Housekeeper to Tenant, but
                        // Freeze (4) does not, so Tenant falls back to its first entry, AddNew.
                        if (info.Key == index)
                        {
                            PwdInfo.OperationType = info;
                        }
                        PwdInfo.OperationTypeList.Add(info);
                    });
                    if (PwdInfo.OperationType == null && PwdInfo.OperationTypeList.Count > 0) 
                    {
                        PwdInfo.OperationType = PwdInfo.OperationTypeList[0];
                    }
                    break;
                }
            }
        }

        private void ChangeLanguage(DebugHelper.Common.Enum.LanguageType type) {
            isLanguageChanging = true;
            InitMemberType();
            isLanguageChanging = false;
        }

        private RelayCommand _pwdChangeCommond;

        /// <summary>
        /// Until a command is assigned through the setter, each get returns a new RelayCommand
        /// bound to ChangePwd.
        /// </summary>
        public RelayCommand PwdChangeCommond
        {
            get
            {
                if (_pwdChangeCommond == null)
                {
                    return new RelayCommand(ChangePwd);
                }
                return _pwdChangeCommond;
            }
            set
            {
                _pwdChangeCommond = value;
            }
        }

        private RelayCommand _selectionChangedCommand;

        public RelayCommand SelectionChangedCommand
        {
            get
            {
                if (_selectionChangedCommand == null)
                {
                    return new RelayCommand(ChangeRemberType);
                }
                return _selectionChangedCommand;
            }
            set
            {
                _selectionChangedCommand = value;
            }
        }

        void ChangeRemberType() {
            // While ChangeLanguage runs, MemberType is briefly null and InitMemberType already
            // rebuilds the operations itself, so this handler does nothing.
            if (isLanguageChanging) {
                return;
            }
            InitOperationType(PwdInfo.MemberType.Key);
        }

        private void ChangePwd() {
            // Sends the live PwdInfo object, not a copy, so receivers see the current selections
            // and any later edits.
            Messenger.Default.Send<LocalPwdChgModel>(PwdInfo,ControlName);
        }
    }

    
}
