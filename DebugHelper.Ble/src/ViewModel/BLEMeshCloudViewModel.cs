/*
 * Connects the BLE mesh cloud screen to a BLEMeshCloudBLL. The constructor builds one
 * BLEMeshCloudModel and hands that same instance to the BLL, so both work on the state the view
 * binds to. Register subscribes through the MvvmLight Messenger to port, settings, language, DP
 * report and port-change messages, each under its own token; until it runs, none of those handlers
 * fire. A session goes open port, Browse a schema to get a Pid, then Start, and Start and Stop
 * toggle the button text and the isStart and isStopSend flags kept by the base view model.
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

namespace DebugHelper.Ble.ViewModel
{
    /// <summary>
    /// BLE MESH 云方案
    /// </summary>
    public class BLEMeshCloudViewModel : BLEBaseViewModel
    {
        private BLEMeshCloudModel _dataModel;

        private RelayCommand _startCommand;

        private RelayCommand _browseCommand;

        /// <summary>
        /// 查询产品信息
        /// </summary>
        private RelayCommand _queryProInfoCommand;
        /// <summary>
        /// 通知工作状态命令
        /// </summary>
        private RelayCommand _workStatusCommand;
        /// <summary>
        /// 查询状态命令
        /// </summary>
        private RelayCommand _statusCommand;

        /// <summary>
        /// 数据模型
        /// </summary>
        public BLEMeshCloudModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        /// <summary>
        /// 数据访问逻辑
        /// </summary>
        private BLEMeshCloudBLL dataBLL = new BLEMeshCloudBLL();

        /// <summary>
        /// 初始化
        /// </summary>
        public BLEMeshCloudViewModel()
        {
            DataModel = new BLEMeshCloudModel();
            // Version "0" is the value Start later hands to SetFramePattern unless it is changed
            // in between.
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            // Sharing the model instance lets values the BLL writes show up on the bound view
            // without copying.
            dataBLL.DataModel = DataModel;
            // The base InitDataSet gets null here, where the MCU screen passes its model.
            InitDataSet(null);
            InitWorkStatus();
        }
        /// <summary>
        /// 初始化工作状态
        /// </summary>
        private void InitWorkStatus()
        {
            // Keeps the selection the user already had across a rebuild of the list; on first call
            // WorkStatus is null, so unbind is the default.
            var curStatus = DataModel.WorkStatus == null ? BLEModelStatus.unbind : DataModel.WorkStatus.Key;
            // The list is rebuilt on every call, including after a language change, and the
            // earlier choice is found again by its key, not by reference.
            DataModel.WorkStatusList = GetWorkStatusList(true);
            DataModel.WorkStatus = DataModel.WorkStatusList.FirstOrDefault(p => p.Key == curStatus);
            if (DataModel.WorkStatus == null)
            {
                // Falls back to the first entry when the old key is missing from the new list, so
                // a selection is always present.
                DataModel.WorkStatus = DataModel.WorkStatusList[0];
            }
        }
        /// <summary>
        /// 注册消息
        /// </summary>
        public void Register()
        {
            //消息，发送port server消息
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            //注册串口信息
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });
            //消息，发送软件信息配置
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
            });
            //切换语言
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });
            // The token joins DataPointName with "ReportCmd", so only DP reports sent for this
            // screen's data-point name arrive here.
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportDpInfo(msg);
            });
            // 切换端口
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }
        /// <summary>
        /// 打开端口接收信息
        /// </summary>
        /// <param name="msg"></param>
        private void OpenPortSever(SerialPortModel msg)
        {
            // The message is stored before it is checked, so even an incomplete port model
            // replaces the previous one and later calls such as Start and CloseSerialPort see it.
            serialPortModel = msg;
            // Nothing is opened without both a baud rate and a port name; the ?. keeps a missing
            // ComPortName from throwing.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // BaudRate must be decimal text such as "115200"; int.Parse throws on anything
                // else.
                dataBLL.PortSever = Function.Connect<BLESever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // An already open connection is reused as is; Start and SetCommunicationServer run
                // only for a port that was closed.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start becomes available only once a schema has supplied a Pid; Browse sets the
                // same flag from the port state, so either order of opening the port and browsing
                // ends with Start enabled.
                DataModel.IsCanStart = string.IsNullOrEmpty(DataModel.Pid) ? false : true;
            }
            else
            {
                // Port reported closed: the server is stopped if still open, and a running session
                // has its button and flags reset as in Stop, without calling dataBLL.Stop.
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
        /// 切换语言
        /// </summary>
        /// <param name="type">语言类型</param>
        private void ChangeLanguage(LanguageType type)
        {
            // The language value is not used; only the work status list is rebuilt, keeping the
            // current selection.
            InitWorkStatus();
        }

        /// <summary>
        /// 上报DP点信息
        /// </summary>
        /// <param name="dpInfo">dp数据</param>
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // DP reports are dropped while the port is closed; ToList copies the items into a new
            // list before the base DownDpInfo sends them through dataBLL.SendDpInfo.
            DownDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo);
        }
        /// <summary>
        /// 关闭串口port server
        /// </summary>
        /// <param name="names">串口名称</param>
        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // names holds the ports that changed; only when this screen's port is among them, for
            // example COM3 in a list of COM3 and COM5, is it closed and the session stopped.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Ble);
                Stop();
            }
        }
        /// <summary>
        /// 开始/结束执行
        /// </summary>
        public RelayCommand StartCommand
        {
            // With no command stored through the setter, each read returns a new RelayCommand
            // bound to Start; the other four commands follow the same pattern.
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }
        /// <summary>
        /// 浏览文件
        /// </summary>
        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }
        /// <summary>
        /// 查询产品信息
        /// </summary>
        public RelayCommand QueryProInfoCommand
        {
            get { return _queryProInfoCommand ?? new RelayCommand(QueryProInfo); }
            set { _queryProInfoCommand = value; }
        }
        /// <summary>
        /// 通知工作状态命令
        /// </summary>
        public RelayCommand WorkStatusCommand
        {
            get { return _workStatusCommand ?? new RelayCommand(SendWorkStatus); }
            set { _workStatusCommand = value; }
        }
        /// <summary>
        /// 查询状态命令
        /// </summary>
        public RelayCommand StatusCommand
        {
            get { return _statusCommand ?? new RelayCommand(QueryStatus); }
            set { _statusCommand = value; }
        }

        /// <summary>
        /// 开始执行逻辑命令
        /// </summary>
        private void Start()
        {
            if (!isStart)
            {
                // With the port closed, a start attempt only shows the localized OpenPort message
                // and changes no state.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // The frame pattern and the message target are set before dataBLL.Start, so the
                // BLL starts with them in place; MCU debug mode is switched off for this cloud
                // scheme.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = false;
                dataBLL.Start();
                // Starting leaves IsCanFunc as it was; only Stop and a closed port clear it.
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
        /// 停止执行
        /// </summary>
        private void Stop()
        {
            // Also reached from CloseSerialPort, so a port change ends the session the same way as
            // pressing Stop.
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }
        /// <summary>
        /// 加载schame
        /// </summary>
        private void Browse()
        {
            string schamaFilePath = FileHelp.BrowseRetFilePath();
            // An empty path means the dialog returned no file, and nothing changes.
            if (string.IsNullOrEmpty(schamaFilePath))
            {
                return;
            }
            // The path is shown before parsing and cleared again on either failure below, so it
            // stays only when a usable schema was loaded.
            DataModel.DataPointPath = schamaFilePath;
            try
            {
                // Any exception from reading or deserializing is logged and reported as the
                // localized SchemaWn message.
                dataPoint = Function.JsonDiserialData<DpModel>(schamaFilePath);
            }
            catch (Exception ex)
            {
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A schema without Pro_Key, or a null result, is rejected with the ProKeyNull message.
            if (string.IsNullOrEmpty(dataPoint?.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            // Pro_Key becomes the Pid; the schema is then broadcast under DataPointName and handed
            // to the BLL.
            DataModel.Pid = dataPoint.Pro_Key;
            Messenger.Default.Send(dataPoint, DataPointName);
            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = dataPoint;
            }
            // Start is enabled only if the port is already open; with no port model yet this
            // yields false.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
        /// <summary>
        /// 查询产品信息命令
        /// </summary>
        private void QueryProInfo()
        {
            // These three commands only forward to the matching BLL method.
            dataBLL?.QueryProInfo();
        }
        /// <summary>
        /// 通知工作状态命令
        /// </summary>
        private void SendWorkStatus()
        {
            dataBLL?.SendWorkStatus();
        }
        /// <summary>
        /// 查询状态命令
        /// </summary>
        private void QueryStatus()
        {
            dataBLL?.QueryStatus();
        }
    }
}
