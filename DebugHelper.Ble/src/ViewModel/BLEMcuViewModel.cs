/*
 * Drives the MCU side of a BLE debugging screen by turning UI commands and messenger traffic into
 * calls on one BLEMcuBLL instance, which shares this view model's DataModel. The constructor fills
 * default module values and selection lists; Register must then be called to subscribe to port,
 * language, data-point and hex-send messages. Opening the port (OpenPortSever) and loading a
 * data-point file (Browse) together enable the Start button. Start and Stop flip the shared
 * isStart and isStopSend flags and the button caption. Most incoming messages are dropped while
 * the port is closed.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using DebugHelper.Ble.Model;
using DebugHelper.Ble.BLL;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common;
using DebugHelper.Common.Model;
using DebugHelper.Common.Help;
using System.Linq;
using System.Collections.Generic;
using DebugHelper.Common.Enum;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.ViewModel
{
    /// <summary>
    /// View model for the BLE MCU page; the command methods near the end each forward to one
    /// dataBLL method.
    /// </summary>
    public class BLEMcuViewModel : BLEBaseViewModel
    {
        /// <summary>
        /// Backing field for DataModel; the same object is handed to dataBLL, so edits made in the
        /// UI reach the business layer without copying.
        /// </summary>
        private BLEMcuModel _dataModel;
        public BLEMcuModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        /// <summary>
        /// Command fields stay null until a setter assigns them, so each getter below builds a
        /// fresh RelayCommand on every read until then.
        /// </summary>
        private RelayCommand _startCommand;
        private RelayCommand _browseCommand;
        private RelayCommand _resetCommand;
        private RelayCommand _realTimeCommand;
        private RelayCommand _rfTestCommand;
        private RelayCommand _enabledLowPowerCommand;
        private RelayCommand _modifyBroadcastIntervalCommand;
        private RelayCommand _enabledSystemCalcCommand;
        private RelayCommand _moduleUnboundCommand;
        private RelayCommand _disconnectBluetoothCommand;
        private RelayCommand _connectStatusCommand;
        private RelayCommand _mcuVerCommand;
        private RelayCommand _historyFileCommand;
        /// <summary>
        /// Business layer that owns the serial port server and builds the frames sent to the
        /// module.
        /// </summary>
        private BLEMcuBLL dataBLL = new BLEMcuBLL();

        /// <summary>
        /// The defaults are written before dataBLL.DataModel is assigned and before the list
        /// initialisers run, so the business layer starts from a filled model.
        /// </summary>
        public BLEMcuViewModel()
        {
            DataModel = new BLEMcuModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            DataModel.HardwareVer = "1.0.0";
            DataModel.MaxSinglePackageLen = "200";
            DataModel.OtaMaxLen = "100";

            dataBLL.DataModel = DataModel;

            InitRealTime();
            InitEnabledLowPower();
            InitEnabledSystemCalc();
            InitOtaSupport();

            InitDataSet(DataModel);
        }

        /// <summary>
        /// Not called by the constructor, so no message reaches this instance until the owner calls
        /// it; each token ties one message type to one handler.
        /// </summary>
        public void Register()
        {
            // Lets the business layer post status text to the same display used by the port server
            // after Start.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;

            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
                // The test controls are shown only while the test function is enabled.
                DataModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            });

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });

            // The report tokens are prefixed with DataPointName, so only messages aimed at this
            // page's data-point panel arrive here.
            Messenger.Default.Register<ReportDpInfo<BleDoorLockDpTimeType>>(this, DataPointName + "ReportExCmd", (msg) =>
            {
                ReportRecordInfo(msg);
            });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });

            Messenger.Default.Register<List<byte[]>>(this, HexSendName, (msg) =>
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

            // The payload is the list of port names that changed; CloseSerialPort reacts only if
            // the open port is among them.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// Rebuilds RealTimeList and restores the previous choice by key; for example, if the old
        /// key is missing from the new list, the first entry is selected instead.
        /// </summary>
        private void InitRealTime()
        {
            // The current key is kept so that a rebuilt list (for example after a language change)
            // keeps the same selection. If none is selected yet, CustomTime is the default.
            var temp = DataModel.RealTime != null ? DataModel.RealTime.Key : RealTimeType.CustomTime;
            DataModel.RealTimeList = GetRealTimeList();
            DataModel.RealTime = DataModel.RealTimeList.FirstOrDefault(p => p.Key == temp) ?? DataModel.RealTimeList[0];
        }

        /// <summary>
        /// Same restore-by-key pattern as InitRealTime, but the default key is 0 when nothing is
        /// selected.
        /// </summary>
        private void InitEnabledLowPower()
        {
            var temp = DataModel.EnabledLowPower != null ? DataModel.EnabledLowPower.Key : 0;
            DataModel.EnabledLowPowerList = GetEnabledLowPowerList();
            DataModel.EnabledLowPower = DataModel.EnabledLowPowerList.FirstOrDefault(p => p.Key == temp) ?? DataModel.EnabledLowPowerList[0];
        }

        private void InitEnabledSystemCalc()
        {
            var temp = DataModel.EnabledSystemCalc != null ? DataModel.EnabledSystemCalc.Key : 0;
            DataModel.EnabledSystemCalcList = GetEnabledSystemCalcList();
            DataModel.EnabledSystemCalc = DataModel.EnabledSystemCalcList.FirstOrDefault(p => p.Key == temp) ?? DataModel.EnabledSystemCalcList[0];
        }

        /// <summary>
        /// The OTA support list is the shared yes/no list; the previous key is kept across
        /// rebuilds.
        /// </summary>
        private void InitOtaSupport()
        {
            var temp = DataModel.OtaSupport != null ? DataModel.OtaSupport.Key : 0;
            DataModel.OtaSupportList = GetYesNoList();
            DataModel.OtaSupport = DataModel.OtaSupportList.FirstOrDefault(p => p.Key == temp) ?? DataModel.OtaSupportList[0];
        }

        /// <summary>
        /// The message carries both open and close requests; comPortstate chooses which branch
        /// runs.
        /// </summary>
        private void OpenPortSever(SerialPortModel msg)
        {
            serialPortModel = msg;
            // A missing model, baud rate or port name leaves the port untouched, but
            // serialPortModel is still replaced by the incoming message.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // The port is started and registered as the shared communication server only when
                // the connected server is not already open.
                dataBLL.PortSever = Function.Connect<BLESever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start needs both an open port and a product key; Browse sets the same flag from
                // the other side, so either order of the two steps enables Start.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                if (dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Stop();
                }
                // Closing the port while running resets the same state as Stop, without calling
                // dataBLL.Stop.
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
        /// The argument is not read; rebuilding the lists picks up the new language while each Init
        /// method keeps the current selection.
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            InitRealTime();
            InitEnabledLowPower();
            InitEnabledSystemCalc();
            InitOtaSupport();
        }

        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Plain reports pass 1 as the time type and no data type.
            ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.ReportCmd, 1);
        }

        private void ReportRecordInfo(ReportDpInfo<BleDoorLockDpTimeType> model)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Record reports pass the message's own time type, converted to int, and its data
            // type.
            ReportDpInfo(model.DPCmdInfoList.Cast<DPCmdInfo>().ToList(), dataBLL.ReportCmd, (int)model.TimeType, model.DataType);
        }

        private void SendHexCmd(List<byte[]> msg)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            SendHexCmdInfo(msg, dataBLL.PortSever.SendData);
        }

        private void SendDpExceptionCmd(List<string> list)
        {
            // Unlike the other handlers, this one sends without checking whether the port is open.
            SendDpExceptionCmd(list, dataBLL.PortSever.SendData);
        }

        private void CloseSerialPort(List<string> names)
        {
            // Nothing is closed while no port has been chosen.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                // The page's port is closed through the business layer, then the run state is
                // reset by Stop.
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Ble);
                Stop();
            }
        }

        public RelayCommand StartCommand
        {
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }

        public RelayCommand ResetCommand
        {
            get { return _resetCommand ?? new RelayCommand(ResetModule); }
            set { _resetCommand = value; }
        }

        public RelayCommand RealTimeCommand
        {
            get { return _realTimeCommand ?? new RelayCommand(GetRealTime); }
            set { _realTimeCommand = value; }
        }

        public RelayCommand RfTestCommand
        {
            get { return _rfTestCommand ?? new RelayCommand(RfTest); }
            set { _rfTestCommand = value; }
        }

        public RelayCommand EnabledLowPowerCommand
        {
            get { return _enabledLowPowerCommand ?? new RelayCommand(EnabledLowPower); }
            set { _enabledLowPowerCommand = value; }
        }

        public RelayCommand ModifyBroadcastIntervalCommand
        {
            get { return _modifyBroadcastIntervalCommand ?? new RelayCommand(ModifyBroadcastInterval); }
            set { _modifyBroadcastIntervalCommand = value; }
        }

        public RelayCommand EnabledSystemCalcCommand
        {
            get { return _enabledSystemCalcCommand ?? new RelayCommand(EnabledSystemCalc); }
            set { _enabledSystemCalcCommand = value; }
        }

        public RelayCommand ModuleUnboundCommand
        {
            get { return _moduleUnboundCommand ?? new RelayCommand(ModuleUnbound); }
            set { _moduleUnboundCommand = value; }
        }

        public RelayCommand DisconnectBluetoothCommand
        {
            get { return _disconnectBluetoothCommand ?? new RelayCommand(DisconnectBluetooth); }
            set { _disconnectBluetoothCommand = value; }
        }

        public RelayCommand ConnectStatusCommand
        {
            get { return _connectStatusCommand ?? new RelayCommand(QueryConnectStatus); }
            set { _connectStatusCommand = value; }
        }

        public RelayCommand McuVerCommand
        {
            get { return _mcuVerCommand ?? new RelayCommand(SendMcuVer); }
            set { _mcuVerCommand = value; }
        }

        public RelayCommand HistoryFileCommand
        {
            get { return _historyFileCommand ?? new RelayCommand(ClearHistoryFile); }
            set { _historyFileCommand = value; }
        }

        /// <summary>
        /// Acts as a toggle: the same button starts the session or, when running, stops it.
        /// </summary>
        private void Start()
        {
            if (!isStart)
            {
                // serialPortModel must already be set by an earlier port message, since its
                // comPortstate is read here.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(),
                        MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The frame pattern is chosen from DataModel.Version before dataBLL.Start runs,
                // and status output is routed to the main display.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.Start();
                DataModel.MainBtnName = "Stop";
                isStart = true;
                DataModel.IsCanFunc = true;
                isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Clears isStart and sets isStopSend, and disables the function buttons.
        /// </summary>
        private void Stop()
        {
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        /// <summary>
        /// Loads a data-point JSON file; a cancelled dialog returns an empty name and changes
        /// nothing.
        /// </summary>
        private void Browse()
        {
            var fileName = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            DataModel.DataPointPath = fileName;
            try
            {
                dataPoint = Function.JsonDiserialData<DpModel>(fileName);
            }
            catch (Exception ex)
            {
                // A parse failure clears both the path and the parsed model, logs the error and
                // shows the schema warning.
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A file without a product key is rejected in the same way, so DataModel.Pid only ever
            // comes from an accepted file.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
            }
            else
            {
                DataModel.Pid = dataPoint.Pro_Key;
                // The parsed model goes to the data-point panel and the exception panel under
                // their own tokens.
                Messenger.Default.Send(dataPoint, DataPointName);
                Messenger.Default.Send(dataPoint, DpExceptionName);
                if (dataBLL != null)
                {
                    dataBLL.DataPointInfo = dataPoint;
                }
                // With no port message received yet, the null checks leave Start disabled.
                DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
            }
        }

        /// <summary>
        /// Each command method from here on forwards one button press to the matching
        /// business-layer method; the null-conditional call does nothing when dataBLL is null.
        /// </summary>
        private void ResetModule()
        {
            dataBLL?.ResetModule();
        }

        private void GetRealTime()
        {
            dataBLL?.GetRealTime();
        }

        private void RfTest()
        {
            dataBLL?.RfTest();
        }

        private void EnabledLowPower()
        {
            dataBLL?.EnabledLowPower();
        }

        private void ModifyBroadcastInterval()
        {
            dataBLL?.ModifyBroadcastInterval();
        }

        private void EnabledSystemCalc()
        {
            dataBLL?.EnabledSystemCalc();
        }

        private void ModuleUnbound()
        {
            dataBLL?.ModuleUnbound();
        }

        private void DisconnectBluetooth()
        {
            dataBLL?.DisconnectBluetooth();
        }

        private void QueryConnectStatus()
        {
            dataBLL?.QueryConnectStatus();
        }

        private void SendMcuVer()
        {
            dataBLL?.SendMcuVer();
        }

        /// <summary>
        /// Bound to HistoryFileCommand; the clearing itself is done in the business layer.
        /// </summary>
        private void ClearHistoryFile()
        {
            dataBLL?.ClearHistoryFile();
        }
    }
}
