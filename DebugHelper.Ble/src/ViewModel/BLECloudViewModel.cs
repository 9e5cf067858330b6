/*
 * Drives the BLE cloud debugging screen. It owns a BLECloudModel bound to the view and gives the
 * same instance to a BLECloudBLL, so the UI and the business layer share one state object.
 * Register must be called before anything reacts; it subscribes to messenger notifications for
 * port opening and closing, data-set updates, language changes and data-point reports. Starting
 * needs both an open serial port and a loaded data-point file with a product key. OpenPortSever
 * and Browse each check the other half before enabling Start, while most commands just forward to
 * the business layer.
 */
using DebugHelper.Ble.BLL;
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DebugHelper.Ble.ViewModel
{
    public class BLECloudViewModel : BaseDataViewModel
    {
        private BLECloudModel _dataModel;

        public BLECloudModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        /// <summary>
        /// Shares DataModel with this view model once the constructor assigns it; every command and
        /// messenger handler works through this one instance.
        /// </summary>
        BLECloudBLL dataBLL = new BLECloudBLL();
        /// <summary>
        /// Seeds the protocol version defaults and links the model to the business layer before
        /// anything reads it. It then fills the selection lists so the bound choices start with a
        /// valid entry.
        /// </summary>
        public BLECloudViewModel()
        {
            DataModel = new BLECloudModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            dataBLL.DataModel = DataModel;
            InitDataSet(null);
            InitWorkStatus();
            InitRssiResult();
        }

        /// <summary>
        /// Rebuilds the work-status list but keeps the selected key, using 0 when nothing was
        /// selected. If that key is missing from the new list, the first entry is chosen. For
        /// example, a selection with key 2 survives only if the rebuilt list still contains key 2.
        /// </summary>
        private void InitWorkStatus()
        {
            var status = DataModel.WorkStatus?.Key ?? 0;
            DataModel.WorkStatusList = GetWorkStatusList(false);
            DataModel.WorkStatus = DataModel.WorkStatusList.FirstOrDefault(p => p.Key == status);
            if (DataModel.WorkStatus == null)
            {
                DataModel.WorkStatus = DataModel.WorkStatusList[0];
            }
        }

        /// <summary>
        /// Uses the same re-selection scheme as InitWorkStatus, but an unselected RSSI result
        /// defaults to ResultType.Fail.
        /// </summary>
        private void InitRssiResult()
        {
            var status = DataModel.RssiResult?.Key ?? ResultType.Fail;
            DataModel.RssiResultList = GetResultDataList();
            DataModel.RssiResult = DataModel.RssiResultList.FirstOrDefault(p => p.Key == status);
            if (DataModel.RssiResult == null)
            {
                DataModel.RssiResult = DataModel.RssiResultList[0];
            }
        }

        /// <summary>
        /// Subscriptions use tokens such as SerialPortName and DataPointName, so only messages sent
        /// with this instance's tokens arrive here. Until this method runs, the view model sees no
        /// port, data-point or language changes.
        /// </summary>
        public void Register()
        {
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
             {
                 OpenPortSever(msg);
             }, false);

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
            }, false);

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            }, false);

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportDpInfo(msg);
            }, false);

            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            }, false);
        }

        private void OpenPortSever(SerialPortModel msg)
        {
            // The message is stored before validation, so an incomplete port model still replaces
            // the previous one.
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // When the port is opened, the server is connected and is started and registered as
            // the common communication server only if its connection is not already open.
            if (serialPortModel.comPortstate == true)
            {
                dataBLL.PortSever = Function.Connect<BLESever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start becomes available only once a data-point file has supplied a Pid; Browse
                // handles the opposite order.
                DataModel.IsCanStart = string.IsNullOrEmpty(DataModel.Pid) ? false : true;
            }
            else
            {
                // When the port is closed, the server is stopped if open, and a running session
                // has its UI flags reset to idle without calling the business layer's Stop.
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
        /// Rebuilds both selection lists, keeping the current selections by key.
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            InitWorkStatus();
            InitRssiResult();
        }

        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Data-point reports are dropped while the port connection is closed.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Each reported command is forwarded with the business layer's SendDpInfo as the send
            // routine.
            DownDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo, "");
        }

        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }

            // Reacts only when this view's port is among the changed names; that port is then
            // closed and the session stopped.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Ble);
                Stop();
            }
        }

        #region COMMAND
        private RelayCommand _startCommand;
        public RelayCommand StartCommand
        {
            // Until a command is assigned through the setter, each read builds a new RelayCommand,
            // because the getter never stores it in the backing field.
            get { return _startCommand ?? (new RelayCommand(Start)); }
            set { _startCommand = value; }
        }

        private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? (new RelayCommand(Browse)); }
            set { _browseCommand = value; }
        }

        private RelayCommand _queryProInfoCommand;
        public RelayCommand QueryProInfoCommand
        {
            get { return _queryProInfoCommand ?? (new RelayCommand(QueryProInfo)); }
            set { _queryProInfoCommand = value; }
        }

        private RelayCommand _workModeCommand;
        public RelayCommand WorkModeCommand
        {
            get { return _workModeCommand ?? (new RelayCommand(QueryWorkMode)); }
            set { _workModeCommand = value; }
        }

        private RelayCommand _workStatusCommand;
        public RelayCommand WorkStatusCommand
        {
            get { return _workStatusCommand ?? (new RelayCommand(QueryWorkStatus)); }
            set { _workStatusCommand = value; }
        }

        private RelayCommand _statusCommand;
        public RelayCommand StatusCommand
        {
            get { return _statusCommand ?? (new RelayCommand(QueryStatus)); }
            set { _statusCommand = value; }
        }

        private RelayCommand _importOtaFileCommand;
        public RelayCommand ImportOtaFileCommand
        {
            get { return _importOtaFileCommand ?? (new RelayCommand(ImportOtaFile)); }
            set { _importOtaFileCommand = value; }
        }

        private RelayCommand _startOtaUpgradeCommand;
        public RelayCommand StartOtaUpgradeCommand
        {
            get { return _startOtaUpgradeCommand ?? (new RelayCommand(StartOtaUpgrade)); }
            set { _startOtaUpgradeCommand = value; }
        }

        private RelayCommand _mcuVersionCommand;
        public RelayCommand McuVersionCommand
        {
            get { return _mcuVersionCommand ?? (new RelayCommand(QueryMcuVersion)); }
            set { _mcuVersionCommand = value; }
        }

        private void Start()
        {
            // Start toggles the session: the first press begins it and the next press calls Stop.
            if (isStart == false)
            {
                // Refuses to start on a closed port and shows the localized OpenPort message
                // instead.
                if (serialPortModel.comPortstate == false)
                {
                    Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The frame pattern and message routing are set before dataBLL.Start, so the
                // session begins with the Version currently held in the model.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = false;
                dataBLL.Start();
                DataModel.MainBtnName = "Stop";
                isStart = true;
                isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Shared by the Start toggle and CloseSerialPort. It clears isStart and IsCanFunc, sets
        /// isStopSend, and restores the button label.
        /// </summary>
        private void Stop()
        {
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        private void Browse()
        {
            // A cancelled dialog yields an empty path and leaves the current data point untouched.
            var path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            DataModel.DataPointPath = path;
            // Any parse failure clears both the path and the loaded model, logs the error and
            // shows the SchemaWn message, so a half-loaded file is not kept.
            try
            {
                dataPoint = Function.JsonDiserialData<DpModel>(path);
            }
            catch (Exception ex)
            {
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file without Pro_Key is rejected the same way, because Pid is taken from it.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            DataModel.Pid = dataPoint.Pro_Key;
            // Broadcasts the loaded model under DataPointName so other subscribers get it, then
            // hands it to the business layer.
            Messenger.Default.Send<DpModel>(dataPoint, DataPointName);
            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = dataPoint;
            }
            // Start is enabled only if the port is already open; a missing port model counts as
            // closed.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        private void QueryProInfo()
        {
            // The query commands forward to the business layer; the null-conditional call does
            // nothing if dataBLL is null.
            dataBLL?.GetMcuInfo();
        }

        private void QueryWorkMode()
        {
            dataBLL?.GetWorkMode();
        }

        private void QueryWorkStatus()
        {
            dataBLL?.ReportWorkStatus();
        }

        private void QueryStatus()
        {
            dataBLL?.QueryStatus();
        }

        private void ImportOtaFile()
        {
            var path = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // Clearing the path first means a rejected empty file leaves no earlier imported path
            // in place.
            DataModel.OtaFilePath = "";
            var fileInfo = new System.IO.FileInfo(path);
            // Zero-length files are refused with the FileNull message.
            if (fileInfo.Length == 0)
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            DataModel.OtaFilePath = path;
        }

        private void StartOtaUpgrade()
        {
            // This view model sends the upgrade request without checking OtaFilePath first.
            dataBLL?.SendOtaUpgradeReq();
        }

        private void QueryMcuVersion()
        {
            dataBLL?.QueryMcuVersion();
        }
        #endregion
    }
}
