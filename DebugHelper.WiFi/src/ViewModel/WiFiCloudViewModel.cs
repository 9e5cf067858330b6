/*
 * Runs a Wi-Fi cloud debugging page over a serial port. It builds one WiFiCloudModel for the view
 * and hands that same instance to a WiFiCloudBLL, which receives every button action. Register
 * must run before use: it subscribes to messenger broadcasts for port open or close, language
 * change, send settings, data-point reports and port removal. Opening a port creates the BLL's
 * port server. Start then sets the frame pattern from the model's Version and starts the BLL. Each
 * Init method rebuilds one drop-down list and keeps the current selection, so construction and a
 * language switch share one path.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.WiFi.BLL;
using DebugHelper.WiFi.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.WiFi.ViewModel
{
    /// <summary>
    /// The fields serialPortModel, isStart, isStopSend and dataPoint are read and written by
    /// OpenPortSever, Start, Stop, Browse and CloseSerialPort. This keeps the main button text,
    /// IsCanFunc and the port state in step.
    /// </summary>
    public class WiFiCloudViewModel : BaseDataViewModel
    {
        #region ArrayEvent
        /// <summary>
        /// Holds the model that both the view and dataBLL use.
        /// </summary>
        private WiFiCloudModel _dataModel;
        /// <summary>
        /// The setter raises change notification so bindings re-read the model. The constructor
        /// passes its instance to dataBLL.DataModel, so assigning a new model later would leave the
        /// BLL holding the old one.
        /// </summary>
        public WiFiCloudModel DataModel
        {
            get
            {
                return this._dataModel;
            }
            set
            {
                this._dataModel = value;
                this.RaisePropertyChanged(() => this.DataModel);
            }
        }
        #endregion ArrayEvent

        #region DataBrea
        /// <summary>
        /// 数据业务类
        /// </summary>
        private WiFiCloudBLL dataBLL = new WiFiCloudBLL();
        #endregion DataBrea

        #region Function
        /// <summary>
        /// 构造函数
        /// </summary>
        public WiFiCloudViewModel()
            : base()
        {
            // The model must exist first, because every Init method below reads and writes its
            // properties.
            this.DataModel = new WiFiCloudModel();
            // The protocol version shown starts at 1.0.0, the frame version (read by Start) at 0,
            // and the packet size starts empty.
            this.DataModel.ProVer = "1.0.0";
            this.DataModel.Version = "0";
            this.DataModel.EveryPackageSize = "";
		    // At construction every selection is still null, so each Init call picks its built-in
		    // default key, for example ConnectedCloud or Success.
		    InitDevNetStatus();
            InitFuncTestResult();
            InitOpenWeatherResult();
            InitSendWeatherResult();
            InitSignalStrengthResult();
            InitSerialPortNet();
            InitInfraredStatus();
            InitOpenTransStreamResult();
            InitTransStreamResult();
            InitEndTransStreamResult();

            // The BLL holds a reference to this same model, so values edited through bindings are
            // seen by the BLL directly.
            this.dataBLL.DataModel = this.DataModel;
            // Runs only after the model and all lists are ready.
            base.InitDataSet();
        }

        #region DecInit
        #region 设备网络状态
        /// <summary>
        /// 设备网络状态
        /// </summary>
        private void InitDevNetStatus()
        {
            // The current key is read before the list is rebuilt, so the user's choice survives a
            // rebuild such as a language switch. With no earlier choice, ConnectedCloud is the
            // default.
            var ret = this.DataModel.DevNetStatus == null ? DevNetStatus.ConnectedCloud : this.DataModel.DevNetStatus.Key;
            // The list is rebuilt from the base builder on every call, so its display text follows
            // the base's current state.
            this.DataModel.DevNetStatusList = base.GetDevNetStatusList();
            // The saved key is looked up in the new list. If it is not there, index 0 is taken, so
            // the builder must return at least one entry.
            this.DataModel.DevNetStatus = this.DataModel.DevNetStatusList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.DevNetStatusList[0];
        }
        #endregion 设备网络状态

        #region 功能测试结果
        /// <summary>
        /// 功能测试结果
        /// </summary>
        private void InitFuncTestResult()
        {
            // Result and error selections follow the same save, rebuild and reselect pattern. Here
            // the defaults are Success and NoSsid.
            var ret = this.DataModel.FuncResult == null ? ResultType.Success : this.DataModel.FuncResult.Key;
            this.DataModel.FuncResultList = base.GetResultDataList();
            this.DataModel.FuncResult = this.DataModel.FuncResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.FuncResultList[0];

            // The error selection is kept separately from the result, so switching the result to a
            // failure and back does not lose the chosen error.
            var type = this.DataModel.FuncError == null ? FuncTestErrType.NoSsid : this.DataModel.FuncError.Key;
            this.DataModel.FuncErrorList = base.GetFuncTestErrorDataList();
            this.DataModel.FuncError = this.DataModel.FuncErrorList.FirstOrDefault(p => p.Key == type) ?? this.DataModel.FuncErrorList[0];
        }
        #endregion 功能测试结果

        #region 请求天气
        /// <summary>
        /// 请求天气
        /// </summary>
        private void InitOpenWeatherResult()
        {
            // The weather request result defaults to Success, and its error defaults to
            // IllegalData.
            var ret = this.DataModel.OpenWeatherResult == null ? ResultType.Success : this.DataModel.OpenWeatherResult.Key;
            this.DataModel.OpenWeatherResultList = base.GetResultDataList();
            this.DataModel.OpenWeatherResult = this.DataModel.OpenWeatherResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.OpenWeatherResultList[0];

            // The error list comes from GetOpenWeatherErrList, which is a different builder from
            // the send-weather list below.
            var type = this.DataModel.OpenWeatherErr == null ? OpenWeatherErrType.IllegalData : this.DataModel.OpenWeatherErr.Key;
            this.DataModel.OpenWeatherErrList = base.GetOpenWeatherErrList();
            this.DataModel.OpenWeatherErr = this.DataModel.OpenWeatherErrList.FirstOrDefault(p => p.Key == type) ?? this.DataModel.OpenWeatherErrList[0];
        }
        #endregion 请求天气

        #region 发送天气
        /// <summary>
        /// 发送天气
        /// </summary>
        private void InitSendWeatherResult()
        {
            // The weather send result defaults to Success, and its error defaults to NoAuthority.
            var ret = this.DataModel.SendWeatherResult == null ? ResultType.Success : this.DataModel.SendWeatherResult.Key;
            this.DataModel.SendWeatherResultList = base.GetResultDataList();
            this.DataModel.SendWeatherResult = this.DataModel.SendWeatherResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.SendWeatherResultList[0];

            // The previous error key is kept across rebuilds, in the same way as the
            // request-weather error.
            var type = this.DataModel.SendWeatherErr == null ? SendWeatherErrType.NoAuthority : this.DataModel.SendWeatherErr.Key;
            this.DataModel.SendWeatherErrList = base.GetSendWeatherErrList();
            this.DataModel.SendWeatherErr = this.DataModel.SendWeatherErrList.FirstOrDefault(p => p.Key == type) ?? this.DataModel.SendWeatherErrList[0];
        }
        #endregion 发送天气

        #region 信号强度
        /// <summary>
        /// 信号强度
        /// </summary>
        private void InitSignalStrengthResult()
        {
            // Signal strength has a result list only, with no error list.
            var ret = this.DataModel.SignalStrengthResult == null ? ResultType.Success : this.DataModel.SignalStrengthResult.Key;
            this.DataModel.SignalStrengthResultList = base.GetResultDataList();
            this.DataModel.SignalStrengthResult = this.DataModel.SignalStrengthResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.SignalStrengthResultList[0];
        }
        #endregion 信号强度

        #region 串口网口
        /// <summary>
        /// 串口网口
        /// </summary>
        private void InitSerialPortNet()
        {
            // Defaults to ReceivedSuccess when nothing is selected yet.
            var ret = this.DataModel.SerialPortNetResult == null ? SerialPortNetType.ReceivedSuccess : this.DataModel.SerialPortNetResult.Key;
            this.DataModel.SerialPortNetResultList = base.GetSerialPortNetResultList();
            this.DataModel.SerialPortNetResult = this.DataModel.SerialPortNetResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.SerialPortNetResultList[0];
        }
        #endregion 串口网口

        #region 红外监控
        /// <summary>
        /// 红外监控状态
        /// </summary>
        private void InitInfraredStatus()
        {
            // Defaults to AtSend when nothing is selected yet.
            var ret = this.DataModel.InfraredStatus == null ? InfraredStatus.AtSend : this.DataModel.InfraredStatus.Key;
            this.DataModel.InfraredStatusList = base.GetInfraredStatusList();
            this.DataModel.InfraredStatus = this.DataModel.InfraredStatusList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.InfraredStatusList[0];
        }
        #endregion 红外监控

        /// <summary>
        /// 开启流传输结果
        /// </summary>
        private void InitOpenTransStreamResult()
        {
            var ret = this.DataModel.OpenTransStreamResult == null ? StreamResultType.Success : this.DataModel.OpenTransStreamResult.Key;
            // The open and end lists are built with false and the transfer list with true. All
            // three fall back to Success when nothing is selected yet.
            this.DataModel.OpenTransStreamResultList = base.GetTransStreamResultList(false);
            this.DataModel.OpenTransStreamResult = this.DataModel.OpenTransStreamResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.OpenTransStreamResultList[0];
        }

        /// <summary>
        /// 流传输结果
        /// </summary>
        private void InitTransStreamResult()
        {
            // This is the only transfer-result list built with true.
            var ret = this.DataModel.TransStreamResult == null ? StreamResultType.Success : this.DataModel.TransStreamResult.Key;
            this.DataModel.TransStreamResultList = base.GetTransStreamResultList(true);
            this.DataModel.TransStreamResult = this.DataModel.TransStreamResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.TransStreamResultList[0];
        }

        /// <summary>
        /// 关闭流传输结果
        /// </summary>
        private void InitEndTransStreamResult()
        {
            var ret = this.DataModel.EndTransStreamResult == null ? StreamResultType.Success : this.DataModel.EndTransStreamResult.Key;
            this.DataModel.EndTransStreamResultList = base.GetTransStreamResultList(false);
            this.DataModel.EndTransStreamResult = this.DataModel.EndTransStreamResultList.FirstOrDefault(p => p.Key == ret) ?? this.DataModel.EndTransStreamResultList[0];
        }
        #endregion DecInit

        /// <summary>
        /// 注册
        /// </summary>
        public void Register()
        {
            // Messages from the BLL are shown in the main message control identified by
            // ToMainShowMsgUCId.
            this.dataBLL.ShowMessageId = base.ToMainShowMsgUCId;

            // The token is base.SerialPortName, so only port messages sent with that token reach
            // this page's OpenPortSever.
            Messenger.Default.Register<SerialPortModel>(this, base.SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });

            // A language change rebuilds every drop-down list through ChangeLanguage.
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                this.ChangeLanguage(msg);
            });

            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                // Keeps the send-settings model passed through Function.Clone in sendDataSetModel.
                this.sendDataSetModel = Function.Clone(msg);
            });

            // The token is DataPointName plus "ReportCmd", so each page with its own DataPointName
            // receives only its own report commands.
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, (this.DataPointName + "ReportCmd"), (msg) =>
            {
                this.ReportDpInfo(msg);
            });

            // The message carries the names of ports to close; CloseSerialPort acts only when this
            // page's port is among them.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                this.CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// 开启端口服务
        /// </summary>
        private void OpenPortSever(SerialPortModel msg)
        {
            // The message is stored before it is checked, so a null or incomplete message still
            // replaces serialPortModel and then returns early.
            this.serialPortModel = msg;
            // ComPortName?.Text covers a null ComPortName as well as an empty name.
            if (this.serialPortModel == null || string.IsNullOrEmpty(this.serialPortModel.BaudRate) || string.IsNullOrEmpty(this.serialPortModel.ComPortName?.Text))
            {
                return;
            }

            this.dataBLL.SerialPortName = this.serialPortModel.ComPortName.Text;
            // comPortstate true is an open request, and false is a close request.
            if (this.serialPortModel.comPortstate)
            {
                // The baud rate string is parsed as it stands, for example "115200" becomes
                // 115200, and passed to Connect together with the port name.
                this.dataBLL.PortSever = Function.Connect<WiFiSever>(this.serialPortModel.ComPortName.Text, int.Parse(this.serialPortModel.BaudRate));
                // The server is started and registered as the shared communication server only
                // when it is not already open, so a repeated open message does not start it twice.
                if (!this.dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    this.dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(this.dataBLL.PortSever);
                }

                // Start becomes available only after Browse has set a Pid from a data-point file.
                // Browse applies the mirror check on the port state.
                this.DataModel.IsCanStart = string.IsNullOrEmpty(this.DataModel.Pid) ? false : true;
            }
            else
            {
                // On close, the server is stopped if it is open. The run state is then reset the
                // same way as in Stop, but dataBLL.Stop is not called.
                if (this.dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    this.dataBLL.PortSever.Stop();
                }
                if (this.isStart)
                {
                    this.DataModel.MainBtnName = "Start";
                    this.isStart = false;
                    this.DataModel.IsCanFunc = false;
                    this.isStopSend = true;
                }
            }
        }

        /// <summary>
        /// 切换语言
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            // The type argument is not read. Each Init reselects its previous key in the rebuilt
            // list, so the user's choices survive the switch.
            this.InitDevNetStatus();
            this.InitFuncTestResult();
            this.InitOpenWeatherResult();
            this.InitSendWeatherResult();
            this.InitSignalStrengthResult();
            this.InitSerialPortNet();
            this.InitInfraredStatus();
            this.InitOpenTransStreamResult();
            this.InitTransStreamResult();
            this.InitEndTransStreamResult();
        }

        /// <summary>
        /// 数值上报
        /// </summary>
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpList)
        {
            // The collection is turned into a List and handed to the base DownDpInfo, with
            // dataBLL.SendDpInfo passed as the method that sends each data point.
            base.DownDpInfo(dpList.Cast<DPCmdInfo>().ToList(), this.dataBLL.SendDpInfo);
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        private void CloseSerialPort(List<string> names)
        {
            // Returns early when no port has been opened on this page, so there is nothing to
            // match against.
            if (this.serialPortModel == null || this.serialPortModel.ComPortName == null || string.IsNullOrEmpty(this.serialPortModel.ComPortName.Text))
            {
                return;
            }

            // Closes the port through the BLL, tagged as the WiFi helper type, and then resets the
            // run state with Stop.
            if (names.Contains(this.serialPortModel.ComPortName.Text))
            {
                this.dataBLL.CloseSerialPort(this.serialPortModel.ComPortName.Text, DebugHelperType.WiFi);
                this.Stop();
            }
        }
        #endregion Function

        #region EventImplementation
        #region PropertyInit
        /// <summary>
        /// 开始按钮命令
        /// </summary>
        private RelayCommand _startCommand;
        /// <summary>
        /// With no command assigned, the getter returns a new RelayCommand (the second argument is
        /// keepTargetAlive, not canExecute), so the button runs Start.
        /// </summary>
        public RelayCommand StartCommand { get { return _startCommand ?? new RelayCommand(Start, false); } set { _startCommand = value; } }

        /// <summary>
        /// 浏览按钮命令
        /// </summary>
        private RelayCommand _browseCommand;
        /// <summary>
        /// Like the other command properties, the getter builds a new RelayCommand on each read
        /// when no command has been assigned.
        /// </summary>
        public RelayCommand BrowseCommand { get { return _browseCommand ?? new RelayCommand(Browse, false); } set { _browseCommand = value; } }

        /// <summary>
        /// 查询模组信息命令
        /// </summary>
        private RelayCommand _queryProInfoCommand;
        public RelayCommand QueryProInfoCommand { get { return _queryProInfoCommand ?? new RelayCommand(QueryProInfo, false); } set { _queryProInfoCommand = value; } }

        /// <summary>
        /// 查询工作模式命令
        /// </summary>
        private RelayCommand _workModeCommand;
        public RelayCommand WorkModeCommand { get { return _workModeCommand ?? new RelayCommand(QueryWorkMode, false); } set { _workModeCommand = value; } }

        /// <summary>
        /// 发送设备网络状态
        /// </summary>
        private RelayCommand _devNetStatusCommand;
        public RelayCommand DevNetStatusCommand { get { return _devNetStatusCommand ?? new RelayCommand(SendDevNetStatus, false); } set { _devNetStatusCommand = value; } }

        /// <summary>
        /// 查询wifi状态
        /// </summary>
        private RelayCommand _statusCommand;
        public RelayCommand StatusCommand { get { return _statusCommand ?? new RelayCommand(QueryStatus, false); } set { _statusCommand = value; } }

        /// <summary>
        /// 导入升级文件命令
        /// </summary>
        private RelayCommand _importUpgradeFileCommand;
        public RelayCommand ImportUpgradeFileCommand { get { return _importUpgradeFileCommand ?? new RelayCommand(ImportUpgradeFile, false); } set { _importUpgradeFileCommand = value; } }

        /// <summary>
        /// 开始升级命令
        /// </summary>
        private RelayCommand _startOtaUpgradeCommand;
        public RelayCommand StartUpgradeCommand { get { return _startOtaUpgradeCommand ?? new RelayCommand(StartUpgrade, false); } set { _startOtaUpgradeCommand = value; } }

        /// <summary>
        /// 透传文件命令
        /// </summary>
        private RelayCommand _transFileCommand;
        public RelayCommand TransFileCommand { get { return _transFileCommand ?? new RelayCommand(TransFile, false); } set { _transFileCommand = value; } }

        /// <summary>
        /// 上报红外状态命令
        /// </summary>
        private RelayCommand _infraredStatusCommand;
        public RelayCommand InfraredStatusCommand { get { return _infraredStatusCommand ?? new RelayCommand(NotifyInfraredStatus, false); } set { _infraredStatusCommand = value; } }

        /// <summary>
        /// 开始下载命令
        /// </summary>
        private RelayCommand _downloadCommand;
        public RelayCommand DownloadCommand { get { return _downloadCommand ?? new RelayCommand(StartDownload, false); } set { _downloadCommand = value; } }

        /// <summary>
        /// 文件导入命令
        /// </summary>
        private RelayCommand _importFileCommand;
        public RelayCommand ImportFileCommand { get { return _importFileCommand ?? new RelayCommand(ImportFile, false); } set { _importFileCommand = value; } }
        #endregion PropertyInit

        #region DoMethod
        /// <summary>
        /// 开始
        /// </summary>
        private void Start()
        {
            // A single handler serves the main button: when not running it starts, and when
            // running it calls Stop.
            if (!this.isStart)
            {
                // Starting requires an open port; otherwise the localized "OpenPort" text from the
                // global resource dictionary is broadcast as a common message.
                if (!this.serialPortModel.comPortstate)
                {
                    Messenger.Default.Send((string)SingletonInfo.GetInstance().globalresdic["OpenPort"], MessengerCmd.SendCommonMessageShow);
                    return;
                }

                // The frame pattern must be set before dataBLL.Start. It is taken from the model's
                // Version, which is "0" unless changed.
                this.dataBLL.SetFramePattern(this.DataModel.Version);
                this.dataBLL.PortSever.SendMessageId = this.ToMainShowMsgUCId;
                // The port server is set to route messages to this page and to run outside MCU
                // debug mode before the BLL starts.
                this.dataBLL.PortSever.IsMcuDebug = false;
                this.dataBLL.Start();
                // The button text is the literal "Stop" while running; Stop and OpenPortSever set
                // it back to "Start".
                this.DataModel.MainBtnName = "Stop";
                this.isStart = true;
                this.DataModel.IsCanFunc = true;
                // isStopSend is the inverse of isStart, as in every place that changes the run
                // state.
                this.isStopSend = false;
            }
            else
            {
                this.Stop();
            }
        }

        /// <summary>
        /// 结束
        /// </summary>
        private void Stop()
        {
            // The BLL is stopped first, then the page flags are reset so the function buttons are
            // disabled.
            this.dataBLL.Stop();
            this.DataModel.MainBtnName = "Start";
            this.isStart = false;
            this.DataModel.IsCanFunc = false;
            this.isStopSend = true;
        }

        /// <summary>
        /// 浏览
        /// </summary>
        private void Browse()
        {
            // Returns without changes when the file dialog yields no path.
            string filePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // The path is shown before parsing. It is cleared on a parse failure so the view does
            // not show a file that was not loaded.
            this.DataModel.DataPointPath = filePath;
            try
            {
                // Parses the JSON file into a DpModel. Any exception is logged and reported with
                // the "SchemaWn" message.
                this.dataPoint = Function.JsonDiserialData<DpModel>(filePath);
            }
            catch (Exception ex)
            {
                this.DataModel.DataPointPath = null;
                this.dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send((string)SingletonInfo.GetInstance().globalresdic["SchemaWn"], MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A data-point file without Pro_Key is rejected, and both the path and the parsed
            // model are cleared.
            if (string.IsNullOrEmpty(this.dataPoint.Pro_Key))
            {
                Messenger.Default.Send((string)SingletonInfo.GetInstance().globalresdic["ProKeyNull"], MessengerCmd.SendCommonMessageShow);
                this.dataPoint = null;
                this.DataModel.DataPointPath = null;
                return;
            }

            // Pid comes from Pro_Key. The parsed model is broadcast with the DataPointName token
            // and also given to the BLL.
            this.DataModel.Pid = this.dataPoint.Pro_Key;
            Messenger.Default.Send(this.dataPoint, this.DataPointName);
            if (this.dataBLL != null)
            {
                this.dataBLL.DataPointInfo = this.dataPoint;
            }
            // Enabled only when a port is open. With the Pid check in OpenPortSever, Start enables
            // after both a file and an open port exist, whichever arrives last.
            this.DataModel.IsCanStart = this.serialPortModel == null ? false : this.serialPortModel.comPortstate;
        }

        /// <summary>
        /// 查询模组信息
        /// </summary>
        private void QueryProInfo()
        {
            // Each of these forwarding handlers passes the action to the BLL, which uses the
            // shared model for its values.
            this.dataBLL?.QueryProInfo();
        }

        /// <summary>
        /// 查询工作模式
        /// </summary>
        private void QueryWorkMode()
        {
            // Sends the work mode query through the BLL.
            this.dataBLL?.QueryWorkMode();
        }

        /// <summary>
        /// 发送设备网络
        /// </summary>
        private void SendDevNetStatus()
        {
            // The network status to send is the DevNetStatus selection that the BLL reads from the
            // shared model.
            this.dataBLL?.SendDevNetStatus();
        }

        /// <summary>
        /// query status
        /// </summary>
        private void QueryStatus()
        {
            // Sends the Wi-Fi status query through the BLL.
            this.dataBLL?.QueryStatus();
        }

        /// <summary>
        /// 导入升级文件
        /// </summary>
        private void ImportUpgradeFile()
        {
            // Returns without changes when no file is chosen, so the previous upgrade file stays
            // loaded.
            string filePath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(filePath))
                return;
            // The old path and bytes are cleared before reading, so a failed import leaves no
            // stale upgrade file behind.
            this.DataModel.UpgradeFilePath = "";
            this.dataBLL.UpgradeFileBytes = null;

            byte[] fileBytes = FileHelp.GetBinContent(filePath);
            // A missing or zero-length file is rejected with the "FileNull" message.
            if (fileBytes == null || fileBytes.Length == 0)
            {
                Messenger.Default.Send((string)SingletonInfo.GetInstance().globalresdic["FileNull"], MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The path and bytes are set together only after a successful read.
            this.DataModel.UpgradeFilePath = filePath;
            this.dataBLL.UpgradeFileBytes = fileBytes;
        }

        /// <summary>
        /// 执行升级
        /// </summary>
        private void StartUpgrade()
        {
            // Runs the upgrade using the UpgradeFileBytes loaded by ImportUpgradeFile.
            this.dataBLL?.StartUpgrade();
        }

        /// <summary>
        /// 透传文件
        /// </summary>
        private void TransFile()
        {

        }

        /// <summary>
        /// 红外监控
        /// </summary>
        private void NotifyInfraredStatus()
        {
            // The status to report is the InfraredStatus selection in the shared model.
            this.dataBLL?.NotifyInfraredStatus();
        }

        /// <summary>
        /// 开启传输
        /// </summary>
        private void StartDownload()
        {
            // Starts the transfer using the FileBytes loaded by ImportFile.
            this.dataBLL?.StartDownload();
        }

        /// <summary>
        /// 导入文件
        /// </summary>
        private void ImportFile()
        {
            // Follows the same steps as ImportUpgradeFile, but fills FilePath and FileBytes for
            // the download transfer.
            string filePath = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(filePath))
                return;
            // Clearing first means a rejected file also removes the earlier selection.
            this.DataModel.FilePath = "";
            this.dataBLL.FileBytes = null;

            byte[] fileBytes = FileHelp.GetBinContent(filePath);
            if (fileBytes == null || fileBytes.Length == 0)
            {
                Messenger.Default.Send((string)SingletonInfo.GetInstance().globalresdic["FileNull"], MessengerCmd.SendCommonMessageShow);
                return;
            }

            // Set only after a non-empty read, so FileBytes is either null or holds at least one
            // byte.
            this.DataModel.FilePath = filePath;
            this.dataBLL.FileBytes = fileBytes;
        }
        #endregion DoMethod
        #endregion EventImplementation
    }
}
