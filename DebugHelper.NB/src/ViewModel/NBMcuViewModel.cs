/*
 * Drives the NB MCU-side page. It receives serial port settings, data point reports and language
 * changes over Messenger and turns them into calls on one NBMcuBLL that shares this view model's
 * NBMcuModel. Register must run after ToMainShowMsgUCId, SerialPortName and DataPointName are set,
 * because it builds its tokens from them. Start becomes usable only when a port is open and a DP
 * file with a product key is loaded. OpenPortSever and Browse each check the other condition, so
 * the order of those two steps does not matter.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.NB.BLL;
using DebugHelper.NB.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.NB.ViewModel
{
    /// <summary>
    /// NB MCU端（工具模拟MCU，连接真实模块）的视图模型：打开串口、导入DP点文件、开始/停止，
    /// 上报DP点以及NBMcuBLL提供的各项查询和设置
    /// </summary>
    public class NBMcuViewModel : BaseDataViewModel
    {
        NBMcuModel _dataModel;
        /// <summary>
        /// Assigning a new model here does not update dataBLL.DataModel, which keeps the instance
        /// set in the constructor.
        /// </summary>
        public NBMcuModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => this.DataModel);
            }
        }

        NBMcuBLL dataBLL = new NBMcuBLL();

        public NBMcuViewModel()
        {
            DataModel = new NBMcuModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            // Shares the model before anything else runs, so the BLL and the page work on the same
            // settings object.
            dataBLL.DataModel = DataModel;

            InitDataSet(DataModel);
            InitSleepLock();
        }

        // 初始化休眠唤醒方式
        private void InitSleepLock()
        {
            // Remembers the current key first, or 0 when nothing is selected yet, and then
            // re-selects the entry with that key in the rebuilt list. This keeps the user's choice
            // across a language change, and First relies on the new list containing that key.
            int keyFlag = DataModel.SleepLock?.Key ?? 0;
            DataModel.SleepLockList = GetEnabledLowPowerList();
            DataModel.SleepLock = DataModel.SleepLockList.First(p => p.Key == keyFlag);
        }

        public void Register()
        {
            // Set here rather than in the constructor, because the view assigns ToMainShowMsgUCId
            // just before calling Register.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            // The token is this page's serial port control name, so only settings from that
            // control reach OpenPortSever.
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                // Keeps a clone, so later changes to the sender's object do not alter the settings
                // held here.
                sendDataSetModel = Function.Clone(msg);
            });

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                InitSleepLock();
            });

            // 非记录型DP上报（实时）
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });

            // 记录型DP上报
            Messenger.Default.Register<ReportDpInfo<int>>(this, DataPointName + "ReportExCmd", (msg) =>
            {
                ReportRecordInfo(msg);
            });

            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

        #region command
        RelayCommand _startCommand;
        /// <summary>
        /// Each getter wraps one action in a RelayCommand. Every command apart from Start and
        /// Browse goes straight to the matching NBMcuBLL method.
        /// </summary>
        public RelayCommand StartCommand { get => _startCommand ?? (new RelayCommand(() => Start())); set => _startCommand = value; }

        RelayCommand _browseCommand;
        public RelayCommand BrowseCommand { get => _browseCommand ?? (new RelayCommand(() => Browse())); set => _browseCommand = value; }

        RelayCommand _resetModuleCommand;
        public RelayCommand ResetModuleCommand { get => _resetModuleCommand ?? (new RelayCommand(() => dataBLL.ResetModule())); set => _resetModuleCommand = value; }

        RelayCommand _localTimeCommand;
        public RelayCommand LocalTimeCommand { get => _localTimeCommand ?? (new RelayCommand(() => dataBLL.GetLocalTime())); set => _localTimeCommand = value; }

        RelayCommand _greenTimeCommand;
        public RelayCommand GreenTimeCommand { get => _greenTimeCommand ?? (new RelayCommand(() => dataBLL.GetGreenTime())); set => _greenTimeCommand = value; }

        RelayCommand _netStrengthCommand;
        public RelayCommand NetStrengthCommand { get => _netStrengthCommand ?? (new RelayCommand(() => dataBLL.QueryNetStrength())); set => _netStrengthCommand = value; }

        RelayCommand _bindingStatusCommand;
        public RelayCommand BindingStatusCommand { get => _bindingStatusCommand ?? (new RelayCommand(() => dataBLL.QueryBindingStatus())); set => _bindingStatusCommand = value; }

        RelayCommand _sleepLockCommand;
        public RelayCommand SleepLockCommand { get => _sleepLockCommand ?? (new RelayCommand(() => dataBLL.SetSleepLock())); set => _sleepLockCommand = value; }

        RelayCommand _heartbeatIntervalCommand;
        public RelayCommand HeartbeatIntervalCommand { get => _heartbeatIntervalCommand ?? (new RelayCommand(() => dataBLL.SetHeartbeatInterval())); set => _heartbeatIntervalCommand = value; }
        #endregion

        // 打开/关闭串口
        private void OpenPortSever(SerialPortModel msg)
        {
            serialPortModel = msg;
            // A message without a baud rate or port name is ignored after being stored, and Start
            // and Browse read that stored message later.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
                return;

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // int.Parse throws on a baud rate that is not a number; the check above filters
                // out only empty text.
                dataBLL.PortSever = Function.Connect<NBSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // A server whose connection is already open is neither restarted nor registered
                // again as the communication server.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start is enabled only once a DP file has supplied a Pid.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                // Closing the port resets a running session to the stopped state directly; unlike
                // Stop, this branch does not call dataBLL.Stop.
                if (dataBLL.PortSever.ConnectEntity.IsOpen)
                    dataBLL.PortSever.Stop();

                if (isStart)
                {
                    DataModel.MainBtnName = "Start";
                    isStart = false;
                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Reports are dropped silently while the port is closed.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                return;

            ReportDpInfo(dpInfo.ToList(), dataBLL.ReportCmd);
        }

        private void ReportRecordInfo(ReportDpInfo<int> model)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                return;

            // Record-type reports also pass on the time type and data type carried in the message.
            ReportDpInfo(model.DPCmdInfoList.ToList(), dataBLL.ReportCmd, model.TimeType, model.DataType);
        }

        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
                return;

            // Acts only when the changed port list contains this view model's own port; the BLL
            // then closes that port and the session stops.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.NB);
                Stop();
            }
        }

        // 开始/停止
        private void Start()
        {
            if (!isStart)
            {
                // Without an open port, starting is refused with a shared message instead of
                // proceeding.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                // The frame format is set from the model version before dataBLL.Start, so the
                // session uses the chosen protocol version.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = true;
                dataBLL.Start();
                DataModel.MainBtnName = "Stop";
                isStart = true;
                DataModel.IsCanFunc = true;
                // isStopSend is always the inverse of isStart after each start or stop path in
                // this class.
                isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        private void Stop()
        {
            // Also reached from CloseSerialPort, so it runs even when no session was started.
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        // 浏览DP点文件
        private void Browse()
        {
            string path = FileHelp.BrowseRetFilePath();
            // Cancelling the dialog leaves the current file and Pid untouched.
            if (string.IsNullOrEmpty(path)) return;

            DataModel.DataPointPath = path;
            try
            {
                // A file that cannot be read or parsed as a DpModel clears both the path and
                // dataPoint, logs the error and shows the SchemaWn message.
                dataPoint = Function.JsonDiserialData<DpModel>(path);
            }
            catch (Exception ex)
            {
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file without a product key is rejected in the same way, because Pid, and with it
            // IsCanStart, comes from Pro_Key.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }

            DataModel.Pid = dataPoint.Pro_Key;
            // Sent on the data point control's name, which is the same name Register uses to build
            // the report tokens.
            Messenger.Default.Send<DpModel>(dataPoint, DataPointName);
            dataBLL.DataPointInfo = dataPoint;
            // Start becomes usable only if the port is already open.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
    }
}
