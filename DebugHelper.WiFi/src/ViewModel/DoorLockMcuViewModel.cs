/*
 * Backs the WiFi door-lock MCU simulator screen: it holds a shared DoorLockMcuModel for binding
 * and forwards user commands and messenger traffic to a DoorLockMcuBLL. The owner sets the
 * message-token fields and calls Register, which subscribes handlers for serial-port state,
 * language, data-point selection, reports, hex and exception sends, schedule details and port
 * removal. A serial-port message opens or closes the MCU server. Browse loads the data-point JSON
 * and sets the Pid. Start then begins the session, and the command methods are accepted only while
 * it runs. The isStart, isStopSend and serialPortModel fields carry the session state between
 * these steps.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using DebugHelper.WiFi.View;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Binding = System.Windows.Data.Binding;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace DebugHelper.WiFi.ViewModel
{
    public class DoorLockMcuViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Message tokens that the owning view fills in before Register, because Register builds
        /// its tokens from these values when it runs and later changes are not seen.
        /// </summary>
        public string SerialPortMessageId;
        public string DataPointMessageId;
        public string InitSelectDpMessageId;
        public string DpReportUCName;
        public string HexSendUCName;

        private DoorLockMcuBLL doorLockBLL;
        /// <summary>
        /// Default tokens for dynamic-password and DP-selection messages; they can be replaced, but
        /// only before Register for the change to take effect.
        /// </summary>
        public string DynamicPasswordMessageId = "WiFiMcuDoorLockDynamicPwdCommond";
        public string SelectDpMessageId = "WiFiMcuDoorLockSelectDpCommond";
        private DoorLockMcuModel _mcuModel;
        /// <summary>
        /// The model is shared by reference with doorLockBLL in the constructor, so setting a new
        /// instance here does not update the BLL's DataModel.
        /// </summary>
        public DoorLockMcuModel McuModel
        {
            get
            {
                return _mcuModel;
            }
            set
            {
                _mcuModel = value;
                RaisePropertyChanged(() => McuModel);
            }
        }

        /// <summary>
        /// Ids and names of the data points the user picked, filled by SelectDpMessageId messages
        /// and cleared whenever a new data-point file is loaded; GetDpCache reads it when not
        /// querying all points.
        /// </summary>
        private List<SourceData> selectedDpList = new List<SourceData>();

        /// <summary>
        /// Seeds the protocol, version and upgrade-version defaults, runs InitDataSet on the model,
        /// then gives the same instance to the BLL so both read and write one model.
        /// </summary>
        public DoorLockMcuViewModel()
        {
            doorLockBLL = new DoorLockMcuBLL();
            McuModel = new DoorLockMcuModel();
            McuModel.ProVer = "1.0.0";
            McuModel.Version = "0";
            McuModel.ProUpagdeVer = "2.0.0";
            InitDataSet(McuModel);
            doorLockBLL.DataModel = McuModel;
        }

        /// <summary>
        /// Passes the token the BLL uses to send temporary-password results.
        /// </summary>
        public void SetTempPwdMessageId(string id)
        {
            doorLockBLL.SendTempPwdMessageId = id;
        }

        /// <summary>
        /// The assignment chain gives the BLL's ShowMessageId and this view model's
        /// ToMainShowMsgUCId the same WiFiMCUShowMsg token, so both show messages in one place.
        /// </summary>
        public void Register()
        {
            doorLockBLL.ShowMessageId = ToMainShowMsgUCId = MessengerCmd.WiFiMCUShowMsg;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortMessageId, (msg) =>
            {
                OpenMcuSever(msg);
            });

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                // Keeps a cloned copy of the settings, so later changes to the sender's object do
                // not reach this view model; only Enable turns the test panel on.
                sendDataSetModel = Function.Clone(msg);
                McuModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable ? true : false;
            });

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });

            Messenger.Default.Register<DynamicPwdUnlockModel>(this, DynamicPasswordMessageId, (msg) =>
            {
                ChcekDynamicPassword(msg);
            });

            Messenger.Default.Register<List<SourceData>>(this, SelectDpMessageId, (msg) =>
            {
                SetSelectedDpList(msg);
            });

            // Both report tokens are DpReportUCName plus a suffix: "ReportExCmd" carries timed or
            // record reports and "ReportCmd" carries plain DP lists.
            Messenger.Default.Register<ReportDpInfo<WiFiDoorLockDpTimeType>>(this, DpReportUCName + "ReportExCmd", (msg) =>
            {
                ReportRecordInfo(msg);
            });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DpReportUCName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });

            Messenger.Default.Register<List<byte[]>>(this, HexSendUCName, (msg) =>
            {
                SendHexCmd(msg);
            });

            Messenger.Default.Register<List<string>>(this, DpExceptionName + MessengerCmd.SendDpException, (msg) =>
            {
                SendDpExceptionCmd(msg);
            });

            Messenger.Default.Register<bool>(this, DpExceptionName + MessengerCmd.StopSendDpException, (msg) =>
            {
                StopSendDpExceptionCmd(msg);
            });

            Messenger.Default.Register<TempPwdModel>(this, "ViewScheduleDetails", (msg) =>
             {
                 ViewScheduleDetails(msg);
             });

            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// Drops every messenger registration made for this instance, whatever its token.
        /// </summary>
        public void UnRegister()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// The message is stored before validation, so an incomplete model still replaces the
        /// previous one. It returns early when the model is null, the baud rate is empty or no port
        /// name is set. An open state connects and starts the WiFiMCUSever, for example "COM3" at
        /// int.Parse("115200"), and registers it as the shared communication server only if it was
        /// not already open. A closed state stops the server and resets the session flags.
        /// </summary>
        private void OpenMcuSever(SerialPortModel msg)
        {
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            doorLockBLL.SerialPortName = serialPortModel.ComPortName.Text;

            if (serialPortModel.comPortstate == true)
            {
                doorLockBLL.McuSever = Function.Connect<WiFiMCUSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!doorLockBLL.McuSever.ConnectEntity.IsOpen)
                {
                    doorLockBLL.McuSever.Start();
                    CommonPara.SetCommunicationServer(doorLockBLL.McuSever);
                }

                // Start becomes available only after a data-point file has supplied a Pid;
                // otherwise Browse enables it later.
                McuModel.IsCanStart = !string.IsNullOrEmpty(McuModel.Pid) ? true : false;
            }
            else
            {
                if (doorLockBLL.McuSever.ConnectEntity.IsOpen)
                {
                    doorLockBLL.McuSever.Stop();
                }

                // Stopping the port mid-session clears the same flags that Stop clears, but
                // without calling doorLockBLL.Stop.
                if (isStart)
                {
                    McuModel.MainBtnName = "Start";
                    isStart = false;
                    McuModel.IsCanFunc = false;
                    isStopSend = true;
                }

            }

        }

        private void ChangeLanguage(LanguageType type)
        {
            ChangeTempPwdShow();
        }

        /// <summary>
        /// Rebuilds the localized display strings of each temporary password after a language
        /// change. EffectiveTimes 0 shows the "NO" text and any other count, such as 3, shows
        /// "YES". CurrentStatus 0 shows "Valid" and any other value shows "Invalid".
        /// </summary>
        private void ChangeTempPwdShow()
        {
            if (McuModel.TempPwdList == null || McuModel.TempPwdList.Count <= 0)
            {
                return;
            }
            foreach (var p in McuModel.TempPwdList)
            {
                var pwd = p;
                pwd.EffectiveTimesShow = pwd.EffectiveTimes == 0 ? SingletonInfo.GetInstance().globalresdic["NO"].ToString() :
                    SingletonInfo.GetInstance().globalresdic["YES"].ToString();
                p.CurrentStatusShow = p.CurrentStatus == 0 ?
                    SingletonInfo.GetInstance().globalresdic["Valid"].ToString() : SingletonInfo.GetInstance().globalresdic["Invalid"].ToString();
            }
        }

        private void ChcekDynamicPassword(DynamicPwdUnlockModel pwdList)
        {
            doorLockBLL?.ChcekDynamicPassword(pwdList);
        }

        /// <summary>
        /// Replaces the selection instead of merging, so each message carries the complete current
        /// choice.
        /// </summary>
        private void SetSelectedDpList(List<SourceData> list)
        {
            selectedDpList.Clear();
            selectedDpList.AddRange(list);
        }

        #region 发送DP点数据
        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            if (!doorLockBLL.McuSever.ConnectEntity.IsOpen)
                return;
            // Plain data-point reports always go out as Normal, with no time. Timed or record
            // reports arrive through ReportRecordInfo instead.
            ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), doorLockBLL.ReportCmd, (int)WiFiDoorLockDpTimeType.None, DpDataType.Normal);
        }

        /// <summary>
        /// Unlike ReportNormalInfo, the time type and data type come from the message itself; both
        /// paths do nothing while the server connection is closed.
        /// </summary>
        private void ReportRecordInfo(ReportDpInfo<WiFiDoorLockDpTimeType> model)
        {
            if (!doorLockBLL.McuSever.ConnectEntity.IsOpen)
                return;
            ReportDpInfo(model.DPCmdInfoList.Cast<DPCmdInfo>().ToList( ), doorLockBLL.ReportCmd, (int)model.TimeType, model.DataType);
        }

        #endregion

        #region 发送16进制数据
        /// <summary>
        /// Each byte array in the list goes to the shared send helper, with the server's SendData
        /// as the sink; nothing is sent while the port is closed.
        /// </summary>
        private void SendHexCmd(List<byte[]> msg)
        {
            if (!doorLockBLL.McuSever.ConnectEntity.IsOpen)
                return;
            SendHexCmdInfo(msg, doorLockBLL.McuSever.SendData);
        }
        #endregion

        #region 发送Dp异常数据
        /// <summary>
        /// Hands the exception DP list to the base helper with the MCU server's SendData as the
        /// sink.
        /// </summary>
        private void SendDpExceptionCmd(List<string> list)
        {
            SendDpExceptionCmd(list, doorLockBLL.McuSever.SendData);
        }
        #endregion

        /// <summary>
        /// ShowDialog blocks this handler until the schedule window is closed.
        /// </summary>
        private void ViewScheduleDetails(TempPwdModel pwd)
        {
            ScheduleTempPwdWin win = new ScheduleTempPwdWin(pwd);
            win.ShowDialog();
        }

        /// <summary>
        /// Reacts to a list of ports that went away, for example ["COM3","COM5"] while the session
        /// uses "COM3": the BLL closes that port and the session is stopped. A port not in the
        /// list, or no selected port, leaves everything running.
        /// </summary>
        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }

            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                doorLockBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                Stop();
            }
        }

        #region 命令

        /// <summary>
        /// Each command getter returns the assigned command, or, when none was set, a new
        /// RelayCommand bound to the matching method.
        /// </summary>
        private RelayCommand _startCommand;

        public RelayCommand StartCommand
        {
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        private RelayCommand _browseCommand;

        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }

        private RelayCommand _resetCommand;

        public RelayCommand ResetCommand
        {
            get { return _resetCommand ?? new RelayCommand(ResetWiFi); }
            set { _resetCommand = value; }
        }

        private RelayCommand _apModelCommand;

        public RelayCommand ApModelCommand
        {
            get { return _apModelCommand ?? new RelayCommand(SetAPModel); }
            set { _apModelCommand = value; }
        }

        private RelayCommand _ezModelCommand;

        public RelayCommand EzModelCommand
        {
            get { return _ezModelCommand ?? new RelayCommand(SetEZModel); }
            set { _ezModelCommand = value; }
        }

        private RelayCommand _localTimeCommand;

        public RelayCommand LocalTimeCommand
        {
            get { return _localTimeCommand ?? new RelayCommand(GetLocalTime); }
            set { _localTimeCommand = value; }
        }

        private RelayCommand _greenTimeCommand;

        public RelayCommand GreenTimeCommand
        {
            get { return _greenTimeCommand ?? new RelayCommand(GetGreenTime); }
            set { _greenTimeCommand = value; }
        }

        private RelayCommand _funcTestCommand;

        public RelayCommand FuncTestCommand
        {
            get { return _funcTestCommand ?? new RelayCommand(FuncTest); }
            set { _funcTestCommand = value; }
        }

        private RelayCommand _rssiQueryCommand;

        public RelayCommand RssiQueryCommand
        {
            get { return _rssiQueryCommand ?? new RelayCommand(QueryRssi); }
            set { _rssiQueryCommand = value; }
        }

        private RelayCommand _wifiFirmwareUpgradeCommand;

        public RelayCommand WiFiFirmwareUpgradeCommand
        {
            get { return _wifiFirmwareUpgradeCommand ?? new RelayCommand(UpgradeWiFiFirmware); }
            set { _wifiFirmwareUpgradeCommand = value; }
        }

        private RelayCommand _mcuFirmwareUpgradeCommand;

        public RelayCommand McuFirmwareUpgradeCommand
        {
            get { return _mcuFirmwareUpgradeCommand ?? new RelayCommand(UpgradeMcuFirmware); }
            set { _mcuFirmwareUpgradeCommand = value; }
        }

        private RelayCommand _reqTempPwdCommand;

        public RelayCommand ReqTempPwdCommand
        {
            get { return _reqTempPwdCommand ?? new RelayCommand(ReqTempPwd); }
            set { _reqTempPwdCommand = value; }
        }

        private RelayCommand _dpCacheCommand;

        public RelayCommand DpCacheCommand
        {
            get { return _dpCacheCommand ?? new RelayCommand(GetDpCache); }
            set { _dpCacheCommand = value; }
        }

        private RelayCommand _reprotSnCommand;

        public RelayCommand ReprotSnCommand
        {
            get { return _reprotSnCommand ?? new RelayCommand(ReprotSn); }
            set { _reprotSnCommand = value; }
        }

        private RelayCommand _reportOffLineDynamicPwdCommand;

        public RelayCommand ReportOffLineDynamicPwdCommand
        {
            get { return _reportOffLineDynamicPwdCommand ?? new RelayCommand(ReportOffLineDynamicPwd); }
            set { _reportOffLineDynamicPwdCommand = value; }
        }
        #endregion

        #region 函数
        /// <summary>
        /// Acts as a toggle: the first call starts a session and the next call stops it. Starting
        /// needs an open port; otherwise it shows the "OpenPort" message. The frame pattern and Pid
        /// must reach the BLL before doorLockBLL.Start, which uses them.
        /// </summary>
        private void Start()
        {
            if (!isStart)
            {
                if (!serialPortModel.comPortstate)
                {

                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                doorLockBLL.SetFramePattern(McuModel.Version);
                doorLockBLL.Pid = McuModel.Pid;
                doorLockBLL.Start();
                McuModel.MainBtnName = "Stop";
                isStart = true;
                McuModel.IsCanFunc = true;
                isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Shared by the Stop button path and by port removal; it resets the button text, the
        /// function flags and the stop-send flag together.
        /// </summary>
        private void Stop()
        {
            doorLockBLL.Stop();
            McuModel.MainBtnName = "Start";
            isStart = false;
            McuModel.IsCanFunc = false;
            isStopSend = true;
        }

        /// <summary>
        /// Loads a data-point JSON file chosen by the user. The path is shown at once but cleared
        /// again if parsing fails or Pro_Key is empty, so a bad file leaves no data point loaded.
        /// On success the Pid comes from Pro_Key, the model goes to the data-point view and the
        /// exception view, and each DP becomes a selectable entry, for example Id 101 named "lock"
        /// becomes Key "101", Value "lock".
        /// </summary>
        private void Browse()
        {
            string path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path))
                return;

            McuModel.DataPointPath = path;
            try
            {
                dataPoint = Function.JsonDiserialData<DpModel>(path);
            }
            catch (System.Exception ex)
            {
                McuModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                McuModel.DataPointPath = null;
                return;
            }
            McuModel.Pid = dataPoint.Pro_Key;
            Messenger.Default.Send(dataPoint, DataPointMessageId);
            // Old selections refer to the previous file's DP ids, so they are dropped before the
            // new list is published.
            selectedDpList.Clear();
            List<SourceData> srcList = new List<SourceData>();
            if (dataPoint?.Dp_Data?.Count > 0)
            {
                dataPoint.Dp_Data.ForEach( p =>
                {
                    srcList.Add(new SourceData() { Key = p.Id.ToString( ), Value = p.Name });
                });
            }
            Messenger.Default.Send(srcList, InitSelectDpMessageId);
            Messenger.Default.Send(dataPoint, DpExceptionName);
            if (doorLockBLL != null)
                doorLockBLL.DataPoint = dataPoint;
            // Pid is set by this point, so Start is enabled exactly when the serial port is open.
            McuModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        private void ResetWiFi() //重置模块
        {
            doorLockBLL?.ResetWiFi();
        }

        private void SetAPModel() //设置AP模式
        {
            doorLockBLL?.SetAPModel();
        }

        private void SetEZModel() //设置EZ模式
        {
            doorLockBLL?.SetEZModel();
        }

        private void GetLocalTime()  //获取本地时间
        {
            doorLockBLL?.GetLocalTime();
        }

        private void GetGreenTime()  //获取格林时间
        {
            doorLockBLL?.GetGreenTime();
        }

        private void FuncTest()  //功能测试
        {
            doorLockBLL?.FuncTest();
        }

        private void QueryRssi() //获取WiFi信号强度
        {
            doorLockBLL?.QueryRssi();
        }

        private void UpgradeWiFiFirmware()  //WiFi固件升级
        {
            doorLockBLL?.UpgradeWiFiFirmware();
        }

        private void UpgradeMcuFirmware()  //单片机固件升级
        {            
            doorLockBLL?.UpgradeMcuFirmware();
        }

        /// <summary>
        /// Clears only the display that belongs to the selected group type, so old results are not
        /// shown while the new request is pending. Single clears the password text and end time,
        /// Multi the list and Schedule the schedule list.
        /// </summary>
        private void ReqTempPwd()  //获取临时密码
        {
            if (McuModel.TempPwdType == TempPwdGroupType.Single)
            {
                McuModel.TempPwd = "";
                McuModel.TempPwdEndTime = "";
            }
            else if (McuModel.TempPwdType == TempPwdGroupType.Multi)
            {
                McuModel.TempPwdList?.Clear();
            }
            else if (McuModel.TempPwdType == TempPwdGroupType.Schedule)
            {
                McuModel.TempPwdScheduleList?.Clear();
            }
            doorLockBLL?.ReqTempPwd(McuModel.TempPwdType);            
        }

        /// <summary>
        /// All queries every cached DP. Any other selection type needs at least one DP chosen
        /// through SelectDpMessageId and otherwise shows "DpNull".
        /// </summary>
        private void GetDpCache()  //获取Dp缓存
        {
            if (McuModel.SelectedType == SelectType.All)
            {
                doorLockBLL?.GetAllDpCache();
                return;
            }
            else
            {
                if (selectedDpList.Count <= 0)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["DpNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                doorLockBLL?.GetDpCache(selectedDpList);
            }
        }

        /// <summary>
        /// The serial number must be present and at most 32 characters long: 32 characters are
        /// sent, 33 are rejected with "McuSnLenErr" and nothing is sent.
        /// </summary>
        private void ReprotSn()
        {
            if (string.IsNullOrEmpty(McuModel.McuSn))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["McuSnNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (McuModel.McuSn.Length > 32)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["McuSnLenErr"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBLL?.ReprotSn(McuModel.McuSn);
        }

        /// <summary>
        /// Sends the entered offline dynamic password with its time; an empty password is rejected
        /// with the "EnterPwd" message.
        /// </summary>
        private void ReportOffLineDynamicPwd()
        {
            if (string.IsNullOrEmpty(McuModel.OffLineDynamicPwd))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EnterPwd"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            doorLockBLL?.ReportOffLineDynamicPwd(McuModel.OffLineDynamicPwd, McuModel.OffLineDynamicPwdTime);
        }


        #endregion


    }
}
