/*
 * Backs the gateway cloud debugging page by keeping one GateWayCloudModel that the UI binds to and
 * handing that same instance to a GateWayCloudBLL, which does the serial protocol work. Register
 * has to run before anything else happens, because it connects the messenger channels: port open
 * and close, send settings, language change, sub-device details, DP report requests and
 * removed-port notices. A SerialPortModel message opens the port and stores it, and Start then
 * needs that port open before it sets the frame pattern and starts the BLL. Most commands check
 * the checked rows of SubDevInfoList or a chosen file, show a localized error through
 * SendCommonMessageShow when the check fails, and otherwise pass the work to the BLL. The combo
 * lists are filled from the global resource dictionary at construction and again on every language
 * change, and each keeps its selected key.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.GateWay.BLL;
using DebugHelper.GateWay.Model;
using DebugHelper.GateWay.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace DebugHelper.GateWay.ViewModel
{
    /// <summary>
    /// isStart and isStopSend always change together. Start sets isStart true and isStopSend false,
    /// and every stop path in this class sets the reverse and also clears IsCanFunc.
    /// </summary>
    public class GateWayCloudViewModel : BaseDataViewModel
    {

        private GateWayCloudModel _dataModel;
        /// <summary>
        /// The setter raises a change so bindings refresh when the whole model is replaced.
        /// dataBLL.DataModel is assigned only in the constructor, so a later replacement here is
        /// not passed on to the BLL.
        /// </summary>
        public GateWayCloudModel DataModel
        {
            get => _dataModel;
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => this.DataModel);
            }
        }
        /// <summary>
        /// One BLL per view model. Every command and every message id setter below goes through
        /// this instance.
        /// </summary>
        GateWayCloudBLL dataBLL = new GateWayCloudBLL();
        #region 构造函数

        /// <summary>
        /// The model is created and given its defaults before the Init methods run, because those
        /// methods read and write DataModel properties and would fail on a null model.
        /// </summary>
        public GateWayCloudViewModel()
        {
            DataModel = new GateWayCloudModel();
            // Version is the value Start later passes to SetFramePattern, so "0" is the frame
            // pattern used unless something changes it first.
            DataModel.Version = "0";
            DataModel.ProVer = "1.0.0";
            DataModel.SubDevInfoList = new ObservableCollection<UiSubDevInfo>();
            DataModel.SubDevIdList = new ObservableCollection<ComboBoxInfoModel<string>>();
            // The BLL gets the same instance as the UI, so collections it fills, such as
            // SubDevInfoList, show up in the bound view without copying.
            dataBLL.DataModel = DataModel;

            InitDevNetStatus();
            InitResultData();
            InitNeedPidType();
            InitDataSet();
        }
        #endregion
        #region 其它方法

        /// <summary>
        /// 设置子设备modify Id
        /// </summary>
        /// <param name="addId">添加Id</param>
        /// <param name="delId">删除Id</param>
        public void SetSubDevMsgId(string addId, string delId, string batchAddId, string localDelId)
        {
            dataBLL.AddSubDevMsgId = addId;
            dataBLL.DelSubDevMsgId = delId;
            dataBLL.BatchAddSubDevMsgId = batchAddId;
            dataBLL.LocalDelSubDevMsgId = localDelId;
        }

        /// <summary>
        /// 设置分组设备modify Id
        /// </summary>
        /// <param name="addId">添加组Id</param>
        /// <param name="delId">删除组Id</param>
        public void SetGroupSubDevMsgId(string addId, string delId)
        {
            dataBLL.AddGroupSubDevMsgId = addId;
            dataBLL.DelGroupSubDevMsgId = delId;
        }
        /// <summary>
        /// 设置设置Modify的Id
        /// </summary>
        /// <param name="id"></param>
        public void SetHeartbeatMsgId(string id)
        {
            dataBLL.UpdateHeartbeatMsgId = id;
        }
        public void SetRestoreFactorySettingsMsgId(string id)
        {
            dataBLL.RestoreFactorySettingsMsgId = id;
        }
        public void SetUpdateSubDevVerMsgId(string id)
        {
            dataBLL.UpdateSubDevVerMsgId = id;
        }
        public void SetQuerySubDevListMsgId(string id)
        {
            dataBLL.QuerySubDevListMsgId = id;
        }
        public void SetUpdateSubDevNetStatusMsgId(string id)
        {
            dataBLL.UpdateSubDevNetStatusMsgId = id;
        }
        /// <summary>
        /// 回复添加子设备结果
        /// </summary>
        /// <param name="id"></param>
        /// <param name="result"></param>
        public void SenAddSubDevResult(string id, bool result)
        {
            // Passes the sub-device id and the result flag straight to the BLL, which builds and
            // sends the reply.
            dataBLL.SenAddSubDevResult(id, result);
        }
        /// <summary>
        /// 回复批量添加子设备结果
        /// </summary>
        /// <param name="idList"></param>
        /// <param name="result"></param>
        public void SenBatchAddSubDevResult(List<string> idList, bool result)
        {
            // The whole id list goes to the BLL in one call, with one result flag for all of them.
            dataBLL.SenBatchAddSubDevResult(idList, result);
        }
        /// <summary>
        /// 回复本地删除子设备结果
        /// </summary>
        /// <param name="result"></param>
        public void SenLocalDelSubDevResult(bool result)
        {
            dataBLL.SenLocalDelSubDevResult(result);
        }
        /// <summary>
        /// 请求子设备列表
        /// </summary>
        public void QuerySubDevList()
        {
            // Forwards to the BLL. The request goes out through whatever port server the BLL holds
            // at the time of the call.
            dataBLL.QuerySubDevList();
        }
        /// <summary>
        /// 回复更改子设备在线状态结果
        /// </summary>
        public void SendUpdateSubDevNetStatusResult(bool result)
        {
            dataBLL.SendUpdateSubDevNetStatusResult(result);
        }
        /// <summary>
        /// 初始化子设备联网状态
        /// </summary>
        private void InitDevNetStatus()
        {
            // The current selection's key is read before the list is rebuilt, so a language change
            // keeps the same choice with new display text. Before anything is selected it falls
            // back to None, and to the first item if that key is missing from the new list.
            DevNetStatus status= DataModel.DevNetStatus != null ? DataModel.DevNetStatus.Key : DevNetStatus.None;
            DataModel.DevNetStatusList = GetDevNetStatusList();
            DataModel.DevNetStatus = DataModel.DevNetStatusList.FirstOrDefault(p => p.Key == status) == null ? DataModel.DevNetStatusList[0] : DataModel.DevNetStatusList.FirstOrDefault(p => p.Key == status);
        }
        /// <summary>
        /// 初始化绑定的应答数据类型
        /// </summary>
        private void InitResultData()
        {
            // The same keep-the-selection rule applies to both lists: the selected result type
            // (default Fail) and error type (default NoSsid) are read before the lists are
            // replaced, then selected again by key.
            ResultType type = DataModel.FuncResult != null ? DataModel.FuncResult.Key : ResultType.Fail;
            // The old collection is emptied before a new one replaces it, so any binding still
            // holding the old instance sees it empty rather than holding stale text.
            DataModel.FuncResultList?.Clear();
            DataModel.FuncResultList = GetResultDataList();
            DataModel.FuncResult = DataModel.FuncResultList.FirstOrDefault(p => p.Key == type) == null ? DataModel.FuncResultList[0] : DataModel.FuncResultList.FirstOrDefault(p => p.Key == type);
            FuncTestErrType errType = DataModel.FuncError != null ? DataModel.FuncError.Key : FuncTestErrType.NoSsid;
            DataModel.FuncErrorList?.Clear();
            DataModel.FuncErrorList = GetFuncTestErrorDataList();
            DataModel.FuncError = DataModel.FuncErrorList.FirstOrDefault(p => p.Key == errType) == null ? DataModel.FuncErrorList[0] : DataModel.FuncErrorList.FirstOrDefault(p => p.Key == errType);
        }
        /// <summary>
        /// 初始复位是否Pid的数据
        /// </summary>
        private void InitNeedPidType()
        {
            // The selected key defaults to 0. Unlike the other Init methods, this one keeps the
            // existing collection instance and clears and refills it, so bindings to
            // NeedPidTypeList keep the same object.
            int key = DataModel.NeedPidType != null ? DataModel.NeedPidType.Key : 0;
            if (DataModel.NeedPidTypeList == null)
            {
                DataModel.NeedPidTypeList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            else
            {
                DataModel.NeedPidTypeList.Clear();
            }
            ComboBoxInfoModel<int> model0 = new ComboBoxInfoModel<int>();
            model0.Key = 0;
            // Display text comes from the resource dictionary at call time, which is why this
            // method is run again on a language change.
            model0.DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_NoNeedPid"].ToString();
            ComboBoxInfoModel<int> model1 = new ComboBoxInfoModel<int>();
            model1.Key = 1;
            model1.DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_NeedPid"].ToString();
            DataModel.NeedPidTypeList.Add(model0);
            DataModel.NeedPidTypeList.Add(model1);
            // Example: if key 1 was selected, the new item with key 1 and the new text becomes
            // selected. If nothing was selected, key 0 matches item 0.
            DataModel.NeedPidType = DataModel.NeedPidTypeList.FirstOrDefault(p => p.Key == key) ?? DataModel.NeedPidTypeList[0];
        }
        #endregion
        #region
        /// <summary>
        /// ShowMessageId is set first so the BLL has its message target before any port or data
        /// message arrives. Each handler is registered with this instance as recipient, under the
        /// token given.
        /// </summary>
        public void Register()
        {
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });
            // The latest send settings replace sendDataSetModel each time this message arrives.
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone<SendDataSetModel>(msg);
            });
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });
            Messenger.Default.Register<UiSubDevInfo>(this, "ViewSubDevDetails", (msg) =>
            {
                ViewDetails(msg);
            });
            // The token is built from DataPointName plus "ReportExCmd", so only report requests
            // for this page's data point name reach ReportDpInfo.
            Messenger.Default.Register<ReportDpInfo<GatewayDpTimeType>>(this, this.DataPointName+ "ReportExCmd", (msg) =>
             {
                 ReportDpInfo(msg);
             });
            // The message carries the names of ports that went away. CloseSerialPort checks them
            // against the port this page uses.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// 打开端口server
        /// </summary>
        /// <param name="msg"></param>
        private void OpenPortSever(SerialPortModel msg)
        {
            // serialPortModel is replaced before the check, so an incomplete message still
            // overwrites the stored port model even though the method then returns.
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true is an open request and false is a close request.
            if (serialPortModel.comPortstate)
            {
                // Example: port "COM3" with BaudRate "115200" connects a GateWaySever at 115200
                // through Function.Connect.
                dataBLL.PortSever = Function.Connect<GateWaySever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // The server is started, and registered with CommonPara as the communication
                // server, only when it is not already open.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Starting needs both an open port and a Pid. Browse makes the mirror check at its
                // end, so whichever of the two happens last enables Start.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                // The close path stops the server if it is open. If a test was running, it then
                // resets the same fields as Stop but does not call dataBLL.Stop.
                if (dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Stop();
                }
                if (isStart)
                {
                    DataModel.MainBtnName = "Start";
                    isStart = false;
                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        /// <summary>
        /// 修改语言
        /// </summary>
        /// <param name="type"></param>
        private void ChangeLanguage(LanguageType type)
        {
            // The language argument is not read. The three Init methods take their display text
            // from the resource dictionary as it stands when they run.
            InitDevNetStatus();
            InitResultData();
            InitNeedPidType();
        }
        /// <summary>
        /// 查看子设备详情
        /// </summary>
        /// <param name="info"></param>
        private void ViewDetails(UiSubDevInfo info)
        {
            SubDevDetailWin win = new SubDevDetailWin(info);
            // ShowDialog blocks until the details window closes.
            win.ShowDialog();
        }
        /// <summary>
        /// 主动上报DP点
        /// </summary>
        /// <param name="dpInfo"></param>
        private void ReportDpInfo(ReportDpInfo<GatewayDpTimeType> dpInfo)
        {
            // Reports are dropped while the port is closed.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }

            // The report's command list is cast to DPCmdInfo and passed to DownDpInfo together
            // with the BLL's SendDpInfo as the send action and the target device id.
            DownDpInfo(dpInfo.DPCmdInfoList.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo, dpInfo.DevId);
        }

        private void CloseSerialPort(List<string> names)
        {
            // Returns when no port has been chosen yet.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // Acts only when the port this page uses is among the removed names. The BLL closes it
            // first, and then Stop ends the run.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {

                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Gateway);
                Stop();//已选中的串口关闭，则结束测试
            }
        }
        #endregion
        #region 命令

        /// <summary>
        /// These backing fields are assigned only through the property setters. While a field is
        /// null, each getter read builds a new RelayCommand around the method and does not store it
        /// back.
        /// </summary>
        private RelayCommand _startCommand;
        private RelayCommand _browseCommand;
        private RelayCommand _queryProInfoCommand;
        private RelayCommand _queryWorkModeCommand;
        private RelayCommand _devNetStatusCommand;
        private RelayCommand _allowSubDevNetCommand;
        private RelayCommand _closeSubDevNetCommand;
        private RelayCommand _selectedDetailsCommand;
        private RelayCommand _delSubDevCommand;
        private RelayCommand _heartbeatCheckCommand;
        private RelayCommand _statusCommand;
        private RelayCommand _addGroupDevCommand;
        private RelayCommand _delGroupDevCommand;
        private RelayCommand _devFileCommand;
        private RelayCommand _subDevFileCommand;
        private RelayCommand _otaUpgradeCommand;
        private RelayCommand _subOtaUpgradeCommand;
        private RelayCommand _dpStatusCommand;
        private RelayCommand _mainDpStatusCommand;
        private RelayCommand _addDpCommand;
        /// <summary>
        /// 开始事件
        /// </summary>
        public RelayCommand StartCommand
        {
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }
        /// <summary>
        /// 获取临时DP文件
        /// </summary>
        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }
        /// <summary>
        /// 查询产品信息命令
        /// </summary>
        public RelayCommand QueryProInfoCommand
        {
            get { return _queryProInfoCommand ?? new RelayCommand(QueryProInfo); }
            set { _queryProInfoCommand = value; }
        }
        /// <summary>
        /// 查询工作模式命令
        /// </summary>
        public RelayCommand QueryWorkModeCommand
        {
            get { return _queryWorkModeCommand ?? new RelayCommand(QueryWorkMode); }
            set { _queryWorkModeCommand = value; }
        }
        /// <summary>
        /// 配置网关网络状态命令
        /// </summary>
        public RelayCommand DevNetStatusCommand
        {
            get { return _devNetStatusCommand ?? new RelayCommand(SendDevNetStatus); }
            set { _devNetStatusCommand = value; }
        }
        /// <summary>
        /// 允许子设备入网命令
        /// </summary>
        public RelayCommand AllowSubDevNetCommand
        {
            get { return _allowSubDevNetCommand ?? new RelayCommand(AllowSubDevNet); }
            set { _allowSubDevNetCommand = value; }
        }
        /// <summary>
        /// 禁止子设备入网命令
        /// </summary>
        public RelayCommand CloseSubDevNetCommand
        {
            get { return _closeSubDevNetCommand ?? new RelayCommand(CloseSubDevNet); }
            set { _closeSubDevNetCommand = value; }
        }
        /// <summary>
        /// 查看选中子设备详情命令
        /// </summary>
        public RelayCommand SelectedDetailsCommand
        {
            get { return _selectedDetailsCommand ?? new RelayCommand(ViewSelectedDetails); }
            set { _selectedDetailsCommand = value; }
        }
        /// <summary>
        /// 删除子设备命令
        /// </summary>
        public RelayCommand DelSubDevCommand
        {
            get { return _delSubDevCommand ?? new RelayCommand(DelSubDev); }
            set { _delSubDevCommand = value; }
        }
        /// <summary>
        /// 心跳查询命令
        /// </summary>
        public RelayCommand HeartbeatCheckCommand
        {
            get { return _heartbeatCheckCommand ?? new RelayCommand(CheckHeartbeat); }
            set { _heartbeatCheckCommand = value; }
        }
        /// <summary>
        /// 上传子设备状态查命令
        /// </summary>
        public RelayCommand StatusCommand
        {
            get { return _statusCommand ?? new RelayCommand(QueryStatus); }
            set { _statusCommand = value; }
        }
        /// <summary>
        /// 设备分组命令
        /// </summary>
        public RelayCommand AddGroupDevCommand
        {
            get { return _addGroupDevCommand ?? new RelayCommand(AddGroupDev); }
            set { _addGroupDevCommand = value; }
        }
        /// <summary>
        /// 取消设备分组命令
        /// </summary>
        public RelayCommand DelGroupDevCommand
        {
            get { return _delGroupDevCommand ?? new RelayCommand(DelGroupDev); }
            set { _delGroupDevCommand = value; }
        }
        /// <summary>
        /// 导入网关 升级包命令
        /// </summary>
        public RelayCommand DevFileCommand
        {
            get { return _devFileCommand ?? new RelayCommand(ImportDevFile); }
            set { _devFileCommand = value; }
        }
        /// <summary>
        /// 导入子设备 升级包命令
        /// </summary>
        public RelayCommand SubDevFileCommand
        {
            get { return _subDevFileCommand ?? new RelayCommand(ImportSubDevFile); }
            set { _subDevFileCommand = value; }
        }
        /// <summary>
        /// Ota升级命令
        /// </summary>
        public RelayCommand OtaUpgradeCommand
        {
            get { return _otaUpgradeCommand ?? new RelayCommand(StartUpgrade); }
            set { _otaUpgradeCommand = value; }
        }
        /// <summary>
        /// 子设备Ota升级命令
        /// </summary>
        public RelayCommand SubOtaUpgradeCommand
        {
            get { return _subOtaUpgradeCommand ?? new RelayCommand(StartSubUpgrade); }
            set { _subOtaUpgradeCommand = value; }
        }
        /// <summary>
        /// 查询子设备DP状态命令
        /// </summary>
        public RelayCommand DpStatusCommand
        {
            get { return _dpStatusCommand ?? new RelayCommand(QueryDpStatus); }
            set { _dpStatusCommand = value; }
        }
        /// <summary>
        /// 查询子网关DP状态命令
        /// </summary>
        public RelayCommand MainDpStatusCommand
        {
            get { return _mainDpStatusCommand ?? new RelayCommand(QueryMainDpStatus); }
            set { _mainDpStatusCommand = value; }
        }
        /// <summary>
        /// 添加子设备DP点
        /// </summary>
        public RelayCommand AddDpCommand
        {
            get { return _addDpCommand ?? new RelayCommand(ImportDpFile); }
            set { _addDpCommand = value; }
        }
        /// <summary>
        /// 开始命令方法
        /// </summary>
        private void Start()
        {
            // One button both starts and stops, switching on isStart.
            if (!isStart)//开始
            {
                // Needs serialPortModel from an earlier SerialPortModel message with the port
                // open. Otherwise it shows the OpenPort tip and does nothing.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The frame pattern and the port server settings are applied before dataBLL.Start,
                // so the run starts with them in place.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = false;
                dataBLL.Start();
                // The button captions "Start" and "Stop" are fixed strings and are not taken from
                // the resource dictionary.
                DataModel.MainBtnName = "Stop";
                isStart = true;
                isStopSend = false;
            }
            else//停止
            {
                Stop();
            }
        }        
        /// <summary>
        /// 停止
        /// </summary>
        private void Stop()
        {
            // Also reached from CloseSerialPort when the selected port is removed.
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        /// <summary>
        /// 浏览JSon文件
        /// </summary>
        private void Browse()
        {
            // An empty path means the dialog was cancelled, and nothing changes.
            string str = FileHelp.BrowseRetFilePath();
            if(string.IsNullOrEmpty(str))
            {
                return;
            }
            // The path is set before parsing, and each failure branch below clears it again, so a
            // bad file never stays shown as loaded.
            DataModel.DataPointPath = str;

            try
            {
                // A parse failure clears both the path and dataPoint, logs the message and shows
                // the SchemaWn tip.
                dataPoint = Function.JsonDiserialData<DpModel>(str);
            }
            catch (Exception e)
            {
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(e.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A file without Pro_Key is rejected, because that value becomes DataModel.Pid, which
            // OpenPortSever needs before it allows Start.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            DataModel.Pid = dataPoint.Pro_Key;
            // The parsed model goes out on DataPointName. It is also wrapped for sub-id "0000",
            // the same id QueryMainDpStatus uses for the gateway itself, and sent on DataPointName
            // plus "_Dev".
            Messenger.Default.Send(dataPoint, DataPointName);
            SubDevTempDpModel model = new SubDevTempDpModel { SubId="0000",  DataPoint= dataPoint };
            Messenger.Default.Send(model, DataPointName + "_Dev");
            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = dataPoint;
            }            
            // IsCanStart stays false when no port model has arrived yet or the port is closed.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
        /// <summary>
        /// 查询产品信息命令
        /// </summary>
        private void QueryProInfo()
        {
            dataBLL.QueryProInfo();
        }
        /// <summary>
        /// 查询工作模式命令
        /// </summary>
        private void QueryWorkMode()
        {
            dataBLL.QueryWorkMode();
        }
        /// <summary>
        /// 配置网关网络状态命令
        /// </summary>
        private void SendDevNetStatus()
        {
            dataBLL.SendDevNetStatus();
        }
        /// <summary>
        /// 允许子设备入网命令
        /// </summary>
        private void AllowSubDevNet()
        {
            dataBLL.AllowSubDevNet();
        }
        /// <summary>
        /// 禁止子设备入网命令
        /// </summary>
        private void CloseSubDevNet()
        {
            dataBLL.CloseSubDevNet();
        }
        /// <summary>
        /// 查看选中子设备详情
        /// </summary>
        private void ViewSelectedDetails()
        {
            // Exactly one checked sub-device is needed. Zero or more than one shows a tip instead.
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (list.Count > 1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_SelectedOnlyOneSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            ViewDetails(list[0]);

        }
        /// <summary>
        /// 删除子设备命令
        /// </summary>
        private void DelSubDev()
        {
            // At least one checked sub-device is needed, and the BLL receives all of them.
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            dataBLL.DelSubDev(list);
        }
        /// <summary>
        /// 心跳查询命令
        /// </summary>
        private void CheckHeartbeat()
        {
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            dataBLL.CheckHeartbeat(list);
        }
        /// <summary>
        /// 上传子设备状态查命令
        /// </summary>
        private void QueryStatus()
        {
            dataBLL.QueryStatus();
        }
        /// <summary>
        /// 设备分组命令
        /// </summary>
        private void AddGroupDev()
        {
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_EnterGroupSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Every checked device has to be ungrouped. Example: three checked with one GroupId
            // "5" is rejected as a whole.
            if (list.FindIndex(p => !string.IsNullOrEmpty(p.GroupId)) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_DevHaveGroup"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            AddGroupIdWin win = new AddGroupIdWin();
            // ShowDialog returns bool?, so both false and null count as cancel.
            if (win.ShowDialog() != true)
            {
                return;
            }
            string id = win.GroupId;
            dataBLL.AddGroupDev(id, list);
        }
        /// <summary>
        /// 取消设备分组命令
        /// </summary>
        private void DelGroupDev()
        {
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_DelNoGroupSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The inverse of AddGroupDev: every checked device must already have a GroupId.
            if (list.FindIndex(p => string.IsNullOrEmpty(p.GroupId)) != -1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_DevHaveNoGroup"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            dataBLL.DelGroupDev(list);
        }
        /// <summary>
        /// 导入网关升级包
        /// </summary>
        private void ImportDevFile()
        {
            string path = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Only the path is stored here. StartUpgrade checks existence and length again, since
            // the file can change between import and upgrade.
            if (new FileInfo(path).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            DataModel.OtaUpgradeFilePath = path;
        }
        /// <summary>
        /// 导入子设备升级包
        /// </summary>
        private void ImportSubDevFile()
        {
            string path = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (new FileInfo(path).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            DataModel.SubOtaUpgradeFilePath = path;
        }
        /// <summary>
        /// OTA升级
        /// </summary>
        private void StartUpgrade()
        {
            // File.Exists returns false for a null or empty path, so a missing import shows
            // NoUpgradeFile.
            if (!File.Exists(DataModel.OtaUpgradeFilePath))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["NoUpgradeFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (new FileInfo(DataModel.OtaUpgradeFilePath).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            dataBLL.StartUpgrade();
        }
        /// <summary>
        /// 子设备OTA升级
        /// </summary>
        private void StartSubUpgrade()
        {
            if (!File.Exists(DataModel.SubOtaUpgradeFilePath))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["NoUpgradeFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (new FileInfo(DataModel.SubOtaUpgradeFilePath).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeFileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The checks run in order: file exists, file is not empty, then a target sub-device is
            // chosen. The first failure shows its tip and stops.
            if (DataModel.SubDevId == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubId"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            dataBLL.StartSubUpgrade();
        }
        /// <summary>
        /// 查询子设备DP状态命令
        /// </summary>
        private void QueryDpStatus()
        {
            // Exactly one checked sub-device is needed. Its own DataPointPath, which ImportDpFile
            // sets, decides which DP file is offered.
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_EnterSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (list.Count > 1)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_SelectedOnlyOneSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            SendDpStatus(list[0].SubId, list[0].DataPointPath);
        }
       /// <summary>
       /// 查询子网关DP状态命令
       /// </summary>
        private void QueryMainDpStatus()
        {
            // "0000" stands for the gateway here, as in Browse, and it uses the DP file path
            // stored when Browse loaded the file.
            SendDpStatus("0000", DataModel.DataPointPath);
        }
        /// <summary>
        /// 导入有变更的子设备DP点
        /// </summary>
        private void ImportDpFile()
        {
            // Between one and ten checked sub-devices are accepted.
            List<UiSubDevInfo> list = DataModel.SubDevInfoList.Where(p => p.IsChecked).ToList();
            if (list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_EnterSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (list.Count>10)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NotMoreThanTen"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            ImportDpFileWin win = new ImportDpFileWin(list);
            if (win.ShowDialog() != true)
            {
                return;
            }
            int index = 0;
            string errPath = "";
            bool isChange = false;
            // Walks every sub-device, not only the checked ones, and matches each by SubId against
            // the dialog's FileList. Devices not in FileList keep their current DP data.
            DataModel.SubDevInfoList.Cast<UiSubDevInfo>().ToList().ForEach(p =>
            {
                index = win.FileList.FindIndex(t => t.SubId == p.SubId);
                SubDevTempDpModel model = DataModel.SubDevDpList.FirstOrDefault(i => i.SubId == p.SubId);
                if (index != -1)
                {
                    isChange = true;
                    // An empty path in the dialog removes the device's DP path and its entry in
                    // SubDevDpList.
                    if (string.IsNullOrEmpty(win.FileList[index].DpFilePath))
                    {
                        p.DataPointPath = null;
                        if (model != null)
                        {
                            DataModel.SubDevDpList.Remove(model);
                        }
                    }
                    else
                    {
                        try
                        {
                            var dp = Function.JsonDiserialData<DpModel>(win.FileList[index].DpFilePath);
                            // The first import for a SubId creates its SubDevTempDpModel entry,
                            // and later imports overwrite DataPoint and DataPath in place.
                            if (model == null)
                            {
                                model = new SubDevTempDpModel();
                                model.SubId = p.SubId;
                                DataModel.SubDevDpList.Add(model);
                            }
                            model.DataPoint = dp;
                            model.DataPath = win.FileList[index].DpFilePath;
                            p.DataPointPath = win.FileList[index].DpFilePath;
                        }
                        catch (Exception dp)
                        {
                            CommonPara.Log.Error(CommonPara.DebugCloudName + "[" + win.FileList[index].DpFilePath + "]获取数据失败：" + dp);
                            errPath += win.FileList[index].DpFilePath + "\r\n";
                        }

                    }
                }
            });

            // Failed paths are listed one per line under the ErrTip_DpFileImportErr text in a
            // single message.
            if (!string.IsNullOrEmpty(errPath))
            {
                string msg = SingletonInfo.GetInstance().globalresdic["ErrTip_DpFileImportErr"].ToString() + "\r\n" + errPath;
                Messenger.Default.Send(msg, MessengerCmd.SendCommonMessageShow);
            }
            if (isChange)
            {
                // The whole SubDevDpList goes out on the token Browse uses for a single
                // SubDevTempDpModel. Messenger routes by message type as well as token, so the two
                // arrive as different message types.
                Messenger.Default.Send(DataModel.SubDevDpList, DataPointName + "_Dev");
            }

        }
        /// <summary>
        /// 发送子设备DP状态
        /// </summary>
        private void SendDpStatus(string id, string dpPath)
        {
            // A null, empty or missing path shows ErrTip_NoDpFile before any parse is tried.
            if (string.IsNullOrEmpty(dpPath) || !File.Exists(dpPath))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoDpFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            DpModel dpModel = null;
            try
            {
                // The file is read again on every query, so edits made on disk since import are
                // picked up.
                dpModel = Function.JsonDiserialData<DpModel>(dpPath);
            }
            catch (Exception e)
            {
                CommonPara.Log.Error(CommonPara.DebugCloudName + "-查询设备dp状态时，解析设备[" + id + "]功能文件错误：" + e);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_OpenDpFileErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            SelectDevDpWin win = new SelectDevDpWin(id, dpModel);
            if (win.ShowDialog() != true)
            {
                return;
            }
            // Collects the ids of the checked DP rows. Example: rows 1 and 3 checked gives [1, 3].
            // If none are checked, an empty list is still passed to the BLL.
            List<int> dpIdList = new List<int>();
            win.dpList.ForEach(p =>
            {
                if (p.IsChecked)
                {
                    dpIdList.Add(p.DpId);
                }
            });
            dataBLL.SendDpStatus(id, dpIdList);
        }
        #endregion

    }

}
