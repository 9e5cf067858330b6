/*
 * Backs a debug page that drives a low-power cloud device protocol over a serial port. The
 * constructor fills DataModel with defaults and localized drop-down lists, then hands it to a
 * LowPowerCloudBLL, which does the actual traffic. Register wires messenger channels: a
 * serial-port message opens or closes the port server, data-point reports and cached frames are
 * forwarded to the BLL, and a language change rebuilds the lists. Start is only enabled once
 * Browse has loaded a data-point file that supplies the Pid and a port is open. The commands then
 * toggle the session and run the status, query and OTA actions through the BLL.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace DebugHelper.WiFi.ViewModel
{
    public class LowPowerCloudViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Dictionary from CommonPara; only its DevNetStatus entries are read here, to build the
        /// network-status drop-down.
        /// </summary>
        private GeneralDictionaryModel confData;
        /// <summary>
        /// The view model never writes to the port itself; it sets fields on this object and calls
        /// its methods.
        /// </summary>
        private LowPowerCloudBLL dataBLL = new LowPowerCloudBLL();

        private LowPowerCloudModel _dataModel;
        public LowPowerCloudModel DataModel
        {
            get { return _dataModel; }
            set { _dataModel = value; RaisePropertyChanged(() => DataModel); }
        }

        private RelayCommand _startCommand;
        private RelayCommand _browseCommand;

        private RelayCommand _queryProInfoCommand;
        private RelayCommand _sendDevNetStatusCommand;

        private RelayCommand _importOtaFileCommand;
        private RelayCommand _startOtaUpgradeCommand;
        private RelayCommand _transOtaFileCommand;

        /// <summary>
        /// DataModel must exist before InitDevNetStatus and InitResultData run, because both read
        /// and fill it; the BLL receives it only after the lists are built. A missing settings file
        /// leaves sendDataSetModel unchanged.
        /// </summary>
        public LowPowerCloudViewModel()
        {
            DataModel = new LowPowerCloudModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            if (File.Exists(FileHelp.SettingPath()))
            {
                sendDataSetModel = Function.ReadConfig<SendDataSetModel>(FileHelp.SettingPath());
            }
            confData = CommonPara.GetGeneralDictionaryModel();

            InitDevNetStatus();
            InitResultData();
            dataBLL.DataModel = DataModel;
        }

        /// <summary>
        /// Must run before any message arrives; ShowMessageId routes the BLL's messages to the main
        /// message control. The data-point-list token is read from DataModel now, so renaming
        /// DataPointListControlName later does not move the subscription.
        /// </summary>
        public void Register()
        {
            dataBLL.ShowMessageId = ToMainShowMsgUCId;

            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, msg =>
            {
                OpenMcuSever(msg);
            });
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, msg =>
            {
                sendDataSetModel = Function.Clone(msg);
            });
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, msg =>
            {
                ChangeLanguage(msg);
            });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", msg =>
            {
                ReportDpInfo(msg);
            });

            Messenger.Default.Register<List<byte[]>>(this, DataModel.DataPointListControlName + "_RetData", msg =>
            {
                SendDpCache(msg);
            });

            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, msg =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// Messenger's Unregister(recipient) drops every registration this instance made, whatever
        /// its type or token.
        /// </summary>
        public void UnRegister()
        {
            Messenger.Default.Unregister(this);
        }

        /// <summary>
        /// Rebuilds the network-status list in the current language and keeps the earlier choice by
        /// Id, using -1 when nothing was chosen. Only entries with Id below 5 are listed. For
        /// example, if Id 3 was selected, the rebuilt entry with Key 3 is selected again; with no
        /// prior choice, the first entry is used. If confData is null, the list stays empty and no
        /// status is selected.
        /// </summary>
        private void InitDevNetStatus()
        {
            var key = DataModel.DevNetStatus?.Key ?? -1;
            if (DataModel.DevNetStatusList == null) { DataModel.DevNetStatusList = new ObservableCollection<ComboBoxInfoModel<int>>(); }
            else { DataModel.DevNetStatusList.Clear(); }
            // Clearing the selection first stops an item from the old list from surviving when its
            // key is no longer offered.
            DataModel.DevNetStatus = null;
            confData?.DevNetStatus.ForEach(p =>
            {
                if (p.Id < 5)
                {
                    ComboBoxInfoModel<int> info = new ComboBoxInfoModel<int>();
                    info.Key = p.Id;
                    info.DisplayName = SingletonInfo.GetInstance().globalresdic[p.DecCode].ToString();
                    DataModel.DevNetStatusList.Add(info);
                    if (key == info.Key)
                    {
                        DataModel.DevNetStatus = info;
                    }
                }
            });
            if (DataModel.DevNetStatusList.Count > 0 && DataModel.DevNetStatus == null)
            {
                DataModel.DevNetStatus = DataModel.DevNetStatusList[0];
            }
        }
        /// <summary>
        /// Rebuilds every result and error list in the current language while keeping each previous
        /// selection by key; on first run the defaults are Success, NoSsid and 0,
        /// falling back to the first entry when the key is missing, which requires each list to be
        /// non-empty.
        /// </summary>
        private void InitResultData()
        {
            var result = DataModel.FuncResult?.Key ?? ResultType.Success;
            DataModel.FuncResultList?.Clear();
            DataModel.FuncResultList = GetResultDataList();
            DataModel.FuncResult = DataModel.FuncResultList.FirstOrDefault(p => p.Key == result) ?? DataModel.FuncResultList[0];
            var err = DataModel.FuncError?.Key ?? FuncTestErrType.NoSsid;
            DataModel.FuncErrorList?.Clear();
            DataModel.FuncErrorList = GetFuncTestErrorDataList();
            DataModel.FuncError = DataModel.FuncErrorList.FirstOrDefault(p => p.Key == err) ?? DataModel.FuncErrorList[0];

            var modelType = DataModel.ModuleUpgradeReq?.Key ?? 0;
            DataModel.ModuleUpgradeReqList?.Clear();
            DataModel.ModuleUpgradeReqList = GetModuleUpgradeReqList();
            DataModel.ModuleUpgradeReq = DataModel.ModuleUpgradeReqList.FirstOrDefault(p => p.Key == modelType) ?? DataModel.ModuleUpgradeReqList[0];
            var mcuType = DataModel.McuUpgradeReq?.Key ?? 0;
            DataModel.McuUpgradeReqList?.Clear();
            DataModel.McuUpgradeReqList = GetMcuUpgradeReqList();
            DataModel.McuUpgradeReq = DataModel.McuUpgradeReqList.FirstOrDefault(p => p.Key == mcuType) ?? DataModel.McuUpgradeReqList[0];

            result = DataModel.RssiQueryResult?.Key ?? ResultType.Success;
            DataModel.RssiQueryResultList?.Clear();
            DataModel.RssiQueryResultList = GetResultDataList();
            DataModel.RssiQueryResult = DataModel.RssiQueryResultList.FirstOrDefault(p => p.Key == result) ?? DataModel.RssiQueryResultList[0];
            // The RSSI error keeps its previous key, or 0 on first run, rather than a named
            // default like the others.
            var errType = DataModel.RssiQueryError?.Key ?? 0;
            DataModel.RssiQueryErrorList?.Clear();
            DataModel.RssiQueryErrorList = GetRssiQueryErrorDataList();
            DataModel.RssiQueryError = DataModel.RssiQueryErrorList.FirstOrDefault(p => p.Key == errType) ?? DataModel.RssiQueryErrorList[0];
        }

        /// <summary>
        /// The message is stored even when it is incomplete; without a baud rate or port name
        /// nothing else happens. Start needs the stored comPortstate later.
        /// </summary>
        private void OpenMcuSever(SerialPortModel msg)
        {
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // Connects to the named port at the parsed baud rate; the server is started and
                // registered with CommonPara only if the connection is not already open.
                dataBLL.PortSever = Function.Connect<WiFiSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start is enabled only when a Pid exists, which Browse supplies. If the port is
                // opened after Browse, this line enables it; if Browse runs after the port opens,
                // Browse does.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                // On a closed-port message, the server is stopped if open and a running session is
                // reset to idle. Unlike Stop, this path does not call dataBLL.Stop.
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
        /// The argument is unused: both rebuilds read globalresdic, so they take whatever language
        /// it holds when this runs.
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            InitDevNetStatus();
            InitResultData();
        }

        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpList)
        {
            // Passes the reported points to DownDpInfo, with dataBLL.SendDpInfo as the delegate
            // that sends each one.
            DownDpInfo(dpList.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo, "");
        }

        private void SendDpCache(List<byte[]> dpInfo)
        {
            dataBLL?.SendDpCache(dpInfo);
        }

        /// <summary>
        /// Acts only when the port in use is among the changed names; it closes that port through
        /// the BLL and then ends the session through Stop.
        /// </summary>
        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }

            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                Stop();
            }
        }

        #region Command
        /// <summary>
        /// When no command was assigned, each get builds a new RelayCommand bound to the method.
        /// </summary>
        public RelayCommand StartCommand { get { return _startCommand ?? new RelayCommand(Start); } set { _startCommand = value; } }
        public RelayCommand BrowseCommand { get { return _browseCommand ?? new RelayCommand(Browse); } set { _browseCommand = value; } }

        public RelayCommand QueryProInfoCommand { get { return _queryProInfoCommand ?? new RelayCommand(QueryProInfo); } set { _queryProInfoCommand = value; } }
        public RelayCommand SendDevNetStatusCommand { get { return _sendDevNetStatusCommand ?? new RelayCommand(SendDevNetStatus); } set { _sendDevNetStatusCommand = value; } }

        public RelayCommand ImportOtaFileCommand { get { return _importOtaFileCommand ?? new RelayCommand(ImportOtaFile); } set { _importOtaFileCommand = value; } }
        public RelayCommand StartOtaUpgradeCommand { get { return _startOtaUpgradeCommand ?? new RelayCommand(StartOtaUpgrade); } set { _startOtaUpgradeCommand = value; } }
        public RelayCommand TransOtaFileCommand { get { return _transOtaFileCommand ?? new RelayCommand(TransOtaFile); } set { _transOtaFileCommand = value; } }

        /// <summary>
        /// Toggles the session. Starting needs the stored port state to be open; otherwise the
        /// localized OpenPort message is shown.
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
                
                // The frame pattern, Pid and protocol version are set before dataBLL.Start, so the
                // session begins with them in place.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.Pid = DataModel.Pid;
                dataBLL.ProVer = DataModel.ProVer;
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = false;
                dataBLL.Start();

                DataModel.MainBtnName = "Stop";
                isStart = true;
                isStopSend = false;
                // Clearing the transfer flag lets TransOtaFile run again after a transfer that an
                // earlier session left marked.
                DataModel.IsTransferringFile = false;
            }
            else
            {
                Stop();
            }
        }
        /// <summary>
        /// Shared by the Start toggle and CloseSerialPort. Setting isStopSend to true marks sending
        /// as halted, and IsCanFunc is turned off again.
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
        /// Loads a data-point JSON file chosen by the user. On a parse error or an empty Pro_Key,
        /// both the path and dataPoint are cleared, so no half-loaded file remains.
        /// </summary>
        private void Browse()
        {
            var path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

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
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            // Pro_Key becomes the Pid, which is why an empty key is rejected above.
            DataModel.Pid = dataPoint.Pro_Key;
            // The same model is sent on two tokens, the page's data-point name and the data-point
            // list control, so both listeners receive it.
            Messenger.Default.Send(dataPoint, DataPointName);
            Messenger.Default.Send(dataPoint, DataModel.DataPointListControlName);
            if (dataBLL != null)
            {
                dataBLL.DataPoint = dataPoint;
            }

            // Loading a file alone does not enable Start; the stored port must also be open.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        private void QueryProInfo()
        {
            dataBLL?.QueryProInfo();
        }
        /// <summary>
        /// Does nothing when no status is selected; otherwise the selected Key is sent.
        /// </summary>
        private void SendDevNetStatus()
        {
            if (DataModel.DevNetStatus == null)
            {
                return;
            }
            dataBLL?.SendDevNetStatus(DataModel.DevNetStatus.Key);
        }

        /// <summary>
        /// The previous path and the BLL's content are cleared before reading. A failed import
        /// therefore leaves nothing loaded: importing an empty file after a good one clears both
        /// and shows FileNull.
        /// </summary>
        private void ImportOtaFile()
        {
            var filepath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(filepath))
            {
                return;
            }

            DataModel.OtaFilePath = "";
            dataBLL.SetOtaFileContent(null);
            var bytes = FileHelp.GetBinContent(filepath);
            if (bytes == null || bytes.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            DataModel.OtaFilePath = filepath;
            dataBLL.SetOtaFileContent(bytes);
        }
        /// <summary>
        /// EveryPackageSize is only checked for being non-empty here, not parsed. The file check
        /// reads the disk again, so a file deleted or emptied after import is rejected.
        /// </summary>
        private void StartOtaUpgrade()
        {
            if (string.IsNullOrEmpty(DataModel.EveryPackageSize))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EveryPackageSizeNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (string.IsNullOrEmpty(DataModel.OtaFilePath) || !File.Exists(DataModel.OtaFilePath) || new FileInfo(DataModel.OtaFilePath).Length <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            dataBLL?.StartOtaUpgrade();
        }
        /// <summary>
        /// Refuses a second transfer while one is flagged. The flag is raised before the call, and
        /// in this class only Start clears it.
        /// </summary>
        private void TransOtaFile()
        {
            if (DataModel.IsTransferringFile)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["TransferringFile"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            if (string.IsNullOrEmpty(DataModel.EveryPackageSize))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["EveryPackageSizeNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            DataModel.IsTransferringFile = true;
            dataBLL?.TransOtaFile();
        }
        #endregion
    }
}
