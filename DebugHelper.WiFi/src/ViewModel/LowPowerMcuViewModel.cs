/*
 * Drives a low-power Wi-Fi MCU debug screen by relaying MVVM Light messages and UI commands to a
 * LowPowerMcuBLL that shares this view model's LowPowerMcuModel. Register subscribes to port
 * open/close, send settings, data point selection, report, hex, exception and port-removal
 * messages, and each handler forwards to dataBLL; the report and hex handlers first check that the
 * port is open. Several tokens are built from SelectDataName, HexSendUCName and base-class name
 * fields when Register runs, so those must be set first. Browse loads a data point schema and sets
 * Pid, which together with an open port enables Start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.Model;
using DebugHelper.WiFi.BLL;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.WiFi.ViewModel
{
    public class LowPowerMcuViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Message token: with "MessageId" appended it receives selections in Register, and Browse
        /// sends the data point list under the bare name.
        /// </summary>
        public string SelectDataName;
        public string HexSendUCName;
        private LowPowerMcuBLL dataBLL = new LowPowerMcuBLL();
        /// <summary>
        /// Replaced wholesale by each selection message and cleared by Browse; GetDpCache reads it
        /// when not in All mode.
        /// </summary>
        private List<SourceData> selectedDpList = new List<SourceData>();
        private LowPowerMcuModel _dataModel;

        public LowPowerMcuModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        public LowPowerMcuViewModel()
        {
            // The same model instance is passed to dataBLL and InitDataSet, so bindings and the
            // logic layer read and write one object.
            DataModel = new LowPowerMcuModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            DataModel.ProUpagdeVer = "2.0.0";
            dataBLL.DataModel = DataModel;
            base.InitDataSet(DataModel);
        }

        public void Register()
        {
            // Set before any handler runs, so the BLL's messages go to the same display as this
            // view model's.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenMcuSever(msg);
            });

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
                // The test panel is shown only when the test function is reported Enabled.
                DataModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            });

            // The token carries the "MessageId" suffix, which keeps it apart from the outgoing
            // list Browse sends under SelectDataName alone.
            Messenger.Default.Register<List<SourceData>>(this, SelectDataName + "MessageId", (msg) =>
            {
                SetSelectedDpList(msg);
            });

            Messenger.Default.Register<ReportDpInfo<WiFiLowPowerDpTimeType>>(this, DataPointName + "ReportExCmd", (msg) =>
            {
                ReportRecordInfo(msg);
            });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });

            Messenger.Default.Register<List<byte[]>>(this, HexSendUCName, (msg) => { SendHexCmd(msg); });

            Messenger.Default.Register<List<string>>(this, DpExceptionName + MessengerCmd.SendDpException, (msg) =>
            {
                SendDpExceptionCmd(msg);
            });
            Messenger.Default.Register<bool>(this, DpExceptionName + MessengerCmd.StopSendDpException, (msg) =>
            {
                StopSendDpExceptionCmd(msg);
            });
            // 抽线
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
               {
                   // The message lists port names; only a list containing the current port closes
                   // it.
                   CloseSerialPort(msg);
               });
        }

        public void UnRegister()
        {
            // Drops every registration this instance made, across all tokens.
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// One message both opens and closes: comPortstate true opens, false closes. The model is
        /// stored before validation because Start and Browse read serialPortModel later.
        /// </summary>
        void OpenMcuSever(SerialPortModel msg)
        {
            serialPortModel = msg;

            // Without a baud rate or port name nothing happens to the server.
            if ((serialPortModel == null) || (string.IsNullOrEmpty(serialPortModel?.BaudRate)) || (string.IsNullOrEmpty(serialPortModel?.ComPortName?.Text)))
            {
                return;
            }
            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // BaudRate is parsed as text, e.g. "115200" becomes 115200; a non-numeric value
                // throws here.
                dataBLL.PortSever = Function.Connect<WiFiSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // The server is started and registered as the common communication server only if
                // it is not already open.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start stays disabled until Browse has set a Pid, even with the port open.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                if (dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Stop();
                }
                // Resets the same UI state as Stop, but without calling dataBLL.Stop, since the
                // port is already closed.
                if (isStart)
                {
                    DataModel.MainBtnName = "Start";
                    isStart = false;
                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        void SetSelectedDpList(List<SourceData> list)
        {
            selectedDpList.Clear();
            selectedDpList.AddRange(list);
        }

        /// <summary>
        /// Reports are dropped silently while the port is closed; ordinary reports carry no time
        /// type and use Normal.
        /// </summary>
        void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Ordinary reports pass 0 as the time type.
            base.ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.ReportCmd, 0, DpDataType.Normal);
        }

        void ReportRecordInfo(ReportDpInfo<WiFiLowPowerDpTimeType> model)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // The report's time type enum goes in as its integer value, along with its own data
            // type.
            base.ReportDpInfo(model.DPCmdInfoList.Cast<DPCmdInfo>().ToList(), dataBLL.ReportCmd, (int)model.TimeType, model.DataType);
        }


        void SendHexCmd(List<byte[]> msg)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            SendHexCmdInfo(msg, dataBLL.PortSever.SendData);
        }

        void SendDpExceptionCmd(List<string> list)
        {
            // Unlike the report and hex handlers, this one does not check that the port is open.
            base.SendDpExceptionCmd(list, dataBLL.PortSever.SendData);
        }

        void CloseSerialPort(List<string> names)
        {
            // Before any port is chosen there is nothing to match, so the message is ignored.
            if ((serialPortModel == null) || (serialPortModel.ComPortName == null) || (string.IsNullOrEmpty(serialPortModel.ComPortName.Text))) { return; }
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                // The BLL closes the port, then Stop resets the running state and the button text.
                Stop();
            }
        }

        #region 命令
        /// <summary>
        /// If nothing was assigned through the setter, each read returns a new RelayCommand bound
        /// to the handler; the other commands follow the same pattern.
        /// </summary>
        public RelayCommand StartCommand { get { return _startCommand ?? (new RelayCommand(Start)); } set { _startCommand = value; } }
        RelayCommand _startCommand;


        public RelayCommand BrowseCommand { get { return _browseCommand ?? (new RelayCommand(Browse)); } set { _browseCommand = value; } }
        RelayCommand _browseCommand;


        public RelayCommand ResetCommand { get { return _resetCommand ?? (new RelayCommand(ResetWiFi)); } set { _resetCommand = value; } }
        RelayCommand _resetCommand;

        public RelayCommand ApModelCommand { get { return _apModelCommand ?? (new RelayCommand(SetAPModel)); } set { _apModelCommand = value; } }
        RelayCommand _apModelCommand;
        public RelayCommand EzModelCommand { get { return _ezModelCommand ?? (new RelayCommand(SetEZModel)); } set { _ezModelCommand = value; } }
        RelayCommand _ezModelCommand;

        public RelayCommand LocalTimeCommand { get { return _localTimeCommand ?? (new RelayCommand(GetlocalTime)); } set { _localTimeCommand = value; } }
        RelayCommand _localTimeCommand;
        public RelayCommand FuncTestCommand { get { return _funcTestCommand ?? (new RelayCommand(FuncTest)); } set { _funcTestCommand = value; } }
        RelayCommand _funcTestCommand;

        public RelayCommand RssiQueryCommand { get { return _rssiQueryCommand ?? (new RelayCommand(QueryRssi)); } set { _rssiQueryCommand = value; } }
        RelayCommand _rssiQueryCommand;

        public RelayCommand DpCacheCommand { get { return _dpCacheCommand ?? (new RelayCommand(GetDpCache)); } set { _dpCacheCommand = value; } }
        RelayCommand _dpCacheCommand;

        public RelayCommand WiFiFirmwareUpgradeCommand { get { return _wifiFirmwareUpgradeCommand ?? (new RelayCommand(UpgradeFirmwareModule)); } set { _wifiFirmwareUpgradeCommand = value; } }
        RelayCommand _wifiFirmwareUpgradeCommand;

        public RelayCommand McuFirmwareUpgradeCommand { get { return _mcuFirmwareUpgradeCommand ?? (new RelayCommand(UpgradeMcuFirmware)); } set { _mcuFirmwareUpgradeCommand = value; } }
        RelayCommand _mcuFirmwareUpgradeCommand;
        #endregion

        #region 命令实现
        /// <summary>
        /// Toggles: the first press starts once the port is open, the next press stops.
        /// </summary>
        void Start()
        {
            if (!isStart)
            {
                if (!serialPortModel.comPortstate)
                {
                    // The prompt text is taken from the global resource dictionary by key.
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Frame pattern, Pid and message target are set on the BLL before dataBLL.Start,
                // which runs with them.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.Pid = DataModel.Pid;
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

        void Stop()
        {
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        /// <summary>
        /// On every failure path both DataPointPath and dataPoint are cleared, so no half-loaded
        /// schema remains.
        /// </summary>
        void Browse()
        {
            string path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path)) { return; }

            DataModel.DataPointPath = path;
            try
            {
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
            // A schema without a product key is rejected, because Pid comes from it.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            DataModel.Pid = dataPoint.Pro_Key;
            // The parsed schema is sent to the data point panel under DataPointName.
            Messenger.Default.Send(dataPoint, DataPointName);

            // The earlier selection is cleared because its ids may not exist in the new schema.
            selectedDpList.Clear();
            List<SourceData> srcList = new List<SourceData>();

            if (dataPoint?.Dp_Data?.Count > 0)
            {
                // Each data point becomes Key = id text, Value = name; e.g. Id 3, Name "mode"
                // gives Key "3", Value "mode".
                dataPoint.Dp_Data.ForEach(p => { srcList.Add(new SourceData { Key = p.Id.ToString(), Value = p.Name }); });
            }

            // Sent even when empty, so the selection panel shows the new schema's points or none.
            Messenger.Default.Send(srcList, SelectDataName);
            Messenger.Default.Send(dataPoint, DpExceptionName);

            if (dataBLL != null) { dataBLL.DataPoint = dataPoint; }
            // Start is enabled only if the port is open now; otherwise OpenMcuSever enables it
            // later.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        void ResetWiFi()
        {
            dataBLL?.ResetWiFi();
        }

        void SetAPModel()
        {
            dataBLL?.SetAPModel();
        }

        void SetEZModel()
        {
            dataBLL?.SetEZModel();
        }

        void GetlocalTime()
        {
            dataBLL?.GetlocalTime();
        }

        void FuncTest()
        {
            dataBLL?.FuncTest();
        }

        void QueryRssi()
        {
            dataBLL?.QueryRssi();
        }

        void GetDpCache()
        {
            // All mode asks for the whole cache; otherwise at least one selected point is
            // required.
            if (DataModel.SelectedType == DebugHelper.Common.Enum.SelectType.All)
            {
                dataBLL?.GetAllDpCache();
            }
            else
            {
                if (selectedDpList.Count <= 0)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["DpNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                dataBLL?.GetDpCache(selectedDpList);
            }
        }

        void UpgradeFirmwareModule()
        {
            dataBLL?.UpgradeFirmwareModule();
        }

        void UpgradeMcuFirmware()
        {
            dataBLL?.UpgradeMcuFirmware();
        }
        #endregion
    }
}
