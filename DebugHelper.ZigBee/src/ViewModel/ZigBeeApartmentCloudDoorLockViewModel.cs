/*
 * Backs a debugging panel that drives a ZigBee cloud door lock simulation over a serial port,
 * feeding user input from one shared LockModel into the door lock BLL. The constructor fills the
 * drop-down lists from the general configuration dictionary and localized resource strings. It
 * then hands that same model instance to the BLL, so both sides read and write one object.
 * Register must run after SerialPortMessageId is set, and it subscribes to port, language,
 * data-set and DP report messages. Opening the port and loading the DP file each set IsCanStart
 * from the other's state, so Start is offered only after both have happened; the button methods
 * then validate fields and forward to the BLL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.ZigBee.BLL;
using DebugHelper.Common.Model;
using DebugHelper.Common.Help;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using System.IO.Ports;
using System.Windows;
using DebugHelper.Common.ViewModel;
using System.Linq;
using System.Security.Cryptography;
using DebugHelper.ZigBee.ViewModel;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;

namespace DebugHelper.ZigBee.ViewModel
{
   /// <summary>
   /// Relies on state not declared in this class (serialPortModel, isStart, isStopSend, dataPoint,
   /// sendDataSetModel, ToMainShowMsgUCId) and on ReportDpInfo and InitDataSet, all inherited from
   /// BaseDataViewModel.
   /// </summary>
   public class ZigBeeApartmentCloudDoorLockViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Messenger token under which SerialPortModel open and close requests arrive; it is read
        /// only when Register runs, so it has to be assigned before that call.
        /// </summary>
        public string SerialPortMessageId;
        public string DpInitMessageId;

        #region 字段
        //门锁BLL层
        private ZigBeeApartmentCloudDoorLockBLL doorLockBll;
        //常规配置数据集
        private GeneralDictionaryModel confData;
        //数据模型
        private ZigBeeApartmentCloudDoorLockModel lockModel;

        /// <summary>
        /// Backing fields for the command properties below; each stays null unless a caller assigns
        /// the matching property.
        /// </summary>
        private RelayCommand _browseCommand;

        private RelayCommand _startCommand;

        private RelayCommand _wakeUpCommand;

        private RelayCommand _queryProInfoCommand;

        private RelayCommand _stateNoticeCommand;

        private RelayCommand _createDynamicPasswordCommand;

        private RelayCommand _createOffLinePasswordCommand;

        private RelayCommand _queryMcuVerCommand;

        private RelayCommand _upgradeOtaCommand;

        private RelayCommand _sendAdminPwdCommand;

        /// <summary>
        /// The temp password and card commands take a TmpPasswordStatus from the view; that value
        /// picks the operation, and Add and Modify get extra validation.
        /// </summary>
        private RelayCommand<TmpPasswordStatus> _sendTempPwdCommand;

        private RelayCommand<TmpPasswordStatus> _cardManageCommand;

        private RelayCommand _importOtaBinCommand;

        #endregion

        #region 属性

        /// <summary>
        /// 数据模型
        /// </summary>
        public ZigBeeApartmentCloudDoorLockModel LockModel
        {
            get { return lockModel; }
            set
            {
                lockModel = value;
                // Replacing the model notifies bindings, but doorLockBll.DataModel keeps the
                // instance it was given in the constructor.
                RaisePropertyChanged(() => LockModel);
            }
        }
        #endregion
        /// <summary>
        /// Order matters: the model must exist before the Init methods fill it, and confData must
        /// be loaded before the notice and admin lists are built from it.
        /// </summary>
        public ZigBeeApartmentCloudDoorLockViewModel()
        {
            // Created first because every Init method below reads and writes LockModel's lists and
            // selections.
            LockModel = new ZigBeeApartmentCloudDoorLockModel();
            // Default product version; UpgradeOta requires it to split into three dot-separated
            // parts, which "2.0.0" does.
            LockModel.ProVer = "2.0.0";
            #region 初始化下拉框
            // Protocol version kept as text; Start parses it with int.Parse and sends it as a
            // single byte, so "3" becomes frame pattern byte 0x03.
            LockModel.Version = "3";
            #endregion
            doorLockBll = new ZigBeeApartmentCloudDoorLockBLL();

            // If this returns null, the notice and admin member lists stay empty and their
            // selections stay null.
            confData = CommonPara.GetGeneralDictionaryModel();

            InitStateNotice();
            InitAdminPwdManage();
            InitDisposable();
            InitCardType();
            // Gives the BLL the same model instance, so values the user edits are visible to it
            // without being passed on each call.
            doorLockBll.DataModel = LockModel;
            InitDataSet(null);

        }


        /// <summary>
        /// 初始化通知状态
        /// </summary>
        private void InitStateNotice()
        {
            #region 保存之前选择项的Id
            // Remember the current key, or -1 when nothing is selected, so a rebuild such as a
            // language change can reselect the same entry.
            int id = LockModel.StateNotice == null ? -1 : LockModel.StateNotice.Key;
            #endregion
            #region 初始化下拉框
            if (LockModel.StateNoticeList == null)
            {
                LockModel.StateNoticeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                // Clearing instead of replacing keeps the collection instance the view is already
                // bound to.
                LockModel.StateNoticeList.Clear();
            }
            // Selection is reset before refilling, so it ends up either on the matching item or on
            // the fallback below.
            LockModel.StateNotice = null;
            if (confData != null && confData.NoticeDic != null)
            {
                confData.NoticeDic.ForEach((p) =>
                {
                    ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>();
                    item.Key = p.Id;
                    // Display text is looked up by the entry's DecCode in the global resource
                    // dictionary, so it follows the current language.
                    item.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                    LockModel.StateNoticeList.Add(item);
                    // Example: if key 2 was selected before, the newly built item with Id 2
                    // becomes selected again under its translated name.
                    if (id == p.Id)
                    {
                        LockModel.StateNotice = item;
                    }
                });
            }
            // Falls back to the first entry when the previous key is absent, as on first load
            // where the saved id is -1.
            if (LockModel.StateNoticeList.Count > 0 && LockModel.StateNotice == null)
            {
                LockModel.StateNotice = LockModel.StateNoticeList[0];
            }
            #endregion
        }


        /// <summary>
        /// 初始化管理成员
        /// </summary>
        private void InitAdminPwdManage()
        {
            #region 保存之前选择项的Id
            // Same save, rebuild and reselect pattern as InitStateNotice, applied to the admin
            // member list.
            int id = LockModel.SelectedAdminMember == null ? -1 : LockModel.SelectedAdminMember.Key;
            #endregion
            #region 初始化下拉框
            if (LockModel.AdminMemberList == null)
            {
                LockModel.AdminMemberList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                LockModel.AdminMemberList.Clear();
            }
            LockModel.SelectedAdminMember = null;
            if (confData != null && confData.AdminPwdManage != null)
            {
                confData.AdminPwdManage.ForEach((p) =>
                {
                    ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>();
                    item.Key = p.Id;
                    item.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                    LockModel.AdminMemberList.Add(item);
                    if (id == p.Id)
                    {
                        LockModel.SelectedAdminMember = item;
                    }
                });
            }
            if (LockModel.AdminMemberList.Count > 0 && LockModel.SelectedAdminMember == null)
            {
                LockModel.SelectedAdminMember = LockModel.AdminMemberList[0];
            }
            #endregion
           

            // Runs after the member selection is final because the operation list depends on which
            // member is selected.
            InitAdminPwdManageOpt();
        }

        /// <summary>
        /// Rebuilds the operation list from the Operation entries of the selected member's
        /// configuration entry, keeping the previous operation key when it still exists.
        /// </summary>
        private void InitAdminPwdManageOpt()
        {
            #region 保存之前选择项的Id
            int opt = LockModel.SelectedAdminOperation == null ? -1 : LockModel.SelectedAdminOperation.Key;
            #endregion
            #region 初始化下拉框
            if (LockModel.AdminOperationList == null)
            {
                LockModel.AdminOperationList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                LockModel.AdminOperationList.Clear();
            }
            // With no member selected the list is left empty and the method ends before touching
            // the operation selection.
            if (LockModel.SelectedAdminMember == null)
            {
                return;
            }
            // The member list was built from this same AdminPwdManage collection, so the selected
            // key has a matching entry here.
            var admmgmt = confData.AdminPwdManage.First(p => p.Id == LockModel.SelectedAdminMember.Key);
            LockModel.SelectedAdminOperation = null;
            if (admmgmt == null)
            {
                return;
            }
            // A member without Operation entries leaves the list empty and the selection null.
            admmgmt.Operation?.ForEach((p) =>
            {
                ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>();
                item.Key = p.Id;
                item.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                LockModel.AdminOperationList.Add(item);
                if (opt == p.Id)
                {
                    LockModel.SelectedAdminOperation = item;
                }
            });
            if (LockModel.AdminOperationList.Count > 0 && LockModel.SelectedAdminOperation == null)
            {
                LockModel.SelectedAdminOperation = LockModel.AdminOperationList[0];
            }
            #endregion
        }

        /// <summary>
        /// 初始化门锁是否一次性
        /// </summary>
        private void InitDisposable()
        {
            #region 保存之前选择项的Id
            // Rebuilt from two fixed entries rather than configuration: key 1 is yes and key 0 is
            // no.
            int id = LockModel.SelectedDisposable == null ? -1 : LockModel.SelectedDisposable.Key;
            #endregion
            #region 初始化下拉框
            if (LockModel.DisposableList == null)
            {
                LockModel.DisposableList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                LockModel.DisposableList.Clear();
            }
            LockModel.SelectedDisposable = null;

            ComboBoxInfoModel<int> yes = new ComboBoxInfoModel<int>();
            yes.Key = 1;
            yes.DisplayName = DebugHelper.Common.Help.SingletonInfo.GetInstance().globalresdic["YES"].ToString();
            ComboBoxInfoModel<int> no = new ComboBoxInfoModel<int>();
            no.Key = 0;
            no.DisplayName = DebugHelper.Common.Help.SingletonInfo.GetInstance().globalresdic["NO"].ToString();
            LockModel.DisposableList.Add(yes);
            LockModel.DisposableList.Add(no);
            // Restores the previous key; on first load id is -1, matches neither entry, and the
            // fallback picks yes (key 1).
            LockModel.SelectedDisposable = LockModel.DisposableList.FirstOrDefault(p => p.Key == id); ;
            if (LockModel.SelectedDisposable == null)
            {
                LockModel.SelectedDisposable = LockModel.DisposableList[0];
            }
            #endregion
        }





        /// <summary>
        /// 初始化卡类型
        /// </summary>
        private void InitCardType()
        {
            #region 保存之前选择项的Id
            int id = LockModel.SelectedCardType == null ? -1 : LockModel.SelectedCardType.Key;
            #endregion
            #region 初始化下拉框
            if (LockModel.CardTypeList == null)
            {
                LockModel.CardTypeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                LockModel.CardTypeList.Clear();
            }

            LockModel.SelectedCardType = null;

            // Card types are fixed: key 1 is IC card and key 2 is identity card, and the IC card
            // is the default when no key matches.
            ComboBoxInfoModel<int> icCard = new ComboBoxInfoModel<int>();
            icCard.Key = 1;
            icCard.DisplayName = DebugHelper.Common.Help.SingletonInfo.GetInstance().globalresdic["ICCard"].ToString();
            ComboBoxInfoModel<int> identityCard = new ComboBoxInfoModel<int>();
            identityCard.Key = 2;
            identityCard.DisplayName = DebugHelper.Common.Help.SingletonInfo.GetInstance().globalresdic["IdentityCard"].ToString();
            LockModel.CardTypeList.Add(icCard);
            LockModel.CardTypeList.Add(identityCard);
            LockModel.SelectedCardType = LockModel.CardTypeList.FirstOrDefault(p => p.Key == id);
            #endregion
            if (LockModel.SelectedCardType == null)
            {
                LockModel.SelectedCardType = LockModel.CardTypeList[0];
            }
        }

        #region 方法

        /// <summary>
        /// 注册消息
        /// </summary>
        public void Register()
        {
            // The view model and the BLL get one shared show-message id, so messages from both
            // reach the same display.
            this.ToMainShowMsgUCId = doorLockBll.ShowMessageId = MessengerCmd.ZigBeeCloudShowMsg;
            // Every registration passes false for keepTargetAlive, so the messenger holds the
            // handlers only weakly; UnRegister removes them all.
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (SendDataSetModel msg) =>
            {
                this.sendDataSetModel = Function.Clone<SendDataSetModel>(msg);
            }, false);
            // Port open and close requests arrive under the token held in SerialPortMessageId.
            Messenger.Default.Register<SerialPortModel>(this, SerialPortMessageId, (msg) =>
            {
                OpenMcuSever(msg);
            }, false);
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (LanguageType msg) =>
            {
                ChangeLanguage(msg);
            }, false);

            // Record-type DP reports carry a time type and a data type; normal reports below are a
            // plain DP list.
            Messenger.Default.Register<ReportDpInfo<DpTimeType>>(this, "ZigBeeCloudDoorLockDpUCReportExCmd", (msg) =>
            {
                SendRecordDpInfo(msg);
            }, false);

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, "ZigBeeCloudDoorLockDpUCReportCmd", (msg) =>
            {
                SendNormalDpInfo(msg);
            }, false);

            // Any component announcing changed ports triggers CloseSerialPort, which acts only if
            // this panel's port is among the names.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (List<string> msg) =>
            {
                CloseSerialPort(msg);
            }, false);
        }


        /// <summary>
        /// 注销消息
        /// </summary>
        public void UnRegister()
        {
            // Removes every registration this instance made, whatever its token.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// 打开关闭串口
        /// </summary>
        /// <param name="msg"></param>
        private void OpenMcuSever(SerialPortModel msg)
        {
            // The model is stored even when incomplete, so CloseSerialPort later sees the latest
            // state.
            this.serialPortModel = msg;
            // Settings without a baud rate or port name are ignored without touching the server.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            doorLockBll.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true means a request to open the port, false a request to close it.
            if (this.serialPortModel.comPortstate)
            {

                // Builds the server for this port name and baud rate, for example COM3 at 115200;
                // int.Parse throws on non-numeric baud text.
                doorLockBll.CloudSever = Function.Connect<ZigbeeCloudDoorClockSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // Started and registered as the common communication server only if not already
                // open, so a repeated open request does not restart it.
                if (!doorLockBll.CloudSever.ConnectEntity.IsOpen)
                {
                    doorLockBll.CloudSever.Start();
                    CommonPara.SetCommunicationServer(doorLockBll.CloudSever);
                }
                // Start becomes available only if a DP file has already supplied a Pid; Browse
                // covers the opposite order.
                LockModel.IsCanStart = !string.IsNullOrEmpty(LockModel.Pid);
            }
            else
            {
                // On close the connection is stopped, and a running session gets the same idle UI
                // state as Stop, without calling doorLockBll.Stop here.
                if (doorLockBll.CloudSever.ConnectEntity.IsOpen)
                {
                    doorLockBll.CloudSever.Stop();
                }
                if(this.isStart)
                {
                    LockModel.MainBtnName = "Start";
                    this.isStart = false;
                    LockModel.IsCanFunc = false;
                    this.isStopSend = true;
                }
            }

        }

        /// <summary>
        /// 改变语言
        /// </summary>
        /// <param name="type"></param>
        private void ChangeLanguage(LanguageType type)
        {
            // Rebuilds all four lists so display names are fetched again from the resource
            // dictionary; each Init keeps the current selection by key.
            InitStateNotice();
            InitAdminPwdManage();
            InitDisposable();
            InitCardType();
        }


        /// <summary>
        /// 点击发送普通DP按钮事件集合
        /// </summary>
        /// <param name="dpInfo"></param>
        private void SendNormalDpInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // DP reports are dropped without a message while the port is closed.
            if (!doorLockBll.CloudSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Normal DPs go through the BLL's ReportCmd with time type 0.
            this.ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), doorLockBll.ReportCmd, 0);
        }



        /// <summary>
        /// 点击发送记录型DP按钮事件
        /// </summary>
        /// <param name="model"></param>
        private void SendRecordDpInfo(ReportDpInfo<DpTimeType> model)
        {
            if (!doorLockBll.CloudSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // The TimeType enum is passed as its integer value, together with the record's data
            // type.
            this.ReportDpInfo(model.DPCmdInfoList.Cast<DPCmdInfo>().ToList(), doorLockBll.ReportCmd, (int)model.TimeType, model.DataType);
        }


        /// <summary>
        /// 关闭联动的串口
        /// </summary>
        /// <param name="names"></param>
        private void CloseSerialPort(List<string> names)
        {
            // Without a known port name there is nothing to match against the changed list.
            if (this.serialPortModel == null || this.serialPortModel.ComPortName == null || string.IsNullOrEmpty(this.serialPortModel.ComPortName.Text))
            {
                return;
            }
            if (names.Contains(this.serialPortModel.ComPortName.Text))
            {
                // Closes the port through the BLL for the ZigBee tool type, then resets the
                // session state through Stop.
                doorLockBll.CloseSerialPort(this.serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                Stop();
            }
        }

        #endregion
        /// <summary>
        /// 浏览以导入Dp点上下文
        /// </summary>
        public RelayCommand BrowseCommand
        {
            // Returns the assigned command if the setter was used; otherwise each read builds a
            // new RelayCommand bound to Browse, and the other command getters below work the same
            // way.
            get
            {
                return _browseCommand ?? new RelayCommand(Browse);
            }
            set
            {
                _browseCommand = value;
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                return _startCommand ?? new RelayCommand(Start);
            }
            set
            {
                _startCommand = value;
            }
        }

        /// <summary>
        /// 唤醒MCU
        /// </summary>
        public RelayCommand WakeUpCommand
        {
            get
            {
                return _wakeUpCommand ?? new RelayCommand(WakeUpMcu);
            }
            set
            {
                _wakeUpCommand = value;
            }
        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        public RelayCommand QueryProInfoCommand
        {
            get
            {
                return _queryProInfoCommand ?? new RelayCommand(QueryProInfo);
            }
            set
            {
                _queryProInfoCommand = value;
            }
        }

        /// <summary>
        /// 联网状态通知
        /// </summary>
        public RelayCommand StateNoticeCommand
        {
            get
            {
                return _stateNoticeCommand ?? new RelayCommand(StateNotice);
            }
            set
            {
                _stateNoticeCommand = value;
            }
        }

        /// <summary>
        /// 生成动态密码
        /// </summary>
        public RelayCommand CreateDynamicPasswordCommand
        {
            get
            {
                return _createDynamicPasswordCommand ?? new RelayCommand(CreateDynamicPassword);
            }
            set
            {
                _createDynamicPasswordCommand = value;
            }
        }

        /// <summary>
        /// 生成离线密码
        /// </summary>
        public RelayCommand CreateOffLinePasswordCommand
        {
            get
            {
                return _createOffLinePasswordCommand ?? new RelayCommand(CreateOffLinePassword);
            }
            set
            {
                _createOffLinePasswordCommand = value;
            }
        }

        /// <summary>
        /// 查询MCU软件版本
        /// </summary>
        public RelayCommand QueryMcuVerCommand
        {
            get
            {
                return _queryMcuVerCommand ?? new RelayCommand(QueryMcuVer);
            }
            set
            {
                _queryMcuVerCommand = value;
            }
        }

        /// <summary>
        /// 升级OTA文件到MCU
        /// </summary>
        public RelayCommand UpgradeOtaCommand
        {
            get
            {
                return _upgradeOtaCommand ?? new RelayCommand(UpgradeOta);
            }
            set
            {
                _upgradeOtaCommand = value;
            }
        }

        /// <summary>
        /// 管理成员密码管理
        /// </summary>
        public RelayCommand SendAdminPwdCommand
        {
            get
            {
                return _sendAdminPwdCommand ?? new RelayCommand(SendAdminPwd);
            }
            set
            {
                _sendAdminPwdCommand = value;
            }
        }

        /// <summary>
        /// 临时成员密码管理
        /// </summary>
        public RelayCommand<TmpPasswordStatus> TempPwdManageCommand
        {
            get
            {
                return _sendTempPwdCommand ?? new RelayCommand<TmpPasswordStatus>(SendTempPwd);
            }
            set
            {
                _sendTempPwdCommand = value;
            }
        }

        /// <summary>
        /// 卡片管理
        /// </summary>
        public RelayCommand<TmpPasswordStatus> CardManageCommand
        {
            get
            {
                return _cardManageCommand ?? new RelayCommand<TmpPasswordStatus>(SendCard);
            }
            set
            {
                _cardManageCommand = value;
            }
        }

        /// <summary>
        /// 导入OTA文件
        /// </summary>
        public RelayCommand ImportOtaBinCommand
        {
            get
            {
                return _importOtaBinCommand ?? new RelayCommand(ImportOtaBinFile);
            }
            set
            {
                _importOtaBinCommand = value;
            }
        }

        #region 按钮方法
        /// <summary>
        /// Loads a DP definition JSON chosen by the user; on a parse error or an empty Pro_Key,
        /// both the path and dataPoint are cleared so no partial state remains.
        /// </summary>
        private void Browse()
        {
            // An empty path means the file dialog was cancelled.
            string savePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            LockModel.DataPointPath = savePath;
            try
            {
                this.dataPoint = Function.JsonDiserialData<DpModel>(savePath);
            }
            catch (Exception ex)
            {
                LockModel.DataPointPath = null;
                this.dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The product key is required because it becomes the Pid that gates Start and is sent
            // by UpgradeOta.
            if (string.IsNullOrEmpty(this.dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                this.dataPoint = null;
                LockModel.DataPointPath = null;
                return;
            }
            if(doorLockBll!=null)
            doorLockBll.DataPoint = dataPoint;
            LockModel.Pid = dataPoint.Pro_Key;
            // Start is enabled only if the port is already open; a null serialPortModel counts as
            // closed.
            LockModel.IsCanStart = this.serialPortModel?.comPortstate ?? false;
            // Publishes the loaded model to the DP panel that listens on this token.
            Messenger.Default.Send<DpModel>(this.dataPoint, "ZigBeeCloudDoorLockDpUC");
        }


        /// <summary>
        /// Toggles the session: the first press starts the BLL, and the next press stops it.
        /// </summary>
        private void Start()
        {
            if (!isStart)
            {
                // Refuses to start while the port is closed and shows the localized OpenPort
                // message.
                if (!this.serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The version text becomes one byte through an unchecked cast, so "3" gives 0x03
                // and a value such as 256 would wrap to 0.
                doorLockBll.SetFramePattern(new byte[] { (byte)int.Parse(LockModel.Version) });
                // The notice selection normally exists because InitStateNotice falls back to the
                // first entry when configuration has any.
                doorLockBll.NoticeState = lockModel.StateNotice.Key;
                doorLockBll.Start();
                LockModel.MainBtnName = "Stop";
                this.isStart = true;
                this.isStopSend = false;
            }
            else
            {
                Stop();
            }
        }


        /// <summary>
        /// Stops the BLL and returns the button text and flags to idle; also used when this panel's
        /// port is reported as changed.
        /// </summary>
        private void Stop()
        {
            doorLockBll.Stop();
            LockModel.MainBtnName = "Start";
            this.isStart = false;
            LockModel.IsCanFunc = false;
            this.isStopSend = true;
        }

        private void WakeUpMcu()
        {
            doorLockBll?.WakeUpMcu();
        }

        private void QueryProInfo()
        {
            doorLockBll?.QueryProInfo();
        }

        /// <summary>
        /// Sends the selected notice key as one byte, so a key above 255 would wrap.
        /// </summary>
        private void StateNotice()
        {
            if (lockModel.StateNotice != null)
            {
                doorLockBll?.StateNotice((byte)lockModel.StateNotice.Key);
            }
        }

        /// <summary>
        /// The displayed text is the 8 digits plus three spaces and the creation time, while only
        /// the digits go to the BLL.
        /// </summary>
        private void CreateDynamicPassword()
        {
            string pass = CreatePassword();
            LockModel.DynamicPassword = pass + "   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            if (doorLockBll != null)
                doorLockBll.DynamicPassword = pass;
        }
        private void CreateOffLinePassword()
        {
            string pass = CreatePassword();
            LockModel.OffLinePassword = pass + "   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            if (doorLockBll != null)
                doorLockBll.OffLinePassword = pass;
        }

        private void QueryMcuVer()
        {
            doorLockBll?.QueryMcuVer();
        }

        /// <summary>
        /// Checks run in order: Pid, non-empty version, a version of three dot-separated parts,
        /// then loaded OTA bytes. The first failure shows its message and aborts. Example: "2.0"
        /// splits into two parts and is rejected, while "2.0.0" passes.
        /// </summary>
        private void UpgradeOta()
        {
            if (string.IsNullOrEmpty(LockModel.Pid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(LockModel.ProVer))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (LockModel.ProVer.Split('.').Length != 3)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (doorLockBll.OtaBinByte == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBll?.UpgradeOta(LockModel.Pid, this.LockModel.ProVer);
        }

        /// <summary>
        /// A password is required only for operation key 1; the password number is required for
        /// every operation.
        /// </summary>
        private void SendAdminPwd()
        {
            if (string.IsNullOrEmpty(LockModel.AdminPassword) && LockModel.SelectedAdminOperation.Key == 1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(LockModel.AdminPasswordNo))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PasswordNoNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Sends member key, operation key, password number and password, the last possibly
            // empty for operations other than key 1.
            doorLockBll?.SendAdminPwd(LockModel.SelectedAdminMember.Key, LockModel.SelectedAdminOperation.Key, LockModel.AdminPasswordNo, LockModel.AdminPassword);
        }

        /// <summary>
        /// The three number fields are required for every operation, and a password only for Add
        /// and Modify.
        /// </summary>
        private void SendTempPwd(TmpPasswordStatus type)
        {
            if (string.IsNullOrEmpty(LockModel.CalrebexNo))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["CalrebexNONull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(LockModel.ServerNO))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ServerNONull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(LockModel.ClockfactoryNO))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ClockfactoryNONull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (type == TmpPasswordStatus.Add || type == TmpPasswordStatus.Modify)
            {
                if (string.IsNullOrEmpty(LockModel.TempPassword))
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
            }
            doorLockBll?.SendTempPwd(type, LockModel);
        }

        /// <summary>
        /// A card number is always required, and card data only when adding.
        /// </summary>
        private void SendCard(TmpPasswordStatus type)
        {
            if (string.IsNullOrEmpty(LockModel.CardNo))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["CardNoNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (type == TmpPasswordStatus.Add && string.IsNullOrEmpty(LockModel.CardData))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["CardDataNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBll?.SendCard(type, LockModel);
        }
        /// <summary>
        /// Any previously loaded file is dropped before the new one is read, so a rejected file
        /// leaves no OTA data loaded and UpgradeOta will refuse.
        /// </summary>
        private void ImportOtaBinFile()
        {
            string savePath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(savePath))
            {
                return;
            }
            doorLockBll.OtaBinByte = null;
            LockModel.OtaBinFile = "";
            byte[] binByteInfo = FileHelp.GetBinContent(savePath);
            if (binByteInfo == null || binByteInfo.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The limit is 64 KiB inclusive: a 65536-byte file is accepted, while a 65537-byte
            // file is rejected.
            if (binByteInfo.Length > 65536)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Exceed64K"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            LockModel.OtaBinFile = savePath;
            doorLockBll.OtaBinByte = binByteInfo;
        }

        #endregion

        /// <summary>
        /// 随机生成密钥
        /// </summary>
        /// <returns></returns>
        private string CreatePassword()
        {
            // Builds an 8-digit string from cryptographic random bytes, using one accepted byte
            // per digit.
            string password = "";
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                for (int i = 0; i < 8; i++)
                {
                    // Bytes 250 to 255 are drawn again, leaving 0 to 249 with 25 values per digit,
                    // so every digit is equally likely; a plain modulo over 0 to 255 would favour
                    // 0 to 5.
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    // Example: byte 137 yields digit 7; a leading 0 is kept because the digits are
                    // appended as text.
                    password = password + (buffer[0] % 10);
                }
            }
            return password;
        }
    }

}
