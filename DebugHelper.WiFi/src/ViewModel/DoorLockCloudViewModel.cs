/*
 * Drives a door-lock debugging screen that talks over a serial port, keeping the editable state in
 * a DoorLockCloudModel that it also hands to a DoorLockCloudBLL, which does the actual sending.
 * The constructor and every language change rebuild the combo-box option lists, each keeping the
 * key the user had picked. Once Register has been called, Messenger traffic opens or closes the
 * serial server and forwards data-point reports, DP cache data and temporary passwords to the BLL.
 * The commands start and stop the session, load a JSON data-point file, import an OTA file and
 * pass OTA actions on. Starting needs both an open port and a loaded data point, in either order.
 */
using DebugHelper.Common;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Enum;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using DebugHelper.WiFi.View;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace DebugHelper.WiFi.ViewModel
{
    public class DoorLockCloudViewModel : BaseDataViewModel
    {
        /// <summary>
        /// 门锁外部串口消息通道Id
        /// </summary>
        public string SerialPortMessageId;
        /// <summary>
        /// 门锁数据点消息通道Id
        /// </summary>
        public string DataPointMessageId;
        /// <summary>
        /// 通信信息展示的消息通道Id
        /// </summary>
        public string MessageShowId;

        /// <summary>
        /// Settings from CommonPara.GetGeneralDictionaryModel. They supply the DevNetStatus and
        /// DynamicPwdCheck entries, and both init methods allow for this being null.
        /// </summary>
        private GeneralDictionaryModel confData;
        /// <summary>
        /// This one instance is shared with doorLockBLL by reference in the constructor, so the BLL
        /// sees every edit made through the bindings.
        /// </summary>
        private DoorLockCloudModel _cloudModel;
        /// <summary>
        /// 门锁云端数据对象
        /// </summary>
        public DoorLockCloudModel CloudModel
        {
            get
            {
                return _cloudModel;
            }
            set
            {
                _cloudModel = value;
                // Raises change notification so bound views pick up a replaced model.
                RaisePropertyChanged(() => CloudModel);
            }
        }

        private DoorLockCloudBLL doorLockBLL = new DoorLockCloudBLL();

        private List<SourceData> selectedDpList = new List<SourceData>();

        private RelayCommand _startCommand;
        /// <summary>
        /// 启动命令
        /// </summary>
        public RelayCommand StartCommand
        {
            // Returns the command assigned through the setter, or otherwise a command bound to
            // Start. Start toggles between starting and stopping the session.
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        private RelayCommand _browseCommand;
        /// <summary>
        /// 加载数据点命令
        /// </summary>
        public RelayCommand BrowseCommand
        {
            // Falls back to a command bound to Browse, which loads the data-point JSON file.
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }
        private RelayCommand _queryProInfoCommand;
        /// <summary>
        /// 查询鉴权命令
        /// </summary>
        public RelayCommand QueryProInfoCommand
        {
            // Falls back to a command bound to QueryProInfo.
            get { return _queryProInfoCommand ?? new RelayCommand(QueryProInfo); }
            set { _queryProInfoCommand = value; }
        }

        private RelayCommand _sendDevNetStatusCommand;
        /// <summary>
        /// SendDevNetStatus命令
        /// </summary>
        public RelayCommand SendDevNetStatusCommand
        {
            // Falls back to a command bound to SendDevNetStatus.
            get { return _sendDevNetStatusCommand ?? new RelayCommand(SendDevNetStatus); }
            set { _sendDevNetStatusCommand = value; }
        }

        private RelayCommand _importOtaFileCommand;
        /// <summary>
        /// 导入Ota文件
        /// </summary>
        public RelayCommand ImportOtaFileCommand
        {
            // Falls back to a command bound to ImportOtaFile.
            get { return _importOtaFileCommand ?? new RelayCommand(ImportOtaFile); }
            set { _importOtaFileCommand = value; }
        }

        private RelayCommand _startOtaUpgradeCommand;
        /// <summary>
        /// 启动Ota升级
        /// </summary>
        public RelayCommand StartOtaUpgradeCommand
        {
            // Falls back to a command bound to StartOtaUpgrade.
            get { return _startOtaUpgradeCommand ?? new RelayCommand(StartOtaUpgrade); }
            set { _startOtaUpgradeCommand = value; }
        }

        private RelayCommand _transOtaFileCommand;
        /// <summary>
        /// 传输Ota文件
        /// </summary>
        public RelayCommand TransOtaFileCommand
        {
            // Falls back to a command bound to TransOtaFile.
            get { return _transOtaFileCommand ?? new RelayCommand(TransOtaFile); }
            set { _transOtaFileCommand = value; }
        }

        public DoorLockCloudViewModel()
        {
            // The model must exist before the Init methods run, because each of them reads and
            // writes CloudModel's lists and selections.
            CloudModel = new DoorLockCloudModel();
            CloudModel.ProVer = "1.0.0";
            CloudModel.Version = "0";
            // Loaded before InitDevNetStatus and InitDynamicPwdCheck, which both build their
            // options from it.
            confData = CommonPara.GetGeneralDictionaryModel();
            InitDevNetStatus();
            InitFuncTestData();
            InitModuleUpgradeReq();
            InitMcuUpgradeReq();
            InitRssiQueryData();
            InitDynamicPwdCheck();
            InitOffLineDynamicPwdType();
            // Saved send settings are read only if the settings file exists. Otherwise
            // sendDataSetModel keeps whatever it already holds until a SendDataSetModelInfo
            // message replaces it.
            if (File.Exists(FileHelp.SettingPath()))
            {
                sendDataSetModel = Function.ReadConfig<SendDataSetModel>(FileHelp.SettingPath());
            }
            // Hands the same model object to the BLL, so Pid, version and OTA fields edited in the
            // view are visible to it.
            doorLockBLL.CloudModel = CloudModel;
        }

        /// <summary>
        /// 初始化设备工作状态
        /// </summary>
        private void InitDevNetStatus()
        {
            // Remembers the current selection's key so it can be restored after the list is
            // rebuilt. -1 means nothing was selected.
            int index = CloudModel.DevNetStatus == null ? -1 : CloudModel.DevNetStatus.Key;
            // The existing collection is cleared rather than replaced, so bindings to the same
            // ObservableCollection instance stay valid across language changes.
            if (CloudModel.DevNetStatusList == null)
            {
                CloudModel.DevNetStatusList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.DevNetStatusList.Clear();
            }
            CloudModel.DevNetStatus = null;
            // The list is filled only when the general dictionary loaded. If confData is null, the
            // list stays empty, DevNetStatus stays null and SendDevNetStatus sends nothing.
            confData?.DevNetStatus.ForEach(p =>
            {
                ComboBoxInfoModel<int> devNetStatus = new ComboBoxInfoModel<int>();
                devNetStatus.Key = p.Id;
                // Display text is looked up in the global resource dictionary by the entry's
                // DecCode, so it follows the current language.
                devNetStatus.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                CloudModel.DevNetStatusList.Add(devNetStatus);
                // Worked example: if the key 3 was selected and the dictionary has Ids 1, 2 and 3,
                // the new item with key 3 is selected again.
                if (devNetStatus.Key == index)
                {
                    CloudModel.DevNetStatus = devNetStatus;
                }
            });
            // When the old key is no longer present, or nothing was selected, the first option is
            // used.
            if (CloudModel.DevNetStatus == null && CloudModel.DevNetStatusList.Count > 0)
            {
                CloudModel.DevNetStatus = CloudModel.DevNetStatusList[0];
            }
        }

        /// <summary>
        /// 初始化功能测试结果数据
        /// </summary> 
        private void InitFuncTestData()
        {
            // With no earlier selection the default is ResultType.Success. Otherwise the previous
            // key is kept.
            ResultType index = CloudModel.FuncResult == null ? ResultType.Success : CloudModel.FuncResult.Key;
            CloudModel.FuncResultList = GetResultDataList();
            // Falls back to the first entry of GetResultDataList when the previous key is not in
            // the new list.
            CloudModel.FuncResult = CloudModel.FuncResultList.FirstOrDefault(p => p.Key == index) ?? CloudModel.FuncResultList[0];
            // Called last so the error list is rebuilt alongside the result list.
            InitFuncTestErrorData();
        }

        /// <summary>
        /// 初始化功能测试错误类型数据
        /// </summary>
        private void InitFuncTestErrorData()
        {
            // The default error selection is FuncTestErrType.NoSsid when none exists yet.
            FuncTestErrType index = CloudModel.FuncError == null ? FuncTestErrType.NoSsid : CloudModel.FuncError.Key;
            CloudModel.FuncErrorList = GetFuncTestErrorDataList();
            CloudModel.FuncError = CloudModel.FuncErrorList.FirstOrDefault(p => p.Key == index) ?? CloudModel.FuncErrorList[0];
        }

        /// <summary>
        /// 初始化模块固件的升级要求信息
        /// </summary>
        private void InitModuleUpgradeReq()
        {
            // The selection defaults to key 0. The remembered key always comes from this same
            // fixed 0–4 list, so the First call at the end finds a match.
            int index = CloudModel.ModuleUpgradeReq == null ? 0 : CloudModel.ModuleUpgradeReq.Key;
            if (CloudModel.ModuleUpgradeReqList == null)
            {
                CloudModel.ModuleUpgradeReqList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.ModuleUpgradeReqList.Clear();
            }
            CloudModel.ModuleUpgradeReq = null;
            //应用层升级模块固件程序（只上报成功）
            ComboBoxInfoModel<int> devModuleReq0 = new ComboBoxInfoModel<int>();
            devModuleReq0.Key = 0;
            // The same five FirmwareUpgradeReqMsg resource texts are also used for the MCU list.
            // Only the target list differs.
            devModuleReq0.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString();
            //应用层升级模块固件程序（先上报错误标识再上报成功标识，将该错误上报给云端并存储在云端中）
            ComboBoxInfoModel<int> devModuleReq1 = new ComboBoxInfoModel<int>();
            devModuleReq1.Key = 1;
            devModuleReq1.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString();
            //应用层升级模块固件程序（先上报错误标识再上报成功标识，将该错误上报给云端，但不在云端存储）
            ComboBoxInfoModel<int> devModuleReq2 = new ComboBoxInfoModel<int>();
            devModuleReq2.Key = 2;
            devModuleReq2.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString();
            //应用层升级模块固件程序(上报错误标识，并标记停止升级升级)
            ComboBoxInfoModel<int> devModuleReq3 = new ComboBoxInfoModel<int>();
            devModuleReq3.Key = 3;
            devModuleReq3.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString();
            //应用层升级模块固件程序(上报错误标识，并标记停止升级升级)
            ComboBoxInfoModel<int> devModuleReq4 = new ComboBoxInfoModel<int>();
            devModuleReq4.Key = 4;
            devModuleReq4.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString();
            CloudModel.ModuleUpgradeReqList.Add(devModuleReq0);
            CloudModel.ModuleUpgradeReqList.Add(devModuleReq1);
            CloudModel.ModuleUpgradeReqList.Add(devModuleReq2);
            CloudModel.ModuleUpgradeReqList.Add(devModuleReq3);
            CloudModel.ModuleUpgradeReqList.Add(devModuleReq4);
            // First throws if no key matches. A match is guaranteed because the index is 0 or an
            // earlier key from these five items.
            CloudModel.ModuleUpgradeReq = CloudModel.ModuleUpgradeReqList.First(p => p.Key == index);
        }

        /// <summary>
        /// 初始化MCU固件的升级要求信息
        /// </summary>
        private void InitMcuUpgradeReq()
        {
            // Mirrors InitModuleUpgradeReq for the MCU firmware selection, with key 0 as the
            // default.
            int index = CloudModel.McuUpgradeReq == null ? 0 : CloudModel.McuUpgradeReq.Key;
            if (CloudModel.McuUpgradeReqList == null)
            {
                CloudModel.McuUpgradeReqList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.McuUpgradeReqList.Clear();
            }
            CloudModel.McuUpgradeReq = null;
            //应用层升级模块固件程序（只上报成功）
            ComboBoxInfoModel<int> devMcuReq0 = new ComboBoxInfoModel<int>();
            devMcuReq0.Key = 0;
            devMcuReq0.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString();
            //应用层升级模块固件程序（先上报错误标识再上报成功标识，将该错误上报给云端并存储在云端中）
            ComboBoxInfoModel<int> devMcuReq1 = new ComboBoxInfoModel<int>();
            devMcuReq1.Key = 1;
            devMcuReq1.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString();
            //应用层升级模块固件程序（先上报错误标识再上报成功标识，将该错误上报给云端，但不在云端存储）
            ComboBoxInfoModel<int> devMcuReq2 = new ComboBoxInfoModel<int>();
            devMcuReq2.Key = 2;
            devMcuReq2.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString();
            //应用层升级模块固件程序(上报错误标识，并标记停止升级升级)
            ComboBoxInfoModel<int> devMcuReq3 = new ComboBoxInfoModel<int>();
            devMcuReq3.Key = 3;
            devMcuReq3.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString();
            //应用层升级模块固件程序(上报错误标识，并标记停止升级升级)
            ComboBoxInfoModel<int> devMcuReq4 = new ComboBoxInfoModel<int>();
            devMcuReq4.Key = 4;
            devMcuReq4.DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString();
            CloudModel.McuUpgradeReqList.Add(devMcuReq0);
            CloudModel.McuUpgradeReqList.Add(devMcuReq1);
            CloudModel.McuUpgradeReqList.Add(devMcuReq2);
            CloudModel.McuUpgradeReqList.Add(devMcuReq3);
            CloudModel.McuUpgradeReqList.Add(devMcuReq4);
            // Restores the previous MCU selection. Its key is always one of 0–4.
            CloudModel.McuUpgradeReq = CloudModel.McuUpgradeReqList.First(p => p.Key == index);
        }

        /// <summary>
        /// 初始化Rssi查询返回数据
        /// </summary>
        private void InitRssiQueryData()
        {
            // The RSSI query result defaults to Success and offers two options, Success and Fail.
            ResultType index = CloudModel.RssiQueryResult == null ? ResultType.Success : CloudModel.RssiQueryResult.Key;
            if (CloudModel.RssiQueryResultList == null)
            {
                CloudModel.RssiQueryResultList = new ObservableCollection<ComboBoxInfoModel<ResultType>>();
            }
            else
            {
                CloudModel.RssiQueryResultList.Clear();
            }
            CloudModel.RssiQueryResult = null;
            //成功
            ComboBoxInfoModel<ResultType> Success = new ComboBoxInfoModel<ResultType>();
            Success.Key = ResultType.Success;
            Success.DisplayName = SingletonInfo.GetInstance().globalresdic["Success"].ToString();
            //失败
            ComboBoxInfoModel<ResultType> Fail = new ComboBoxInfoModel<ResultType>();
            Fail.Key = ResultType.Fail;
            Fail.DisplayName = SingletonInfo.GetInstance().globalresdic["Fail"].ToString();
            CloudModel.RssiQueryResultList.Add(Success);
            CloudModel.RssiQueryResultList.Add(Fail);
            // The earlier key is always Success or Fail, so First finds it.
            CloudModel.RssiQueryResult = CloudModel.RssiQueryResultList.First(p => p.Key == index);
            // Rebuilds the failure-reason list after the result list, as InitFuncTestData does.
            InitRssiQueryErrorData();
        }

        /// <summary>
        /// 初始化Rssi查询失败原因数据
        /// </summary>
        private void InitRssiQueryErrorData()
        {
            // Only one reason, key 0, exists, so the remembered key is always 0.
            int index = CloudModel.RssiQueryError == null ? 0 : CloudModel.RssiQueryError.Key;
            if (CloudModel.RssiQueryErrorList == null)
            {
                CloudModel.RssiQueryErrorList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.RssiQueryErrorList.Clear();
            }
            CloudModel.RssiQueryError = null;
             
            //失败
            ComboBoxInfoModel<int> Fail = new ComboBoxInfoModel<int>();
            Fail.Key = 0;
            Fail.DisplayName = SingletonInfo.GetInstance().globalresdic["NotConnectRoute"].ToString();
            CloudModel.RssiQueryErrorList.Add(Fail);
            CloudModel.RssiQueryError = CloudModel.RssiQueryErrorList.First(p => p.Key == index);
        }

        /// <summary>
        /// 初始化云端密码校验结果数据
        /// </summary>
        private void InitDynamicPwdCheck()
        {
            // Defaults to key 0 like the other lists. Unlike InitDevNetStatus there is no fallback
            // to the first item.
            int index = CloudModel.DynamicPwdCheck == null ? 0 : CloudModel.DynamicPwdCheck.Key;
            if (CloudModel.DynamicPwdCheckList == null)
            {
                CloudModel.DynamicPwdCheckList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.DynamicPwdCheckList.Clear();
            }
            CloudModel.DynamicPwdCheck = null;
            // No options are added when confData is null.
            confData?.DynamicPwdCheck.ForEach(p =>
            {
                ComboBoxInfoModel<int> confInfo = new ComboBoxInfoModel<int>();
                confInfo.Key = p.Id;
                confInfo.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                CloudModel.DynamicPwdCheckList.Add(confInfo);
            });
            // FirstOrDefault leaves DynamicPwdCheck null when the list is empty or no entry has
            // the remembered key, for example when the dictionary has no Id 0.
            CloudModel.DynamicPwdCheck = CloudModel.DynamicPwdCheckList.FirstOrDefault(p => p.Key == index);

        }

        /// <summary>
        /// 初始化本地临时密码类型数据
        /// </summary>
        private void InitOffLineDynamicPwdType()
        {
            // Three fixed password types, keys 0–2. With no earlier selection, 0 is chosen.
            int index = CloudModel.OffLineDynamicPwdType == null ? 0 : CloudModel.OffLineDynamicPwdType.Key;
            if (CloudModel.OffLineDynamicPwdTypeList == null)
            {
                CloudModel.OffLineDynamicPwdTypeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                CloudModel.OffLineDynamicPwdTypeList.Clear();
            }
            CloudModel.OffLineDynamicPwdType = null;
            //限时密码 0
            ComboBoxInfoModel<int> offlinedynamicPwdType0 = new ComboBoxInfoModel<int>();
            offlinedynamicPwdType0.Key = 0;
            offlinedynamicPwdType0.DisplayName = SingletonInfo.GetInstance().globalresdic["TimeLimitedPwd"].ToString();
            //单次密码 1
            ComboBoxInfoModel<int> offlinedynamicPwdType1 = new ComboBoxInfoModel<int>();
            offlinedynamicPwdType1.Key = 1;
            offlinedynamicPwdType1.DisplayName = SingletonInfo.GetInstance().globalresdic["SinglePwd"].ToString();
            //清空密码 2
            ComboBoxInfoModel<int> offlinedynamicPwdType2 = new ComboBoxInfoModel<int>();
            offlinedynamicPwdType2.Key = 2;
            offlinedynamicPwdType2.DisplayName = SingletonInfo.GetInstance().globalresdic["ClearPwd"].ToString();
            CloudModel.OffLineDynamicPwdTypeList.Add(offlinedynamicPwdType0);
            CloudModel.OffLineDynamicPwdTypeList.Add(offlinedynamicPwdType1);
            CloudModel.OffLineDynamicPwdTypeList.Add(offlinedynamicPwdType2);
            // The remembered key is always 0, 1 or 2 from this list, so First succeeds.
            CloudModel.OffLineDynamicPwdType = CloudModel.OffLineDynamicPwdTypeList.First(p => p.Key == index);
        }

        /// <summary>
        /// 发送临时密码申请
        /// </summary>
        /// <param name="isCorrect"></param>
        public void SendOffLineDynamicPwd(bool isCorrect, int type, string info)
        {
            // Passes the request straight to the BLL. The view model does no checking of type or
            // info.
            doorLockBLL?.SendOffLineDynamicPwd(isCorrect, type, info);
        }

        #region 消息注册

        /// <summary>
        /// 注册消息通道
        /// </summary>
        public void Register()
        {
            // A chained assignment: MessageShowId is copied into both the base class's
            // ToMainShowMsgUCId and the BLL's ShowMessageId.
            doorLockBLL.ShowMessageId = ToMainShowMsgUCId = MessageShowId;
            // Tokens are built from the Id fields and control names at the moment Register runs.
            // Those values must therefore be set beforehand, and changing them later does not move
            // the subscriptions.
            Messenger.Default.Register<SerialPortModel>(this, SerialPortMessageId, msg =>
            {
                OpenMcuSever(msg);
            });
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, msg =>
            {
                // Keeps the result of Function.Clone applied to the broadcast settings, replacing
                // the set that was read from the settings file.
                sendDataSetModel = Function.Clone(msg);
            });
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, s =>
            {
                ChangeLanguage(s);
            });
            // With a DataPointListControlName of "X", for example, this listens on the token
            // "X_RetData".
            Messenger.Default.Register<List<byte[]>>(this, CloudModel.DataPointListControlName + "_RetData", msg =>
            {
                SendDpCache(msg);
            });
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointMessageId + "ReportCmd", msg =>
            {
                ReportDpInfo(msg);
            });
            Messenger.Default.Register<CloudTempPwdModel>(this, CloudModel.CloudTempPwdControlName + "DataCommand", msg =>
            {
                SendTempPwd(msg);
            });
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, msg =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// 注销消息通道
        /// </summary>
        public void UnRegister()
        {
            // Removes every Messenger registration made for this instance, across all tokens.
            Messenger.Default.Unregister(this);
        }
        #endregion

        #region 激活串口服务

        /// <summary>
        /// 打开串口服务
        /// </summary>
        /// <param name="msg">消息传递实体对象</param>
        private void OpenMcuSever(SerialPortModel msg)
        {
            // The message is stored before validation, so a message that fails the checks still
            // replaces the stored port settings.
            serialPortModel = msg;
            // Nothing happens unless both a baud rate and a port name are present.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            doorLockBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate selects the action: true opens the server, false closes it.
            if (serialPortModel.comPortstate)
            {
                // BaudRate must be a decimal integer string, because int.Parse throws a
                // FormatException otherwise.
                doorLockBLL.CloudSever = Function.Connect<WiFiSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!doorLockBLL.CloudSever.ConnectEntity.IsOpen)
                {
                    // The server is started and registered with CommonPara only if the connection
                    // it returned was not already open.
                    doorLockBLL.CloudSever.Start();
                    CommonPara.SetCommunicationServer(doorLockBLL.CloudSever);
                }
                // Start becomes possible only once Browse has set a Pid. Browse applies the
                // matching check from its side, so the order of the two steps does not matter.
                CloudModel.IsCanStart = !string.IsNullOrEmpty(CloudModel.Pid);
            }
            else
            {
                // Closing the port stops the server if it is open.
                if (doorLockBLL.CloudSever.ConnectEntity.IsOpen)
                {
                    doorLockBLL.CloudSever.Stop();
                }
                // A running session is reset to the idle state, as in Stop, but doorLockBLL.Stop
                // is not called here.
                if (isStart)
                {
                    CloudModel.MainBtnName = "Start";
                    isStart = false;
                    CloudModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }
        #endregion

        #region 语言切换
        /// <summary>
        /// 语言切换
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            // Rebuilding every list gives each option display text from the newly active resource
            // dictionary, while each Init method keeps the selected key. The type argument itself
            // is not read.
            InitDevNetStatus();
            InitFuncTestData();
            InitModuleUpgradeReq();
            InitMcuUpgradeReq();
            InitRssiQueryData();
            InitDynamicPwdCheck();
            InitOffLineDynamicPwdType();
        }
        #endregion

        #region 数据点下发
        /// <summary>
        /// 数据点下发
        /// </summary>
        /// <param name="dpList">下发的数据点集合</param>
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpList)
        {
            // Reports are dropped while the serial connection is closed.
            if (!doorLockBLL.CloudSever.ConnectEntity.IsOpen)
            {
                return;
            }
            List<DPCmdInfo> list = dpList.Cast<DPCmdInfo>().ToList();
            // The list goes to DownDpInfo together with doorLockBLL.SendDpInfo as the sending
            // callback and an empty string.
            DownDpInfo(list, doorLockBLL.SendDpInfo, "");
        }
        #endregion

        #region 发送临时密码
        /// <summary>
        /// 发放临时密码
        /// </summary>
        /// <param name="model">临时密码</param>
        private void SendTempPwd(CloudTempPwdModel model)
        {
            doorLockBLL?.SendTempPwd(model);
        }
        #endregion

        #region 发送DP缓存数据
        /// <summary>
        /// 发送DP缓存数据
        /// </summary>
        /// <param name="dpInfo">待发送DP信息集合</param>
        private void SendDpCache(List<byte[]> dpInfo)
        {
            doorLockBLL?.SendDpCache(dpInfo);
        }
        #endregion

        #region 停止通信
        /// <summary>
        /// 停止通信
        /// </summary>
        /// <param name="names"></param>
        private void CloseSerialPort(List<string> names)
        {
            // Without a stored port name there is nothing to match against, so the change is
            // ignored.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // Acts only when this screen's port is among the changed ports. It then closes the
            // port through the BLL and resets the session state.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                doorLockBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                Stop();
            }
        }
        #endregion

        #region 启动
        /// <summary>
        /// 启动
        /// </summary>
        private void Start()
        {
            // One command toggles the session: when idle it starts, when running it stops.
            if (!isStart)
            {
                // Starting needs an open port. Otherwise the OpenPort notice is shown and nothing
                // changes.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The BLL is configured first, with frame pattern from Version, Pid, ProVer, the
                // server's message channel and non-MCU-debug mode, so its Start runs with these
                // values.
                doorLockBLL.SetFramePattern(CloudModel.Version);
                doorLockBLL.Pid = CloudModel.Pid;
                doorLockBLL.ProVer = CloudModel.ProVer;
                doorLockBLL.CloudSever.SendMessageId = MessageShowId;
                doorLockBLL.CloudSever.IsMcuDebug = false;
                doorLockBLL.Start();
                CloudModel.MainBtnName = "Stop";
                isStart = true;
                isStopSend = false;
                // Clears the transfer flag so TransOtaFile can be used again in the new session.
                CloudModel.IsTransferringFile = false;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            // Stops the BLL and puts the screen back to idle, disabling the function controls and
            // setting isStopSend.
            doorLockBLL.Stop();
            CloudModel.MainBtnName = "Start";
            isStart = false;
            CloudModel.IsCanFunc = false;
            isStopSend = true;
        }
        #endregion

        #region 加载数据点
        /// <summary>
        /// 加载json格式的数据点
        /// </summary>
        private void Browse()
        {
            // An empty path means the dialog was cancelled, and the current data point is then
            // left unchanged.
            string jsonPath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(jsonPath))
            {
                return;
            }
            CloudModel.DataPointPath = jsonPath;
            // A file that fails to deserialize clears both the path and the data point, logs the
            // error and shows the SchemaWn notice.
            try
            {
                dataPoint = Function.JsonDiserialData<DpModel>(jsonPath);
            }
            catch (Exception e)
            {
                CloudModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(e.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A data point without Pro_Key is rejected and cleared, because that key becomes the
            // Pid needed to start.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                CloudModel.DataPointPath = null;
                return;
            }
            CloudModel.Pid = dataPoint.Pro_Key;
            // The data point is sent on two channels: the data-point channel and the data-point
            // list control.
            Messenger.Default.Send(dataPoint, DataPointMessageId);
            Messenger.Default.Send(dataPoint, CloudModel.DataPointListControlName);
            if (doorLockBLL != null)
            {
                doorLockBLL.DataPoint = dataPoint;
            }
            // Start is enabled only if the port is already open. OpenMcuSever applies the matching
            // check once the port opens.
            CloudModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
        #endregion

        #region 查询产测信息
        /// <summary>
        /// 查询产测信息
        /// </summary>
        private void QueryProInfo()
        {
            doorLockBLL?.QueryProInfo();
        }
        #endregion

        #region 发送设备工作状态
        /// <summary>
        /// 发送设备工作状态
        /// </summary>
        private void SendDevNetStatus()
        {
            // Nothing is sent when no status is selected, which happens when confData is null.
            if (CloudModel.DevNetStatus == null)
            {
                return;
            }
            doorLockBLL?.SendDevNetStatus(CloudModel.DevNetStatus.Key);
        }
        #endregion

        #region 导入Ota文件
        /// <summary>
        /// 导入Ota文件
        /// </summary>
        private void ImportOtaFile()
        {
            string retFilePath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(retFilePath))
            {
                return;
            }
            // The previous path and BLL content are cleared first, so a failed import leaves no
            // earlier file in place.
            CloudModel.OtaFilePath = "";
            doorLockBLL.SetOtaFileContent(null);
            byte[] retFileContent = FileHelp.GetBinContent(retFilePath);
            // A missing or zero-length file shows the FileNull notice, and the path and content
            // stay cleared.
            if (retFileContent == null || retFileContent.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            CloudModel.OtaFilePath = retFilePath;
            doorLockBLL.SetOtaFileContent(retFileContent);
        }
        #endregion

        #region 启动Ota升级
        /// <summary>
        /// 启动Ota升级
        /// </summary>
        private void StartOtaUpgrade()
        {
            // Only checks that a package size was entered. The text is not parsed here.
            if (string.IsNullOrEmpty(CloudModel.EveryPackageSize))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EveryPackageSizeNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The file is checked on disk again, since it may have been moved or emptied after
            // import. A missing or empty file shows FileNull.
            if (string.IsNullOrEmpty(CloudModel.OtaFilePath) || !File.Exists(CloudModel.OtaFilePath) || new FileInfo(CloudModel.OtaFilePath).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBLL?.StartOtaUpgrade();
        }
        #endregion

        #region 传输Ota文件
        /// <summary>
        /// 传输Ota文件
        /// </summary>
        private void TransOtaFile()
        {
            // A second transfer is refused while IsTransferringFile is set. Within this view model
            // only Start clears the flag.
            if (CloudModel.IsTransferringFile)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["TransferringFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(CloudModel.EveryPackageSize))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EveryPackageSizeNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The flag is set before the BLL call, so repeated clicks during the transfer are
            // rejected by the check above.
            CloudModel.IsTransferringFile = true;
            doorLockBLL?.TransOtaFile();
        }
        #endregion
    }
}
