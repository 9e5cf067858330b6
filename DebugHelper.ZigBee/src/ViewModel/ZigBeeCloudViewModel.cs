/*
 * Backs a ZigBee cloud debugging view by keeping one ZigBeeCloudModel that it shares with a
 * ZigBeeCloudBLL, so view selections are read by the BLL and BLL updates reach the bindings. The
 * constructor fills the selectable lists for network state, test result and test error. Register
 * must be called afterwards to subscribe to messenger notifications for port opening, send-data
 * settings, language changes, cloud-issued data points and port removal. Loading a data point file
 * sets the Pid, and an open port plus a Pid enables Start, which toggles the BLL main loop; the
 * other commands forward straight to the BLL.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.Common.Model;
using DebugHelper.Common;

namespace DebugHelper.ZigBee.ViewModel
{
    /// <summary>
    /// isStart, isStopSend, serialPortModel, dataPoint and the messenger ids are not declared here,
    /// so they come from BaseDataViewModel, which this class does not mark as partial.
    /// </summary>
    public class ZigBeeCloudViewModel : BaseDataViewModel
    {
        // 主要数据模型
        private ZigBeeCloudModel _dataModel;
        /// <summary>
        /// The BLL is linked to the model only in the constructor, so an instance assigned here
        /// later is not the one dataBLL reads.
        /// </summary>
        public ZigBeeCloudModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => DataModel);
            }
        }

        // Bll数据
        private ZigBeeCloudBLL dataBLL = new ZigBeeCloudBLL();

        public ZigBeeCloudViewModel()
        {
            // Version "2" set here is what Start later passes to SetFramePattern to choose the
            // frame layout.
            DataModel = new ZigBeeCloudModel();
            DataModel.Version = "2";
            DataModel.ProVer = "2.0.0";
            // The model is linked to the BLL before the Init calls, so the selections they make
            // are already visible to the BLL.
            dataBLL.DataModel = DataModel;

            // 初始化界面显示数据
            InitDataSet(null);
            InitModuleNetStatus();
            // InitFuncTestData also rebuilds the error list, so there is no separate call for it
            // here.
            InitFuncTestData();
        }

        #region Init
        private void InitModuleNetStatus()
        {
            // Keeps the chosen network state when the list is rebuilt; the first call has no
            // selection and starts at NotConnected.
            ModuleNetStatus current = DataModel.DevNetStatus?.Key ?? ModuleNetStatus.NotConnected;
            DataModel.DevNetStatusList = GetModuleNetStatusList();
            // If the kept key is not in the rebuilt list, the first entry is selected instead.
            DataModel.DevNetStatus = DataModel.DevNetStatusList.FirstOrDefault(p => p.Key == current) ?? DataModel.DevNetStatusList[0];
        }

        private void InitFuncTestData()
        {
            // Keeps the previously selected result across a rebuild; on first call FuncResult is
            // null, so it falls back to ResultType.Success.
            ResultType resultType = DataModel.FuncResult?.Key ?? ResultType.Success;
            DataModel.FuncResultList = GetResultDataList();
            DataModel.FuncResult = DataModel.FuncResultList.FirstOrDefault(p => p.Key == resultType) ?? DataModel.FuncResultList[0];

            InitFuncTestErrorData();
        }

        private void InitFuncTestErrorData()
        {
            // Keeps the previous error selection across a rebuild; on first call it falls back to
            // NoSsid.
            FuncTestErrType type = DataModel.FuncError?.Key ?? FuncTestErrType.NoSsid;
            DataModel.FuncErrorList = GetFuncTestErrorDataList();
            DataModel.FuncError = DataModel.FuncErrorList.FirstOrDefault(p => p.Key == type) ?? DataModel.FuncErrorList[0];
        }
        #endregion

        #region Event Handler
        public void Register()
        {
            // Set before any subscription, so the BLL has the message target before port or data
            // point messages can arrive.
            dataBLL.ShowMessageId = base.ToMainShowMsgUCId;
            //打开串口服务
            Messenger.Default.Register<SerialPortModel>(this, base.SerialPortName, msg =>
            {
                this.OpenPortSever(msg);
            });

            // 发送数据集修改
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, msg =>
            {
                // Stores the result of Function.Clone(msg) in the base field rather than the
                // received object.
                base.sendDataSetModel = Function.Clone(msg);
            });

            // 修改当前语言
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, msg =>
            {
                // The language value is not used; rebuilding the lists regenerates their display
                // entries while each Init keeps the selected key.
                this.ChangeLanguage(msg);
            });

            // 处理云端下发数据点信息
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, $"{base.DataPointName}ReportCmd", msg =>
            {
                this.ReportDpInfo(msg);
            });

            // 串口选中的端口发生变化
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, msg =>
            {
                this.CloseSerialPort(msg);
            });
        }

        // 打开指定模块串口服务
        private void OpenPortSever(SerialPortModel msg)
        {
            // The message is stored even when invalid, so CloseSerialPort and Start read whatever
            // was last received.
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true is an open request; false falls through to the close path below.
            if (serialPortModel.comPortstate)
            {
                dataBLL.PortSever = Function.Connect<ZigBeeSever>(serialPortModel.ComPortName.Text, Int32.Parse(serialPortModel.BaudRate));
                // Start and CommonPara registration happen only when the connected server is not
                // already open, so a repeated open message does not start it twice.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // With no Pid yet (no data point file loaded) Start stays disabled; Browse enables
                // it later once the file supplies a Pid.
                DataModel.IsCanStart = string.IsNullOrEmpty(DataModel.Pid) ? false : true;
                return;
            }

            //如果点击了关闭串口
            if (dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                dataBLL.PortSever.Stop();
            }
            // Closing the port while the loop runs stops the BLL loop and resets the UI to
            // stopped, as Stop() does.
            if (this.isStart)
            {
                dataBLL.Stop();
                DataModel.MainBtnName = "Start";
                this.isStart = false;
                DataModel.IsCanFunc = false;
                this.isStopSend = true;
            }
        }

        // 修改当前语言事件处理
        private void ChangeLanguage(LanguageType type)
        {
            this.InitModuleNetStatus();
            this.InitFuncTestData();
        }

        // 接收到云端下发数据点事件处理
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Cloud-issued data points are dropped while the port is closed.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Each data point command is sent through dataBLL.SendDpInfo, with an empty string as
            // the last argument.
            this.DownDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo, "");
        }

        // 串口断开
        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // Reacts only when the removed ports include this view model's port; for example names
            // ["COM3"] with current port "COM3" closes it and stops the loop.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                this.Stop();
            }
        }
        #endregion

        #region Command
        private RelayCommand _startCommand;
        public RelayCommand StartCommand
        {
            // While no command has been assigned, each read returns a new RelayCommand bound to
            // Start; the setter stores one instance. The other command properties follow the same
            // pattern.
            get => _startCommand ?? new RelayCommand(Start);
            set => _startCommand = value;
        }

        private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get => _browseCommand ?? new RelayCommand(Browse);
            set => _browseCommand = value;
        }

        private RelayCommand _queryProInfoCommand;
        public RelayCommand QueryProInfoCommand
        {
            get => _queryProInfoCommand ?? new RelayCommand(QueryProInfo);
            set => _queryProInfoCommand = value;
        }

        private RelayCommand _sendDevNetStatusCommand;
        public RelayCommand SendDevNetStatusCommand
        {
            get => _sendDevNetStatusCommand ?? new RelayCommand(SendDevNetStatus);
            set => _sendDevNetStatusCommand = value;
        }

        private RelayCommand _btnInfoCommand;
        public RelayCommand BtnInfoCommand
        {
            get => _btnInfoCommand ?? new RelayCommand(QueryBtnInfo);
            set => _btnInfoCommand = value;
        }

        private RelayCommand _importOtaFileCommand;
        public RelayCommand ImportOtaFileCommand
        {
            get => _importOtaFileCommand ?? new RelayCommand(ImportOtaFile);
            set => _importOtaFileCommand = value;
        }

        private RelayCommand _upgradeCommand;
        public RelayCommand UpgradeCommand
        {
            get => _upgradeCommand ?? new RelayCommand(StartUpgrade);
            set => _upgradeCommand = value;
        }

        // 测试开启/停止
        private void Start()
        {
            // The same command toggles: it starts when stopped and calls Stop when running.
            if (!isStart)
            {
                // Starting with the port closed only shows the localized OpenPort message.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                dataBLL.SetFramePattern(DataModel.Version);
                // The port server is pointed at this view model's message target and MCU debug
                // mode is turned off before the BLL loop begins.
                dataBLL.PortSever.SendMessageId = this.ToMainShowMsgUCId;
                dataBLL.PortSever.IsMcuDebug = false;
                dataBLL.Start();
                DataModel.MainBtnName = "Stop";
                this.isStart = true;
                this.isStopSend = false;
            }
            else
            {
                Stop();
            }
        }

        // 停止主循环
        private void Stop()
        {
            // Shared by the Start toggle and CloseSerialPort; it resets the button label, disables
            // function tests and sets isStopSend.
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            this.isStart = false;
            DataModel.IsCanFunc = false;
            this.isStopSend = true;
        }

        // 浏览选中的dp路径
        private void Browse()
        {
            string path = FileHelp.BrowseRetFilePath();
            // An empty path, such as a cancelled dialog, leaves the current path and data point
            // unchanged.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            DataModel.DataPointPath = path;

            // A file that fails to parse clears both the path and the data point, logs the error
            // and shows the SchemaWn message.
            try
            {
                this.dataPoint = Function.JsonDiserialData<DpModel>(path);
            }
            catch (Exception ex)
            {
                DataModel.DataPointPath = null;
                this.dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file without Pro_Key is rejected the same way, since the Pid comes from it.
            if (string.IsNullOrEmpty(this.dataPoint?.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                this.dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }
            DataModel.Pid = this.dataPoint.Pro_Key;

            // The parsed data point is published under DataPointName before the BLL receives it.
            Messenger.Default.Send(this.dataPoint, DataPointName);
            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = this.dataPoint;
            }
            // Here IsCanStart follows the port state, while OpenPortSever checks the Pid, so Start
            // is enabled whichever of the two happens last.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        // 查询模组信息
        private void QueryProInfo()
        {
            // The remaining commands forward to the BLL; the null-conditional call does nothing if
            // dataBLL is null.
            dataBLL?.QueryProInfo();
        }

        // 通知模组当前网络工作模式
        private void SendDevNetStatus()
        {
            dataBLL?.SendDevNetStatus();
        }

        // 查询按键信息
        private void QueryBtnInfo()
        {
            dataBLL?.QueryBtnInfo();
        }

        // 导入OTA升级文件
        private void ImportOtaFile()
        {
            dataBLL?.ImportOtaFile();
        }

        // 启动升级
        private void StartUpgrade()
        {
            dataBLL?.StartUpgrade();
        }
        #endregion
    }
}
