/*
 * Ties the module-side door lock page to its BLL and serial server. The view code sets the panel
 * id and control names and then calls Register, which subscribes handlers under those names.
 * Serial port messages open or stop a BLEDoorLockCloudSever obtained from Function.Connect, DP
 * panel and MCU reply messages go to the BLL or the model, and page commands call the BLL
 * directly. The inherited isStart, isStopSend, serialPortModel and dataPoint fields carry state
 * between these handlers. This class enables Start only when an open port and a DP file's product
 * key are both present.
 */
using DebugHelper.Ble.BLL;
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.Ble.ViewModel.doorlock
{
    /// <summary>
    /// BLE门锁 模组方案：工具扮演蓝牙模组，向串口上的门锁MCU发命令并应答它
    /// </summary>
    public class BLEDoorLockCloudViewModel : BLEBaseViewModel
    {
        private BLEDoorLockCloudModel _dataModel;

        /// <summary>
        /// 数据模型
        /// </summary>
        public BLEDoorLockCloudModel DataModel
        {
            get { return _dataModel; }
            // Storing a new model raises the change notification for bindings. The DyPWD handler
            // attached in the constructor stays on the first model, so a replacement model no
            // longer passes the dynamic password to the BLL.
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        /// <summary>
        /// 数据访问逻辑
        /// </summary>
        private BLEDoorLockCloudBLL dataBLL = new BLEDoorLockCloudBLL();

        /// <summary>
        /// Order matters: DataModel must exist before the handler is attached to it and before
        /// InitWorkStatus reads its WorkStatus.
        /// </summary>
        public BLEDoorLockCloudViewModel()
        {
            DataModel = new BLEDoorLockCloudModel();
            // MCU发来动态密码时，BLL与界面上输入的密码比对
            DataModel.PropertyChanged += (s, e) =>
            {
                // Each edit of DyPWD is pushed into the BLL at once, so the BLL always holds the
                // latest text typed on the page; no copy is taken at Start.
                if (e.PropertyName == nameof(DataModel.DyPWD))
                {
                    dataBLL.dypwd = DataModel.DyPWD;
                }
            };
            InitDataSet(null);
            InitWorkStatus();
        }

        private void InitWorkStatus()
        {
            var status = DataModel.WorkStatus?.Key ?? 0;
            DataModel.WorkStatusList = GetWorkStatusList(false);
            // The selection is kept across a rebuild by its key, with 0 on the first call while
            // WorkStatus is still null. For example, if key 2 is selected and the rebuilt list has
            // key 2, that new item is selected. If the key is absent, the first item is used, and
            // an empty list makes that fallback throw.
            DataModel.WorkStatus = DataModel.WorkStatusList.FirstOrDefault(p => p.Key == status) ?? DataModel.WorkStatusList[0];
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        public void Register()
        {
            // The BLL writes to the same message panel as the page. ToMainShowMsgUCId and the
            // control names must be set before this call, because the tokens below are read from
            // them here.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
            });
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                InitWorkStatus();
            });
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                // The token is built from the data point control's name. The handler passes the DP
                // list to the inherited DownDpInfo, with dataBLL.SendDpInfo as the send method.
                DownDpInfo(msg.ToList(), dataBLL.SendDpInfo);
            });
            // MCU回复的产品ID与固件版本
            Messenger.Default.Register<string[]>(this, "BLEDoorLockCloudMessageStrShow", (msg) =>
            {
                // Only the second element is kept; the array needs at least two items or this
                // handler throws.
                DataModel.ProVer = msg[1];
            });
            // MCU回复的自定义工作模式的LED与复位引脚
            Messenger.Default.Register<int[]>(this, "BLEDoorLockCloudMessageIntShow", (msg) =>
            {
                // Element 0 is the LED pin and element 1 the reset pin; at least two items are
                // needed.
                DataModel.GPIO_LED = msg[0];
                DataModel.GPIO_Reset = msg[1];
            });
            // MCU应答升级开始后传输升级包
            Messenger.Default.Register<string>(this, "BLEDoorLockCloudOtaProtocolVer", (msg) =>
            {
                // The message text is not used. The data sent is whatever ImportOtaFile last
                // stored in dataBLL.OtaBinByte, sent with the package size entered on the page.
                dataBLL.TransOtaFile(DataModel.EveryPackageSize);
            });
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// The message is stored even when it is incomplete. Without a baud rate or port name, the
        /// method returns before touching the server, and a non-numeric baud rate makes int.Parse
        /// throw.
        /// </summary>
        private void OpenPortSever(SerialPortModel msg)
        {
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // Function.Connect returns the BLEDoorLockCloudSever already registered for this
                // port, or a new one. Only a server that is not yet open is started and then
                // registered, so reopening the port does not register it twice.
                dataBLL.BLECloudSever = Function.Connect<BLEDoorLockCloudSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.BLECloudSever.ConnectEntity.IsOpen)
                {
                    dataBLL.BLECloudSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.BLECloudSever);
                }
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                if (dataBLL.BLECloudSever.ConnectEntity.IsOpen)
                {
                    dataBLL.BLECloudSever.Stop();
                }
                // Clears the running state the way Stop does, but does not call dataBLL.Stop.
                if (isStart)
                {
                    DataModel.MainBtnName = "Start";
                    isStart = false;
                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Ble);
                Stop();
            }
        }

        #region COMMAND
        private RelayCommand _startCommand;
        /// <summary>
        /// Each read builds a new RelayCommand bound to Start unless a command was assigned through
        /// the setter; the other command properties below follow the same pattern.
        /// </summary>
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

        private RelayCommand _heartbeatCommand;
        public RelayCommand HeartbeatCommand
        {
            // The heartbeat, product info, work mode and status commands call the BLL directly,
            // with no check here that Start has run or that the port is open.
            get { return _heartbeatCommand ?? new RelayCommand(() => dataBLL.SendBeats()); }
            set { _heartbeatCommand = value; }
        }

        private RelayCommand _queryProInfoCommand;
        public RelayCommand QueryProInfoCommand
        {
            get { return _queryProInfoCommand ?? new RelayCommand(() => dataBLL.sendToGetMCUMessage()); }
            set { _queryProInfoCommand = value; }
        }

        private RelayCommand _workModeCommand;
        public RelayCommand WorkModeCommand
        {
            get { return _workModeCommand ?? new RelayCommand(() => dataBLL.sendToGetModelWorkModule()); }
            set { _workModeCommand = value; }
        }

        private RelayCommand _workStatusCommand;
        public RelayCommand WorkStatusCommand
        {
            get { return _workStatusCommand ?? new RelayCommand(SendWorkStatus); }
            set { _workStatusCommand = value; }
        }

        private RelayCommand _statusCommand;
        public RelayCommand StatusCommand
        {
            get { return _statusCommand ?? new RelayCommand(() => dataBLL.SendToGetStatus()); }
            set { _statusCommand = value; }
        }

        private RelayCommand _importOtaFileCommand;
        public RelayCommand ImportOtaFileCommand
        {
            get { return _importOtaFileCommand ?? new RelayCommand(ImportOtaFile); }
            set { _importOtaFileCommand = value; }
        }

        private RelayCommand _startOtaUpgradeCommand;
        public RelayCommand StartOtaUpgradeCommand
        {
            // This only asks the MCU to begin. The package data goes out later, when the
            // BLEDoorLockCloudOtaProtocolVer message subscribed in Register arrives.
            get { return _startOtaUpgradeCommand ?? new RelayCommand(() => dataBLL.StartOtaUpgrade()); }
            set { _startOtaUpgradeCommand = value; }
        }

        private void Start()
        {
            if (!isStart)
            {
                // With the port closed, a localized OpenPort notice is shown and nothing starts.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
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

        private void Stop()
        {
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        private void SendWorkStatus()
        {
            dataBLL.moduleWorkStatus = DataModel.WorkStatus.Key;
            dataBLL.sendModelWorkModule();
        }

        private void Browse()
        {
            var path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The path is shown before parsing and is cleared again on either failure below, so a
            // rejected file does not stay on screen.
            DataModel.DataPointPath = path;
            try
            {
                // JsonDiserialData throws on unreadable or malformed JSON; the catch logs the
                // error and shows the SchemaWn notice.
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
            DataModel.Pid = dataPoint.Pro_Key;
            Messenger.Default.Send(dataPoint, DataPointName);
            dataBLL.DataPointInfo = dataPoint;
            dataBLL.dpmodel = dataPoint;
            // Until a serial port message has arrived, serialPortModel is null and Start stays
            // disabled.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        private void ImportOtaFile()
        {
            var path = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The path is cleared first so that a file rejected below leaves no path shown, even
            // though OtaBinByte already holds that file's empty content.
            DataModel.OtaFilePath = "";
            dataBLL.OtaBinByte = System.IO.File.ReadAllBytes(path);
            if (dataBLL.OtaBinByte.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            DataModel.OtaFilePath = path;
        }
        #endregion
    }
}
