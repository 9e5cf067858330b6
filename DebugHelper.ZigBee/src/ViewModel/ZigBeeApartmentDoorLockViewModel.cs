/*
 * Acts as the view model for a simulated ZigBee apartment door lock, wiring UI commands and
 * messenger messages to a door-lock business object that talks over a serial port. The constructor
 * builds one shared LockModel and hands it to the business object, so both read and write the same
 * state. Register must run after the public message tokens and DpExceptionName are set, because
 * each subscription is keyed by the token's value at that moment. A port-open message connects the
 * server, Browse loads a data-point file that supplies the Pid, and Start only works once the port
 * is open. Start, Stop and the port handlers share the inherited isStart and isStopSend flags and
 * the stored serialPortModel.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.ZigBee.ViewModel
{
    public class ZigBeeApartmentDoorLockViewModel : BaseDataViewModel
    {
        #region 消息名称

        /// <summary>
        /// Messenger token that Start copies into the business object, along with the two ids below
        /// it; set it before Start.
        /// </summary>
        public string PwdManageUCInitId;

        public string TempPwdManageUCInitId;

        public string CardManagementUCInitId;

        /// <summary>
        /// Token for port open and close messages; Register reads it once, so changing it later
        /// does not move the subscription.
        /// </summary>
        public string SerialPortMessageId;

        /// <summary>
        /// Token for raw hex send requests, read once by Register.
        /// </summary>
        public string HexSendMessageId;
        #endregion

        #region 私有属性
        /// <summary>
        /// C端业务BLL
        /// </summary>
        private ZigBeeApartmentDoorLockBLL doorLockBll;

        /// <summary>
        /// 模块网络状态命令
        /// </summary>
        private string moduleNetStatusCmd;

        /// <summary>
        /// Backing field; the business object's DataModel holds the instance created in the
        /// constructor, so assigning a new LockModel later does not update the business object.
        /// </summary>
        private ZigBeeApartmentDoorLockModel doorLockModel;
        public ZigBeeApartmentDoorLockModel LockModel
        {
            get { return doorLockModel; }
            set
            {
                doorLockModel = value;
                RaisePropertyChanged(() => LockModel);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Order matters: the model exists before the business object so DataModel can point at it,
        /// and the OTA list and network text are filled before InitDataSet receives the model.
        /// </summary>
        public ZigBeeApartmentDoorLockViewModel()
        {
            LockModel = new ZigBeeApartmentDoorLockModel();
            LockModel.ProVer = "2.0.0";
            // Start parses this string into the single byte of the frame pattern, so "3" becomes {
            // 3 }.
            LockModel.Version = "3";
            doorLockBll = new ZigBeeApartmentDoorLockBLL();
            doorLockBll.DataModel = LockModel;
            LockModel.ChannelList = new ObservableCollection<int>();
            // Fills channels 11 through 26, which is 16 entries, and the next line selects 11 as
            // the default.
            for (int i = 11; i < 27; i++)
            {
                LockModel.ChannelList.Add(i);
            }
            LockModel.SelectedChannel = LockModel.ChannelList[0];
            SetSupportOtaFlag();
            // An empty argument makes the network status show the localized "Unknown" text.
            SetModuleNetStatus("");
            this.InitDataSet(LockModel);
        }

        #endregion

        public void Register()
        {
            // Chained assignment gives the business object and this view model the same
            // display-message token.
            doorLockBll.ShowMessageId = ToMainShowMsgUCId = MessengerCmd.ZigBeeMCUShowMsg;
            Messenger.Default.Register<SerialPortModel>(this, this.SerialPortMessageId, (msg) => { OpenMcuSever(msg); });
            Messenger.Default.Register<DebugHelper.Common.Enum.LanguageType>(this, DebugHelper.Common.MessengerCmd.ChangeLanguage, (msg) => { ChangeLanguage(msg); });
            Messenger.Default.Register<string>(this, DebugHelper.Common.MessengerCmd.ReportMdouleNetStatus, (msg) => { SetModuleNetStatus(msg); });

            // This token and the ones below are read from LockModel properties now, so later
            // changes to those properties need a fresh Register.
            Messenger.Default.Register<DynamicPwdUnlockModel>(this, LockModel.DynamicPwdUnlock, (msg) => { OpenDoor(msg); });


            Messenger.Default.Register<List<PasswordDetailModel>>(this, LockModel.PackageSizePasswordManagementId, (msg) => { SendPwdManageInfo(msg); });
            Messenger.Default.Register<LocalPwdChgModel>(this, "ZigBeeLockLocalPwdChgUC", (msg) => { ChangeLocalPwd(msg); });

            Messenger.Default.Register<List<TempPwdManagementModel>>(this, LockModel.TempPasswordManagementId, (msg) => { SendTempPwdManagementInfo(msg); });

            Messenger.Default.Register<List<RoomCardManagementModel>>(this, LockModel.CardManagementId, (msg) => { SendCardManagementInfo(msg); });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, ("ZigBeeDoorLockDpUCReportCmd"), (msg) => { ReportNormalInfo(msg); });
            Messenger.Default.Register<ReportDpInfo<DpTimeType>>(this, ("ZigBeeDoorLockDpUCReportExCmd"), (msg) => { ReportRecordInfo(msg); });
            // IsShowTest becomes true only when the received TestFuncStatus is Enable; any other
            // state hides the test area.
            Messenger.Default.Register<SendDataSetModel>(this, DebugHelper.Common.MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                this.sendDataSetModel = Function.Clone(msg);
                LockModel.IsShowTest = this.sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            });
            Messenger.Default.Register<List<byte[]>>(this, HexSendMessageId, (msg) => { this.SendHexCmd(msg); });

            // Both DP exception tokens join DpExceptionName with a command name, so the DP
            // exception control must publish with the same prefix.
            Messenger.Default.Register<List<string>>(this, DpExceptionName + DebugHelper.Common.MessengerCmd.SendDpException, (msg) => { this.SendDpExceptionCmd(msg); });
            Messenger.Default.Register<bool>(this, DpExceptionName + DebugHelper.Common.MessengerCmd.StopSendDpException, (msg) => { this.StopSendDpExceptionCmd(msg); });

            // Port-change messages carry a list of port names; CloseSerialPort reacts only when
            // the current port is in that list.
            Messenger.Default.Register<List<string>>(this, DebugHelper.Common.MessengerCmd.SerialPortChange, (msg) => { this.CloseSerialPort(msg); });
        }

        public void UnRegister()
        {
            // Removes every registration this instance made, whatever its token.
            Messenger.Default.Unregister(this);

        }


        /// <summary>
        /// The message is stored before validation, so an invalid message still replaces the stored
        /// port model and later handlers see it.
        /// </summary>
        private void OpenMcuSever(SerialPortModel msg)
        {
            this.serialPortModel = msg;
            if (this.serialPortModel == null || string.IsNullOrEmpty(this.serialPortModel.BaudRate) || string.IsNullOrEmpty(this.serialPortModel.ComPortName?.Text))
            {
                return;
            }
            doorLockBll.SerialPortName = this.serialPortModel.ComPortName.Text;
            // On open, the server is connected and started only if it is not already open, and is
            // then registered as the shared communication server.
            if (this.serialPortModel.comPortstate == true)
            {
                doorLockBll.McuSever = Function.Connect<ZigbeeMcuDoorClockSever>(this.serialPortModel.ComPortName.Text, int.Parse(this.serialPortModel.BaudRate));
                if (!doorLockBll.McuSever.ConnectEntity.IsOpen)
                {
                    doorLockBll.McuSever.Start();
                    CommonPara.SetCommunicationServer(doorLockBll.McuSever);
                }
                // Start is enabled only when the port is open and a Pid has been loaded; Browse
                // performs the mirror check from the other side.
                LockModel.IsCanStart = string.IsNullOrEmpty(LockModel.Pid) ? false : true;
            }
            else
            {
                // The close path uses the server created by an earlier open message.
                if (doorLockBll.McuSever.ConnectEntity.IsOpen)
                {
                    doorLockBll.McuSever.Stop();
                }
                // Resets the same UI flags as Stop but does not call the business object's Stop.
                if (isStart)
                {
                    LockModel.MainBtnName = "Start";
                    isStart = false;
                    LockModel.IsCanFunc = false;
                    isStopSend = true;
                }

            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="type"></param>
        private void ChangeLanguage(LanguageType type)
        {
            // The language argument is not read; both calls rebuild their display text from the
            // shared resource dictionary.
            SetSupportOtaFlag();
            SetModuleNetStatus(moduleNetStatusCmd);
        }

        /// <summary>
        /// 设置模块网络状态
        /// </summary>
        /// <param name="msg"></param>
        private void SetModuleNetStatus(string msg)
        {
            // An empty status shows "Unknown" but leaves the last key in moduleNetStatusCmd. After
            // "X" then "", the screen shows Unknown, yet a language change shows X's text again.
            if (string.IsNullOrEmpty(msg))
            {
                LockModel.NetWorkStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                return;
            }
            moduleNetStatusCmd = msg;
            // The incoming status string itself is the resource key for the displayed text.
            LockModel.NetWorkStatus = SingletonInfo.GetInstance().globalresdic[moduleNetStatusCmd].ToString();
        }
        /// <summary>
        /// 设置是否支持Ota
        /// </summary>
        private void SetSupportOtaFlag()
        {
            // Rebuilds the Yes/No list in the current language while keeping the user's choice by
            // key, defaulting to 1 on first use.
            if (LockModel.SupportOtaList == null)
            {
                LockModel.SupportOtaList = new ObservableCollection<ComboBoxInfoModel<int>>();
            }
            int selectValue = 1;
            if (LockModel.SupportOtaValue != null)
            {
                // The key is read before Clear, because Clear discards the old items the current
                // selection points to.
                selectValue = LockModel.SupportOtaValue.Key;
            }
            LockModel.SupportOtaList.Clear();
            LockModel.SupportOtaList.Add(new ComboBoxInfoModel<int>() { Key = 1, DisplayName = SingletonInfo.GetInstance().globalresdic["YES"].ToString() });
            LockModel.SupportOtaList.Add(new ComboBoxInfoModel<int>() { Key = 0, DisplayName = SingletonInfo.GetInstance().globalresdic["NO"].ToString() });
            // Only key 1 maps to the first (YES) item; any other saved key, such as 0, selects the
            // second (NO) item.
            if (selectValue == 1)
            {
                LockModel.SupportOtaValue = LockModel.SupportOtaList[0];
            }
            else
            {
                LockModel.SupportOtaValue = LockModel.SupportOtaList[1];
            }
        }
        /// <summary>
        /// 动态密码解锁
        /// </summary>
        /// <param name="model"></param>
        private void OpenDoor(DynamicPwdUnlockModel model)
        {
            // An empty dynamic password shows the Message15 prompt and sends nothing.
            if (string.IsNullOrEmpty(model.InputDynamicPassword))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Message15"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            List<string> pwdList = new List<string>();
            // Collects every admin password in list order and passes them with the typed password
            // to the business object.
            model.AdminList.Cast<AdminPwdModel>().ToList().ForEach(p => { pwdList.Add(p.Password); });
            doorLockBll.DynamicPasswordUnlock(model.InputDynamicPassword, pwdList);
        }

        /// <summary>
        /// 设置Otad
        /// </summary>
        /// <param name="model"></param>
        private void SetOtaInfo(OTAUpgradeModel model)
        {
            // Fills the two fields that OTAContentReq and OTAResultReport require to be non-empty.
            LockModel.FirmwarePid = model.Pid;
            LockModel.UpgradeVer = model.UpgradeVer;
        }

        /// <summary>
        /// 发送密码管理信息
        /// </summary>
        /// <param name="list"></param>
        private void SendPwdManageInfo(List<PasswordDetailModel> list)
        {
            // A null or empty list shows "ReportNull" and sends nothing.
            if (list == null || list.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ReportNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            // If any entry has OperationId 1 and no password, the whole list is rejected with the
            // "EnterPwd" message.
            if (list.Exists(p => p.OperationId == 1 && string.IsNullOrEmpty(p.Password)))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBll.SendPwdManageInfo(list);
        }

        /// <summary>
        /// 更改本地密码
        /// </summary>
        /// <param name="pwd"></param>
        private void ChangeLocalPwd(LocalPwdChgModel pwd)
        {
            // Passed through without checks; validation, if any, happens in the business object.
            doorLockBll.ChangeLocalPwd(pwd);
        }
        /// <summary>
        /// 发送APP临时密码管理信息
        /// </summary>
        /// <param name="pwd"></param>
        private void SendTempPwdManagementInfo(List<TempPwdManagementModel> pwd)
        {
            // Passed through without checks.
            doorLockBll.SendTempPwdManagementInfo(pwd);
        }
        /// <summary>
        /// 发送门卡信息
        /// </summary>
        /// <param name="card"></param>
        private void SendCardManagementInfo(List<RoomCardManagementModel> card)
        {
            // Passed through without checks.
            doorLockBll.SendCardManagementInfo(card);
        }

        /// <summary>
        /// 上报DP信息
        /// </summary>
        /// <param name="dpInfo"></param>
        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // When the server connection is not open the report is dropped without a message; this
            // needs a server created by an earlier port-open message.
            if (!this.doorLockBll.McuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Normal reports use time type 0 and DpDataType.Normal, with the business object's
            // ReportCmd as the frame command.
            this.ReportDpInfo(dpInfo.Cast<DPCmdInfo>()?.ToList(), doorLockBll.ReportCmd, 0, DpDataType.Normal);
        }

        /// <summary>
        /// 上报记录DP信息
        /// </summary>
        /// <param name="model"></param>
        private void ReportRecordInfo(ReportDpInfo<DpTimeType> model)
        {
            if (!this.doorLockBll.McuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Record reports pass the enum time type as an int and keep the data type that came
            // with the message.
            this.ReportDpInfo(model?.DPCmdInfoList.Cast<DPCmdInfo>()?.ToList(), doorLockBll.ReportCmd, (int)model.TimeType, model.DataType);
        }

        /// <summary>
        /// 发送Hex命令
        /// </summary>
        /// <param name="list"></param>
        private void SendHexCmd(List<byte[]> list)
        {
            // Same open-connection gate as the reports; the base method sends each byte array
            // through the server's SendData.
            if (!this.doorLockBll.McuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            this.SendHexCmdInfo(list, doorLockBll.McuSever.SendData);
        }


        /// <summary>
        /// 发送DP异常上报命令
        /// </summary>
        /// <param name="list"></param>
        private void SendDpExceptionCmd(List<string> list)
        {
            // Passes the server's SendData to the inherited sender; the matching stop message is
            // handled by StopSendDpExceptionCmd.
            this.SendDpExceptionCmd(list, doorLockBll.McuSever.SendData);

        }


        #region 关闭串口

        /// <summary>
        /// 关闭串口
        /// </summary>
        /// <param name="names"></param>
        private void CloseSerialPort(List<string> names)
        {
            // Does nothing until a port-open message has stored a port with a name.
            if (this.serialPortModel == null || this.serialPortModel.ComPortName == null || string.IsNullOrEmpty(this.serialPortModel.ComPortName.Text))
            {
                return;
            }
            // Uses an exact name match against the changed ports; on a match the business object
            // closes the port, then Stop resets the UI state.
            if (names.Contains(this.serialPortModel.ComPortName.Text))
            {
                this.doorLockBll.CloseSerialPort(this.serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                Stop();
            }
        }

        #endregion

        #region 界面按钮命令
        /// <summary>
        /// 浏览按钮命令
        /// </summary>
        private RelayCommand _browseCommand;

        /// <summary>
        /// [Browse]
        /// </summary>
        public RelayCommand BrowseCommand
        {
            // The getter never stores the command it creates, so each read returns a new
            // RelayCommand unless the setter has supplied one; the other command properties follow
            // the same pattern.
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }


        /// <summary>
        /// 开始按钮命令
        /// </summary>
        private RelayCommand _startCommand;

        /// <summary>
        /// [Start]  
        /// </summary>
        public RelayCommand StartCommand
        {
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        /// <summary>
        /// 查询模块网络状态
        /// </summary>
        private RelayCommand _queryNetworkCommand;

        /// <summary>
        /// [QueryNetwork]  
        /// </summary>
        public RelayCommand QueryNetworkCommand
        {
            get { return _queryNetworkCommand ?? new RelayCommand(QueryNetworkStatus); }
            set { _queryNetworkCommand = value; }
        }

        /// <summary>
        /// 唤醒模块
        /// </summary>
        private RelayCommand _wakeModuleCommand;

        /// <summary>
        /// [WakeModule]  
        /// </summary>
        public RelayCommand WakeModuleCommand
        {
            get { return _wakeModuleCommand ?? new RelayCommand(WakeUpModule); }
            set { _wakeModuleCommand = value; }
        }


        /// <summary>
        /// 功能测试
        /// </summary>
        private RelayCommand _functionTestCommand;

        /// <summary>
        /// [FunctionTest]  
        /// </summary>
        public RelayCommand FunctionTestCommand
        {
            get { return _functionTestCommand ?? new RelayCommand(FunctionTest); }
            set { _functionTestCommand = value; }
        }
        /// <summary>
        /// 同步时间
        /// </summary>
        private RelayCommand _syncTimeCommand;

        /// <summary>
        /// [SyncTime]  
        /// </summary>
        public RelayCommand SyncTimeCommand
        {
            get { return _syncTimeCommand ?? new RelayCommand(SyncTime); }
            set { _syncTimeCommand = value; }
        }

        /// <summary>
        /// 通过离线密码开锁
        /// </summary>
        private RelayCommand _outLineCommond;

        /// <summary>
        /// [OutLineCommond]  
        /// </summary>
        public RelayCommand OutLineCommond
        {
            get { return _outLineCommond ?? new RelayCommand(OpenDoorByOutLinePwd); }
            set { _outLineCommond = value; }
        }

        /// <summary>
        /// OTA内容请求
        /// </summary>
        private RelayCommand _otaContentReqCommond;

        /// <summary>
        /// [_otaContentReqCommond]  
        /// </summary>
        public RelayCommand OTAContentReqCommond
        {
            get { return _otaContentReqCommond ?? new RelayCommand(OTAContentReq); }
            set { _otaContentReqCommond = value; }
        }

        /// <summary>
        /// OTA结果汇报
        /// </summary>
        private RelayCommand _otaResultReportCommond;

        /// <summary>
        /// [_otaResultReportCommond]  
        /// </summary>
        public RelayCommand OTAResultReportCommond
        {
            get { return _otaResultReportCommond ?? new RelayCommand(OTAResultReport); }
            set { _otaResultReportCommond = value; }
        }


        /// <summary>
        /// 参数配置
        /// </summary>
        private RelayCommand _configModueCommand;

        /// <summary>
        /// [ConfigModueCommand]  
        /// </summary>
        public RelayCommand ConfigModueCommand
        {
            get { return _configModueCommand ?? new RelayCommand(ConfigModule); }
            set { _configModueCommand = value; }
        }
        /// <summary>
        /// 重启
        /// </summary>
        private RelayCommand _resetModuleCommand;

        /// <summary>
        /// [ResetModuleCommand]  
        /// </summary>
        public RelayCommand ResetModuleCommand
        {
            get { return _resetModuleCommand ?? new RelayCommand(ResetModule); }
            set { _resetModuleCommand = value; }
        }
        /// <summary>
        /// 恢复出厂
        /// </summary>
        private RelayCommand _restoreModuleCommand;

        /// <summary>
        /// [RestoreModuleCommand]  
        /// </summary>
        public RelayCommand RestoreModuleCommand
        {
            get { return _restoreModuleCommand ?? new RelayCommand(RestoreModule); }
            set { _restoreModuleCommand = value; }
        }
        /// <summary>
        /// 浏览选择数据点文件
        /// </summary>
        private void Browse()
        {
            // A cancelled or empty selection returns with the current path and data point left
            // unchanged.
            string path = FileHelp.BrowseRetFilePath();

            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The path is shown before parsing; each failure below clears both the path and the
            // data point.
            this.LockModel.DataPointPath = path;
            try
            {
                this.dataPoint = Function.JsonDiserialData<DpModel>(path);
            }
            catch (Exception ex)
            {
                this.LockModel.DataPointPath = null;
                this.dataPoint = null;
                DebugHelper.Common.CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file without Pro_Key is rejected, because that key becomes the Pid that Start
            // depends on.
            if (string.IsNullOrEmpty(this.dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                this.dataPoint = null;
                this.LockModel.DataPointPath = null;
                return;
            }

            ////给pid和是否可以开始赋值
            this.LockModel.Pid = this.dataPoint.Pro_Key;
            // False until a port-open message arrives, so choosing a file before opening the port
            // leaves Start disabled.
            this.LockModel.IsCanStart = this.serialPortModel?.comPortstate ?? false;

            // Both the DP report control and the DP exception control receive the same loaded
            // model.
            Messenger.Default.Send(this.dataPoint, ("ZigBeeDoorLockDpUC"));
            Messenger.Default.Send(this.dataPoint, DpExceptionName);
        }

        /// <summary>
        /// 开始或结束
        /// </summary>
        private void Start()
        {
            // Acts as a toggle: when not started it starts, otherwise it runs Stop.
            if (isStart == false)
            {
                // This reads the port model stored by OpenMcuSever.
                if (!this.serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Version is parsed as an int and cast to one byte, for example "3" becomes 0x03.
                doorLockBll.SetFramePattern(new byte[] { (byte)int.Parse(LockModel.Version) });
                doorLockBll.SupportOtaFlag = LockModel.SupportOtaValue.Key;
                // Clears the OTA info from a previous session, so the OTA commands refuse to run
                // until new values are set.
                LockModel.FirmwarePid = "";
                LockModel.UpgradeVer = "";
                // The three control ids are copied before the business object's Start, so it uses
                // the current tokens.
                doorLockBll.PwdManageUCInitId = this.PwdManageUCInitId;
                doorLockBll.TempPwdManageUCInitId = this.TempPwdManageUCInitId;
                doorLockBll.CardManagementUCInitId = this.CardManagementUCInitId;
                doorLockBll.Start();
                // The button label and the isStart and isStopSend flags must stay in step; Stop
                // and the port-close path reset the same set.
                LockModel.MainBtnName = "Stop";
                isStart = true;
                LockModel.IsCanFunc = true;
                isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// 执行结束操作
        /// </summary>
        private void Stop()
        {
            // The business object stops first, then the UI returns to its not-started state; Start
            // and CloseSerialPort both call this.
            doorLockBll.Stop();
            LockModel.MainBtnName = "Start";
            isStart = false;
            LockModel.IsCanFunc = false;
            isStopSend = true;
        }
        /// <summary>
        /// 模块网络状态P1 0x01 命令
        /// </summary>
        private void QueryNetworkStatus()
        {
            // Pass-through to the business object.
            doorLockBll.QueryNetworkStatus();
        }
        /// <summary>
        /// 唤醒模块
        /// </summary>
        private void WakeUpModule()
        {
            // Pass-through to the business object.
            doorLockBll.WakeUpModule();
        }

        /// <summary>
        /// 功能测试命令
        /// </summary>
        private void FunctionTest()
        {
            // Sends the selected channel, which is one of 11 to 26 from the constructor's list.
            doorLockBll.FunctionTest(this.LockModel.SelectedChannel);
        }
        /// <summary>
        /// 同步时间命令
        /// </summary>
        private void SyncTime()
        {
            // Pass-through to the business object.
            doorLockBll.SyncTime();
        }

        /// <summary>
        /// 通过离线密码开锁
        /// </summary>
        private void OpenDoorByOutLinePwd()
        {
            // An empty offline password shows the same Message15 prompt as the dynamic password
            // path.
            if (string.IsNullOrEmpty(this.LockModel.OutLinePwd))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Message15"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            this.doorLockBll.OpenDoorByOutLinePwd(this.LockModel.OutLinePwd);
        }

        /// <summary>
        /// OTA内容请求
        /// </summary>
        private void OTAContentReq()
        {
            // Checks run in order: Pid, version, offset, size. The first empty one shows its
            // message and stops, and offset and size are passed as raw strings.
            if (string.IsNullOrEmpty(this.LockModel.FirmwarePid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(this.LockModel.UpgradeVer))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(this.LockModel.PackageOffset))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OffsetNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(this.LockModel.PackageSize))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PackageSizeNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBll.OTAContentReq(this.LockModel.PackageOffset, this.LockModel.PackageSize);
        }

        /// <summary>
        /// OTA结果汇报
        /// </summary>
        private void OTAResultReport()
        {
            // Needs only the Pid and version, not the package offset or size.
            if (string.IsNullOrEmpty(this.LockModel.FirmwarePid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(this.LockModel.UpgradeVer))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(), DebugHelper.Common.MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBll.OTAResultReport();
        }
        /// <summary>
        /// 参数配置
        /// </summary>
        private void ConfigModule()
        {
            // Pass-through to the business object.
            doorLockBll.ConfigModule();
        }
        /// <summary>
        /// 重启
        /// </summary>
        private void ResetModule()
        {
            // Pass-through to the business object.
            doorLockBll.ResetModule();
        }
        /// <summary>
        /// 恢复出厂
        /// </summary>
        private void RestoreModule()
        {
            // Pass-through to the business object.
            doorLockBll.RestoreModule();
        }
        #endregion
    }
}
