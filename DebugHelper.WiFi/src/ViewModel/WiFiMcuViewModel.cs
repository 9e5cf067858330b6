/*
 * Drives the WiFi MCU debugging page. It keeps one WiFiMcuModel for data binding and gives that
 * same instance to WiFiMcuBLL, then forwards button commands and messenger messages to the BLL.
 * Register must run before any message reaches it, and UnRegister removes every subscription
 * again. An incoming serial-port message creates and opens the server, Browse loads the data-point
 * file that supplies the Pid, and Start copies the model's selections into the BLL and starts it.
 * Status texts are cached as raw values so ChangeLanguage can re-resolve them, and data-point
 * reports run on background tasks until isStopSend is set.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DebugHelper.WiFi.ViewModel
{
    public class WiFiMcuViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Loaded by Browse from the chosen JSON file; reset to null when parsing fails or the file
        /// has no Pro_Key.
        /// </summary>
        private DpModel wifiDataPoint;

        /// <summary>
        /// Filled in place by SetWeatherInfo and handed to OpenWeatherFunc, so the BLL always
        /// receives this same list instance.
        /// </summary>
        private List<SourceData> weatherSelectedList = new List<SourceData>();

        /// <summary>
        /// Created once in the constructor; its DataModel points at the same WiFiMcuModel instance
        /// this view model binds.
        /// </summary>
        private readonly WiFiMcuBLL wifiMcuBLL;

        /// <summary>
        /// The last raw values received for the memory, module, infrared and RSSI statuses, kept so
        /// ChangeLanguage can rebuild the localized display text without new messages.
        /// </summary>
        private MessageModel memoryInfo;
        private string moduleStatus;
        private string infraredStatus;
        private string rssiStatus;

        private WiFiMcuModel _wifiMcuModel = null;
        /// <summary>
        /// Replacing the instance here raises PropertyChanged only; wifiMcuBLL.DataModel keeps the
        /// instance assigned in the constructor.
        /// </summary>
        public WiFiMcuModel WifiMcuModel
        {
            get { return _wifiMcuModel; }
            set
            {
                _wifiMcuModel = value;
                RaisePropertyChanged(() => WifiMcuModel);
            }
        }

        /// <summary>
        /// The model must exist before the Set/Init calls, because each one reads and writes
        /// WifiMcuModel. At construction no selection exists yet, so each Init falls back to its
        /// default key.
        /// </summary>
        public WiFiMcuViewModel()
        {
            wifiMcuBLL = new WiFiMcuBLL();
            _wifiMcuModel = new WiFiMcuModel();
            _wifiMcuModel.MainBtnName = "Start";
            SetNetConnectType();
            InitReportType();
            InitWorkMode();
            InitProcessingMode();
            InitPackageSize();
            InitFuncTestType();

            // Upgrade packet sizes offered to the user; Start and SelectUpdateSize send the chosen
            // one to the BLL as a string, e.g. 1024 becomes "1024".
            _wifiMcuModel.McuPackageSizeList = new ObservableCollection<int>();
            _wifiMcuModel.McuPackageSizeList.Add(256);
            _wifiMcuModel.McuPackageSizeList.Add(512);
            _wifiMcuModel.McuPackageSizeList.Add(1024);

            // Shared instance: values the BLL writes to DataModel show up in the bound view, and
            // values the user edits are visible to the BLL.
            wifiMcuBLL.DataModel = WifiMcuModel;
            InitDataSet(WifiMcuModel);
        }


        /// <summary>
        /// 注册消息
        /// </summary>
        public void Register()
        {
            // One token is used for both the BLL's and this view model's show-message target, so
            // both post to the same output panel.
            wifiMcuBLL.ShowMessageId = ToMainShowMsgUCId = MessengerCmd.WiFiMCUShowMsg;

            //打开串口
            Messenger.Default.Register<SerialPortModel>(this, MessengerCmd.WiFiMcuSerialPorInfo, msg =>
            {
                // comPortstate in the message tells whether the port should be opened or closed.
                OpenWiFiMcuSever(msg);
            });

            //设置WiFi RSSI
            Messenger.Default.Register<string>(this, MessengerCmd.WIFIRssiStatus, msg =>
            {
                SetWIFIRssiStatus(msg);
            });

            //WiFi内存
            Messenger.Default.Register<MessageModel>(this, MessengerCmd.WiFiMemoryInfo, msg =>
            {
                SetWiFiMemoryInfo(msg);
            });

            //设置MCU升级时版本号
            Messenger.Default.Register<bool>(this, MessengerCmd.WiFiCurrentVer, msg =>
            {
                SetWiFiCurrentVer(msg);
            });

            //设置模组工作状态
            Messenger.Default.Register<string>(this, MessengerCmd.WiFiModuelWorkStatus, msg =>
           {
               SetModuelStatusShow(msg);
           });

            Messenger.Default.Register<string>(this, MessengerCmd.InfraredStatusShowMsg, msg =>
            {
                SetInfraredStatus(msg);
            });

            Messenger.Default.Register<List<SourceData>>(this, MessengerCmd.ReportSelectedInfo, msg =>
            {
                SetWeatherInfo(msg);
            });

            Messenger.Default.Register<bool>(this, MessengerCmd.SetFlowTransBtnFlag, msg =>
            {
                SetFlowCanTransFlag(msg);
            });

            //数据点
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, MessengerCmd.WiFiMcuDataPoint + "ReportCmd", msg =>
            {
                // The "ReportCmd" suffix gives this a token separate from the plain
                // WiFiMcuDataPoint token on which Browse sends the DpModel.
                ReportDpInfo(msg);
            });

            //用来下载数据点的设置
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, msg =>
            {
                // Stored as the settings ReportDpInfo reads. Running report loops read this field
                // on every pass, so a new message changes their timing. The test area is shown
                // only when TestFuncStatus is Enable.
                sendDataSetModel = Function.Clone(msg);
                WifiMcuModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            });

            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, msg =>
            {
                ChangeLanguage(msg);
            });

            // HexSendName and DpExceptionName come from the base view model, and they scope these
            // tokens to this page.
            Messenger.Default.Register<List<byte[]>>(this, HexSendName, msg =>
            {
                SendHexCmd(msg);
            });

            Messenger.Default.Register<List<string>>(this, DpExceptionName + MessengerCmd.SendDpException, msg =>
            {
                SendDpExceptionCmd(msg);
            });

            Messenger.Default.Register<bool>(this, DpExceptionName + MessengerCmd.StopSendDpException, msg =>
            {
                StopSendDpExceptionCmd(msg);
            });

            // The message carries port names; this page closes its port only when its own port
            // name is in the list.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, msg =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// 解除注册
        /// </summary>
        public void UnRegister()
        {
            // MvvmLight's Unregister(recipient) drops every registration of this instance,
            // whatever its message type or token.
            Messenger.Default.Unregister(this);
        }

        private void OpenWiFiMcuSever(SerialPortModel msg)
        {
            // The message is stored before it is checked, so a null or incomplete message still
            // replaces the previous port model and later calls see it.
            serialPortModel = msg;
            if (serialPortModel == null
                || string.IsNullOrEmpty(serialPortModel.BaudRate)
                || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            wifiMcuBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // int.Parse throws when BaudRate is not a whole number; for example "115200"
                // parses and "115200 bps" throws.
                wifiMcuBLL.WiFiMcuSever = Function.Connect<WiFiMCUSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!wifiMcuBLL.WiFiMcuSever.ConnectEntity.IsOpen)
                {
                    wifiMcuBLL.WiFiMcuSever.Start();
                    // Registered as the shared communication server only when this call opened the
                    // port.
                    CommonPara.SetCommunicationServer(wifiMcuBLL.WiFiMcuSever);
                }
                // Start stays disabled until Browse has set a Pid. Browse in turn checks the port
                // state, so the two can happen in either order.
                WifiMcuModel.IsCanStart = !string.IsNullOrEmpty(WifiMcuModel.Pid);
            }
            else
            {
                if (wifiMcuBLL.WiFiMcuSever.ConnectEntity.IsOpen)
                {
                    wifiMcuBLL.WiFiMcuSever.Stop();
                }
                // Resets the same UI flags as Stop when a run is active, but does not call
                // wifiMcuBLL.Stop.
                if (isStart)
                {
                    WifiMcuModel.MainBtnName = "Start";
                    isStart = false;
                    WifiMcuModel.IsCanFunc = false;
                    isStopSend = true;
                    Messenger.Default.Send<bool>(true, MessengerCmd.SetWiFiMcuViewAttribute);
                }
            }
        }

        private void SetWIFIRssiStatus(string val)
        {
            rssiStatus = val;
            // Caches the raw value first so a later language change can render it again.
            SetRssiStatus(rssiStatus);
        }

        private void SetWiFiMemoryInfo(MessageModel msg)
        {
            memoryInfo = msg;
            SetMemoryInfo(memoryInfo);
        }

        /// <summary>
        /// 升级时设置MCU版本号
        /// </summary>
        /// <param name="val">值</param>
        private void SetWiFiCurrentVer(bool val)
        {
            if (WifiMcuModel != null)
            {
                // The upgrade version becomes the current one when it is non-null; otherwise the
                // current version stays. The BLL then gets the same value.
                WifiMcuModel.CurrentVer = WifiMcuModel.UpagdeVer ?? WifiMcuModel.CurrentVer;
                wifiMcuBLL.CurrentMcuVer = WifiMcuModel.CurrentVer;
            }
        }

        /// <summary>
        /// 设置模组工作状态显示
        /// </summary>
        /// <param name="val"></param>
        private void SetModuelStatusShow(string val)
        {
            moduleStatus = val;
            SetModuelStatus(moduleStatus);
        }

        private void SetInfraredStatus(string val)
        {
            infraredStatus = val;
            SetInfraredStatusDetail(infraredStatus);
        }

        private void SetWeatherInfo(List<SourceData> list)
        {
            // Clears first, so a null or empty message leaves the list empty rather than keeping
            // stale entries.
            weatherSelectedList.Clear();
            if (list?.Count > 0)
            {
                weatherSelectedList.AddRange(list);
            }
        }

        private void SetFlowCanTransFlag(bool isEnabled)
        {
            if (WifiMcuModel != null)
            {
                WifiMcuModel.IsCanTransFlow = isEnabled;
            }
        }

        /// <summary>
        /// Reports the received data-point commands on a background task, according to
        /// WiFiDataFormat. With "subsection", each command is sent on its own. With "combine", all
        /// commands are merged into one frame. A WiFiDataFormat of any other value sends nothing.
        /// Nothing is sent while the port is closed, and a missing settings message only shows a
        /// notice.
        /// </summary>
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> msg)
        {
            if (!wifiMcuBLL.WiFiMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // 间隔下发
            if (sendDataSetModel == null)
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["SetingIsNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            var dataType = sendDataSetModel.WiFiDataFormat;
            // A "combine" report with the timer off is sent once, merged into a single frame, and
            // with the transfer parameter of the chosen report type. With the timer on, the
            // "combine" branch further down repeats the merged frame and uses the same parameter.
            if ("combine".Equals(dataType) && !sendDataSetModel.TimeFlag)
            {
                var mcuTask = new Task(() =>
                {
                    // Starts empty and appends each command's bytes in list order, so the frame
                    // follows the order of msg.
                    byte[] tempBytes = new byte[] { };
                    foreach (var item in msg)
                    {
                        tempBytes = Function.MergerArray(tempBytes, item.DpCmdBytes);
                    }
                    // This one-shot path does not check isStopSend, so it also sends when no run
                    // is active.
                    ReportCmdEx(tempBytes);
                });
                mcuTask.Start();
                return;
            }

            if ("subsection".Equals(dataType))
            {
                var mcuTask = new Task(() =>
                {
                    // isStopSend is checked only before each pass, so Stop lets the current pass
                    // finish and ends the loop after the following DelayTimes sleep. If no run is
                    // active, isStopSend is true and nothing is sent.
                    while (!isStopSend)
                    {
                        foreach (var item in msg)
                        {
                            ReportCmd(item);
                            // The pause follows every item, the last one included. For example, 3
                            // items with IntervalTimes 100 take about 300 ms per pass before
                            // DelayTimes. A value of 0 or less sends the items back to back.
                            if (sendDataSetModel.IntervalTimes > 0)
                            {
                                Thread.Sleep(sendDataSetModel.IntervalTimes);
                            }
                        }
                        // Without TimeFlag, exactly one pass is made.
                        if (!sendDataSetModel.TimeFlag)
                        {
                            break;
                        }
                        else
                        {
                            // DelayTimes is the gap between passes, in the milliseconds that
                            // Thread.Sleep takes.
                            Thread.Sleep(sendDataSetModel.DelayTimes);
                        }
                    }
                });
                mcuTask.Start();
            }
            else if ("combine".Equals(dataType))
            {
                var mcuTask = new Task(() =>
                {
                    // The merge is done once, before the loop, so every repetition sends the same
                    // bytes.
                    byte[] tempBytes = new byte[] { };
                    foreach (var item in msg)
                    {
                        tempBytes = Function.MergerArray(tempBytes, item.DpCmdBytes);
                    }
                    // Like the subsection loop, this one stops only at the check before each send.
                    while (!isStopSend)
                    {
                        ReportCmdEx(tempBytes);
                        if (!sendDataSetModel.TimeFlag)
                        {
                            break;
                        }
                        else
                        {
                            Thread.Sleep(sendDataSetModel.DelayTimes);
                        }
                    }
                });
                mcuTask.Start();
            }
        }

        /// <summary>
        /// 上报单条数据点命令info
        /// </summary>
        /// <param name="cmdInfo"></param>
        private void ReportCmd(DPCmdInfo cmdInfo)
        {
            // The SyncModel report type is sent with transfer parameter 0x22. Every other type is
            // sent with 0x07.
            byte tranPara = WifiMcuModel.ReportType.Key == ReportModel.SyncModel ? (byte)0x22 : (byte)0x07;
            wifiMcuBLL.ReportCmd(cmdInfo, tranPara);
        }

        /// <summary>
        /// 上报单条数据点命令bytes
        /// </summary>
        /// <param name="dpCmdBytes"></param>
        private void ReportCmd(byte[] dpCmdBytes)
        {
            // Unlike ReportCmdEx, it ignores the report type and always sends with 0x07.
            wifiMcuBLL.ReportCmd(dpCmdBytes, (byte)0x07);
        }

        private void ReportCmdEx(byte[] dpCmdBytes)
        {
            // Applies the same SyncModel/0x07 choice as ReportCmd(DPCmdInfo), but to a merged byte
            // frame.
            byte tranPara = WifiMcuModel.ReportType.Key == ReportModel.SyncModel ? (byte)0x22 : (byte)0x07;
            wifiMcuBLL.ReportCmd(dpCmdBytes, tranPara);
        }

        /// <summary>
        /// 修改语言
        /// </summary>
        /// <param name="type"></param>
        private void ChangeLanguage(LanguageType type)
        {
            // Rebuilds each localized list and cached status text from the current resource
            // dictionary. Every Init method keeps the selected key, so the user's choices survive
            // the switch.
            SetNetConnectType();
            SetMemoryInfo(memoryInfo);
            SetModuelStatus(moduleStatus);
            SetInfraredStatusDetail(infraredStatus);
            SetRssiStatus(rssiStatus);
            InitReportType();
            InitWorkMode();
            InitProcessingMode();
            InitFuncTestType();
        }

        /// <summary>
        /// 修改网络类型
        /// </summary>
        private void SetNetConnectType()
        {
            if (WifiMcuModel.NetConnectTypesList == null)
            {
                // Created once and later only cleared and refilled, so a view bound to this
                // collection keeps the same instance.
                WifiMcuModel.NetConnectTypesList = new ObservableCollection<ComboBoxInfoModel<NetConnectType>>();
            }
            // The selected key is kept across rebuilding the list so a language change does not
            // reset the user's choice. With nothing selected, it falls back to Default.
            var selectKey = NetConnectType.Default;
            if (WifiMcuModel.NetConnectType != null)
            {
                selectKey = WifiMcuModel.NetConnectType.Key;
            }
            // The fill order Default, LowPower, Special must match the index lookups below: 0, 1
            // and 2.
            WifiMcuModel.NetConnectTypesList.Clear();
            WifiMcuModel.NetConnectTypesList.Add(new ComboBoxInfoModel<NetConnectType>() { Key = NetConnectType.Default, DisplayName = SingletonInfo.GetInstance().globalresdic["Default"].ToString() });
            WifiMcuModel.NetConnectTypesList.Add(new ComboBoxInfoModel<NetConnectType>() { Key = NetConnectType.LowPower, DisplayName = SingletonInfo.GetInstance().globalresdic["LowPower"].ToString() });
            WifiMcuModel.NetConnectTypesList.Add(new ComboBoxInfoModel<NetConnectType>() { Key = NetConnectType.Special, DisplayName = SingletonInfo.GetInstance().globalresdic["Special"].ToString() });

            if (selectKey == NetConnectType.LowPower)
            {
                WifiMcuModel.NetConnectType = WifiMcuModel.NetConnectTypesList[1];
            }
            else if (selectKey == NetConnectType.Special)
            {
                WifiMcuModel.NetConnectType = WifiMcuModel.NetConnectTypesList[2];
            }
            else
            {
                WifiMcuModel.NetConnectType = WifiMcuModel.NetConnectTypesList[0];
            }
        }

        private void InitReportType()
        {
            // Remembers the selected key, replaces the list with freshly localized entries, and
            // reselects by key. It falls back to the first entry when the key is absent, and to
            // AsyncModel when nothing was selected yet.
            var lastKey = WifiMcuModel.ReportType?.Key ?? ReportModel.AsyncModel;
            WifiMcuModel.ReportTypeList = GetReportTypeList();
            WifiMcuModel.ReportType = WifiMcuModel.ReportTypeList.FirstOrDefault(p => p.Key == lastKey) ?? WifiMcuModel.ReportTypeList[0];
        }

        private void InitWorkMode()
        {
            // Same reselect-by-key pattern; MCUandModule is the default before anything is
            // selected.
            var lastKey = WifiMcuModel.WorkModel?.Key ?? ModuleWorkModel.MCUandModule;
            WifiMcuModel.WorkModelList = GetWorkModeList();
            WifiMcuModel.WorkModel = WifiMcuModel.WorkModelList.FirstOrDefault(p => p.Key == lastKey) ?? WifiMcuModel.WorkModelList[0];
        }

        private void InitProcessingMode()
        {
            // The first call builds 10 rows, each with its own option list, starting on the first
            // option. Later calls keep the rows and only re-localize each row's list, keeping that
            // row's selected key or defaulting to Accumulation.
            if (WifiMcuModel.MultiMapList == null)
            {
                WifiMcuModel.MultiMapList = new ObservableCollection<MultiMapModel>();
                for (int i = 0; i < 10; i++)
                {
                    var model = new MultiMapModel() { ProcessingModeList = GetProcessingModeList() };
                    model.ProcessingMode = model.ProcessingModeList[0];
                    WifiMcuModel.MultiMapList.Add(model);
                }
            }
            else
            {
                // ToList takes a snapshot of the rows for ForEach; each row's own list and
                // selection are replaced in place.
                WifiMcuModel.MultiMapList.Cast<MultiMapModel>().ToList().ForEach(p =>
                {
                    var lastKey = p.ProcessingMode?.Key ?? ProcessingMode.Accumulation;
                    p.ProcessingModeList = GetProcessingModeList();
                    p.ProcessingMode = p.ProcessingModeList.FirstOrDefault(t => t.Key == lastKey) ?? p.ProcessingModeList[0];
                });
            }
        }

        private void InitPackageSize()
        {
            // Byte512 is the default size before anything is selected; the list comes from the
            // base helper with its flag set to false.
            var lastKey = WifiMcuModel.PackageSize?.Key ?? GetPackageSize.Byte512;
            WifiMcuModel.PackageSizeList = GetEveryPackageSizeList(false);
            WifiMcuModel.PackageSize = WifiMcuModel.PackageSizeList.FirstOrDefault(p => p.Key == lastKey) ?? WifiMcuModel.PackageSizeList[0];
        }

        private void InitFuncTestType()
        {
            // ScanSpecifiedRoutes is the default test type before anything is selected.
            var lastKey = WifiMcuModel.FuncTestType?.Key ?? FuncTestType.ScanSpecifiedRoutes;
            WifiMcuModel.FuncTestTypeList = GetFuncTestTypeList();
            WifiMcuModel.FuncTestType = WifiMcuModel.FuncTestTypeList.FirstOrDefault(p => p.Key == lastKey) ?? WifiMcuModel.FuncTestTypeList[0];
        }

        private void SetMemoryInfo(MessageModel msg)
        {
            // A null message or an empty LanguageCmd shows the localized "Unknown". Otherwise the
            // raw Msg is joined with the looked-up text: Msg "A" with a resource text "B" gives "A
            // B.....".
            if (msg == null || string.IsNullOrEmpty(msg.LanguageCmd))
            {
                WifiMcuModel.MemoryInfo = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                return;
            }
            WifiMcuModel.MemoryInfo = $"{msg.Msg} {SingletonInfo.GetInstance().globalresdic[msg.LanguageCmd].ToString()}.....";
        }

        private void SetModuelStatus(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                WifiMcuModel.ModuleStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                return;
            }
            // The incoming value is a resource key, not display text; it is looked up in the
            // current language.
            WifiMcuModel.ModuleStatus = SingletonInfo.GetInstance().globalresdic[val].ToString();
        }

        private void SetInfraredStatusDetail(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                WifiMcuModel.InfraredStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                return;
            }
            // Like the module status, the value is a resource key resolved in the current
            // language.
            WifiMcuModel.InfraredStatus = SingletonInfo.GetInstance().globalresdic[val].ToString();
        }

        private void SetRssiStatus(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                WifiMcuModel.RssiStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
                return;
            }
            // Unlike the other statuses, RSSI text is shown as received, with no resource lookup.
            WifiMcuModel.RssiStatus = val;
        }

        private void SendHexCmd(List<byte[]> msg)
        {
            // Hex frames are dropped silently while the port is closed.
            if (!wifiMcuBLL.WiFiMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }

            // The server's SendData method is handed to the base helper as the sending delegate.
            SendHexCmdInfo(msg, wifiMcuBLL.WiFiMcuSever.SendData);
        }

        private void SendDpExceptionCmd(List<string> list)
        {
            // Forwards to the base helper's overload with the server's SendData as the sender;
            // StopSendDpExceptionCmd ends that sending.
            SendDpExceptionCmd(list, wifiMcuBLL.WiFiMcuSever.SendData);
        }

        private void CloseSerialPort(List<string> names)
        {
            // Nothing is closed when no port was ever chosen, because there is then no name to
            // match.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }

            // List.Contains compares the names exactly, so "COM3" matches only "COM3".
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                wifiMcuBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                // Stop also resets the button and flags and ends any running report loop.
                Stop();
            }
        }

        #region Command

        /// <summary>
        /// Each backing field is assigned only through its setter; the getter below does not store
        /// the command it creates.
        /// </summary>
        private RelayCommand _startCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand StartCommand
        {
            get
            {
                // When no command was assigned, every read of the property creates a new
                // RelayCommand bound to the same handler. The same pattern holds for each command
                // property in this region.
                return _startCommand ?? new RelayCommand(Start);
            }
            set
            {
                _startCommand = value;
            }
        }

        private RelayCommand _browseCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand BrowseCommand
        {
            get
            {
                return _browseCommand ?? new RelayCommand(Browse);
            }
            set
            {
                _browseCommand = value;
            }
        }

        private RelayCommand _queryMemoryCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand QueryMemoryCommand
        {
            get
            {
                return _queryMemoryCommand ?? new RelayCommand(QueryMemory);
            }
            set
            {
                _queryMemoryCommand = value;
            }
        }

        private RelayCommand _resetModelCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand ResetModelCommand
        {
            get
            {
                return _resetModelCommand ?? new RelayCommand(ResetModule);
            }
            set
            {
                _resetModelCommand = value;
            }
        }

        private RelayCommand _apModelCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand ApModelCommand
        {
            get
            {
                return _apModelCommand ?? new RelayCommand(SetAPModel);
            }
            set
            {
                _apModelCommand = value;
            }
        }

        private RelayCommand _ezModelCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand EzModelCommand
        {
            get
            {
                return _ezModelCommand ?? new RelayCommand(SetEZModel);
            }
            set
            {
                _ezModelCommand = value;
            }
        }

        private RelayCommand _rssiCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand RssiCommand
        {
            get
            {
                return _rssiCommand ?? new RelayCommand(QueryRssi);
            }
            set
            {
                _rssiCommand = value;
            }
        }

        private RelayCommand _getSystemTimeCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand GetSystemTimeCommand
        {
            get
            {
                return _getSystemTimeCommand ?? new RelayCommand(GetSystemTime);
            }
            set
            {
                _getSystemTimeCommand = value;
            }
        }

        private RelayCommand _functionTestCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand FunctionTestCommand
        {
            get
            {
                return _functionTestCommand ?? new RelayCommand(FuncTest);
            }
            set
            {
                _functionTestCommand = value;
            }
        }

        private RelayCommand _getLocalTimeCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand GetLocalTimeCommand
        {
            get
            {
                return _getLocalTimeCommand ?? new RelayCommand(GetLocalTime);
            }
            set
            {
                _getLocalTimeCommand = value;
            }
        }

        private RelayCommand _openWeatherFunCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand OpenWeatherFunCommand
        {
            get
            {
                return _openWeatherFunCommand ?? new RelayCommand(OpenWeatherFunc);
            }
            set
            {
                _openWeatherFunCommand = value;
            }
        }

        private RelayCommand _flowStartCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand FlowStartCommand
        {
            get
            {
                return _flowStartCommand ?? new RelayCommand(StartFlowServer);
            }
            set
            {
                _flowStartCommand = value;
            }
        }

        private RelayCommand _flowStartTransCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand FlowStartTransCommand
        {
            get
            {
                return _flowStartTransCommand ?? new RelayCommand(StartFlowTrans);
            }
            set
            {
                _flowStartTransCommand = value;
            }
        }

        private RelayCommand _flowTransCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand FlowTransCommand
        {
            get
            {
                return _flowTransCommand ?? new RelayCommand(TransFlow);
            }
            set
            {
                _flowTransCommand = value;
            }
        }

        private RelayCommand _flowEndCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand FlowEndCommand
        {
            get
            {
                return _flowEndCommand ?? new RelayCommand(EndFlow);
            }
            set
            {
                _flowEndCommand = value;
            }
        }

        private RelayCommand _browseFlowCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand BrowseFlowCommand
        {
            get
            {
                return _browseFlowCommand ?? new RelayCommand(BrowseFlowFile);
            }
            set
            {
                _browseFlowCommand = value;
            }
        }

        private RelayCommand _infraredTestCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand InfraredTestCommand
        {
            get
            {
                return _infraredTestCommand ?? new RelayCommand(InfraredTest);
            }
            set
            {
                _infraredTestCommand = value;
            }
        }

        private RelayCommand _stopHeartCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand StopHeartCommand
        {
            get
            {
                return _stopHeartCommand ?? new RelayCommand(StopHeart);
            }
            set
            {
                _stopHeartCommand = value;
            }
        }
        private RelayCommand _selectionChangedCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand SelectionChangedCommand
        {
            get
            {
                // Fired when the upgrade packet size selection changes, so the BLL's buffer
                // follows the combo box.
                return _selectionChangedCommand ?? new RelayCommand(SelectUpdateSize);
            }
            set
            {
                _selectionChangedCommand = value;
            }
        }

        private RelayCommand _confNetCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand ConfNetCommand
        {
            get
            {
                return _confNetCommand ?? new RelayCommand(ConfNet);
            }
            set
            {
                _confNetCommand = value;
            }
        }

        private RelayCommand _moduleMacCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand ModuleMacCommand
        {
            get
            {
                return _moduleMacCommand ?? new RelayCommand(GetModuleMac);
            }
            set
            {
                _moduleMacCommand = value;
            }
        }

        private RelayCommand _multiMapCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand MultiMapCommand
        {
            get
            {
                return _multiMapCommand ?? new RelayCommand(TransMultiMapInfo);
            }
            set
            {
                _multiMapCommand = value;
            }
        }

        private RelayCommand _dpStatusCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand DpStatusCommand
        {
            get
            {
                return _dpStatusCommand ?? new RelayCommand(ReportDpStatus);
            }
            set
            {
                _dpStatusCommand = value;
            }
        }

        private RelayCommand _netStatusCommand;
        /// <summary>
        /// Command
        /// </summary>
        public RelayCommand NetStatusCommand
        {
            get
            {
                return _netStatusCommand ?? new RelayCommand(GetNetStatus);
            }
            set
            {
                _netStatusCommand = value;
            }
        }

        private void Start()
        {
            // One button toggles between starting and stopping, using isStart from the base view
            // model.
            if (!isStart)
            {
                // The port must be open, as reported by the last serial-port message, before the
                // BLL can start.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Copies the current selections into the BLL before calling its Start, so the run
                // uses what is on screen at that moment.
                wifiMcuBLL.CurrentMcuVer = WifiMcuModel.CurrentVer;
                wifiMcuBLL.NetConnectType = WifiMcuModel.NetConnectType.Key;
                wifiMcuBLL.McuUgBuffer = WifiMcuModel.McuPackageSize.ToString();
                wifiMcuBLL.ModuleWorkModel = WifiMcuModel.WorkModel.Key;
                wifiMcuBLL.Start();
                WifiMcuModel.MainBtnName = "Stop";
                isStart = true;
                WifiMcuModel.IsCanFunc = true;
                // Clearing isStopSend lets later ReportDpInfo loops run; clearing
                // isStopDpException does the same for data-point exception sending.
                isStopSend = false;
                isStopDpException = false;
                // The view-attribute flag is false while running and true after Stop.
                Messenger.Default.Send<bool>(false, MessengerCmd.SetWiFiMcuViewAttribute);
            }
            else
            {
                Stop();
            }
        }

        private void Stop()
        {
            wifiMcuBLL.Stop();
            WifiMcuModel.MainBtnName = "Start";
            isStart = false;
            WifiMcuModel.IsCanFunc = false;
            // Setting isStopSend ends the background report loops at their next check.
            isStopSend = true;
            Messenger.Default.Send<bool>(true, MessengerCmd.SetWiFiMcuViewAttribute);
        }

        private void Browse()
        {
            var filePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // The path is shown at once and cleared again if loading fails.
            WifiMcuModel.DataPointPath = filePath;
            try
            {
                wifiDataPoint = Function.JsonDiserialData<DpModel>(filePath);
            }
            catch (Exception e)
            {
                WifiMcuModel.DataPointPath = null;
                wifiDataPoint = null;
                // A file that cannot be parsed is logged and reported with the localized schema
                // notice, and the previous data point is not kept.
                CommonPara.Log.Error(e.Message);
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A file without Pro_Key is rejected, because that key becomes the Pid that Start
            // depends on.
            if (string.IsNullOrEmpty(wifiDataPoint.Pro_Key))
            {
                Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                wifiDataPoint = null;
                WifiMcuModel.DataPointPath = null;
                return;
            }

            WifiMcuModel.Pid = wifiDataPoint.Pro_Key;
            // The same DpModel is broadcast to the data-point panel and to the exception panel,
            // each on its own token.
            Messenger.Default.Send<DpModel>(wifiDataPoint, MessengerCmd.WiFiMcuDataPoint);
            Messenger.Default.Send<DpModel>(wifiDataPoint, DpExceptionName);
            if (wifiMcuBLL != null)
            {
                wifiMcuBLL.WiFiDataPoint = wifiDataPoint;
            }
            // Start is enabled only when the port is already open; OpenWiFiMcuSever covers the
            // case where the port opens after the file.
            WifiMcuModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        /// <summary>
        /// The handlers below pass straight to WiFiMcuBLL, adding values read from the model at the
        /// moment of the click where the BLL needs them.
        /// </summary>
        private void QueryMemory()
        {
            wifiMcuBLL?.QueryMemory();
        }

        private void GetSystemTime()
        {
            wifiMcuBLL?.GetSystemTime();
        }

        private void FuncTest()
        {
            wifiMcuBLL?.FuncTest();
        }

        private void GetLocalTime()
        {
            wifiMcuBLL?.GetLocalTime();
        }

        private void ResetModule()
        {
            wifiMcuBLL?.ResetModule();
        }

        private void SetAPModel()
        {
            wifiMcuBLL?.SetAPModel();
        }

        private void SetEZModel()
        {
            wifiMcuBLL?.SetEZModel();
        }

        private void OpenWeatherFunc()
        {
            // The same list instance is passed each time, so it carries whatever the latest
            // ReportSelectedInfo message put there.
            wifiMcuBLL?.OpenWeatherFunc(weatherSelectedList);
        }

        private void StopHeart()
        {
            wifiMcuBLL?.StopHeart();
        }

        private void QueryRssi()
        {
            wifiMcuBLL?.QueryRssi();
        }

        private void StartFlowServer()
        {
            wifiMcuBLL?.StartFlowServer();
        }

        private void StartFlowTrans()
        {
            // FlowId is read from the model at click time; the start, transfer and end flow calls
            // each take it this way.
            wifiMcuBLL?.StartFlowTrans(WifiMcuModel.FlowId);
        }

        private void TransFlow()
        {
            wifiMcuBLL?.TransFlow(WifiMcuModel.FlowId);
        }

        private void EndFlow()
        {
            wifiMcuBLL?.EndFlow(WifiMcuModel.FlowId);
        }

        private void BrowseFlowFile()
        {
            var filePath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            // Only the path is recorded here; the file is not read by this handler.
            WifiMcuModel.FlowFilePath = filePath;
        }

        private void InfraredTest()
        {
            wifiMcuBLL?.InfraredTest();
        }

        private void SelectUpdateSize()
        {
            // The same int-to-string conversion as Start, e.g. 256 becomes "256".
            wifiMcuBLL.McuUgBuffer = WifiMcuModel.McuPackageSize.ToString();
        }

        private void ConfNet()
        {
            // SSID, Token and Password are taken from the bound fields as they stand when the
            // button is pressed.
            wifiMcuBLL?.ConfNet(WifiMcuModel.SSID, WifiMcuModel.Token, WifiMcuModel.Password);
        }

        private void GetModuleMac()
        {
            wifiMcuBLL?.GetModuleMac();
        }

        private void TransMultiMapInfo()
        {
            // Sends every row of MultiMapList, the 10 rows built in InitProcessingMode, together
            // with the server version and session id.
            wifiMcuBLL?.TransMultiMapInfo(WifiMcuModel.MapSeverVer, WifiMcuModel.SessionId, WifiMcuModel.MultiMapList);
        }

        private void ReportDpStatus()
        {
            wifiMcuBLL?.ReportDpStatus();
        }

        private void GetNetStatus()
        {
            wifiMcuBLL?.GetNetStatus();
        }
        #endregion
    }
}
