/*
 * Drives an NB cloud debugging screen by tying a shared NBCloudModel to an NBCloudBLL instance and
 * to Messenger traffic. The constructor fills the combo-box option lists, mostly from the
 * localized globalresdic, and hands the model to the BLL. Register must be called to hook up
 * handlers for port open and close, data set info, language change, DP reports and port-list
 * changes. A session needs an open port (OpenPortSever) and a data point file with a product key
 * (Browse) before Start can run, and Start and Stop toggle the shared isStart and isStopSend
 * flags.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.NB.BLL;
using DebugHelper.NB.Model;
using DebugHelper.NB.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DebugHelper.NB.ViewModel
{
    public class NBCloudViewModel : BaseDataViewModel
    {
        NBCloudModel _dataModel;
        public NBCloudModel DataModel
        {
            get { return _dataModel; }
            set
            {
                _dataModel = value;
                RaisePropertyChanged(() => this.DataModel);
            }
        }

        public NBCloudViewModel()
        {
            DataModel = new NBCloudModel();
            DataModel.ProVer = "1.0.0";
            // dataBLL is built by its field initializer before this constructor body runs, so it
            // exists here and now edits the same model instance the view binds to.
            dataBLL.DataModel = DataModel;

            InitDataSet(null);
            // Each list is built once here; only the three localized ones are rebuilt later by
            // ChangeLanguage.
            InitDevNetStatus();
            InitNetStrengthResult();
            InitNetStrength();
            InitBindingStatus();
            
        }

        // 初始化网络状态
        private void InitDevNetStatus()
        {
            //  标记当前选项
            int keyFlag = DataModel.DevNetStatus?.Key ?? 1;

            if (DataModel.DevNetStatusList == null)
                DataModel.DevNetStatusList = new ObservableCollection<ComboBoxInfoModel<int>>();
            else
            {
                // Clearing the selection as well as the items means the old selection is never
                // left pointing at an item no longer in the list.
                DataModel.DevNetStatusList.Clear();
                DataModel.DevNetStatus = null;
            }

            // 搜索中
            ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["SearchingNet"].ToString(),
            };

            // 已搜索到网络
            ComboBoxInfoModel<int> item1 = new ComboBoxInfoModel<int>
            {
                Key = 2,
                DisplayName = SingletonInfo.GetInstance().globalresdic["SearchedNet"].ToString(),
            };

            // 已连接服务器, 未绑定设备
            ComboBoxInfoModel<int> item2 = new ComboBoxInfoModel<int>
            {
                Key = 3,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ConnectedNotBinding"].ToString(),
            };

            // 已连接涂鸦IoT云
            ComboBoxInfoModel<int> item3 = new ComboBoxInfoModel<int>
            {
                Key = 4,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ConnectedTuya"].ToString(),
            };

            DataModel.DevNetStatusList.Add(item);
            DataModel.DevNetStatusList.Add(item1);
            DataModel.DevNetStatusList.Add(item2);
            DataModel.DevNetStatusList.Add(item3);

            // For example, if key 3 was selected before a language change, the rebuilt item with
            // key 3 and its new text becomes the selection again; First throws if the saved key
            // matches none of keys 1 to 4.
            DataModel.DevNetStatus = DataModel.DevNetStatusList.First(p => p.Key == keyFlag);
        }

        // 初始化信号强度测试结果
        private void InitNetStrengthResult()
        {
            //  标记当前选项
            ResultType keyFlag = DataModel.NetStrengthResult?.Key ?? ResultType.Success;

            if (DataModel.NetStrengthResultList == null)
                DataModel.NetStrengthResultList = new ObservableCollection<ComboBoxInfoModel<ResultType>>();
            else
            {
                DataModel.NetStrengthResultList.Clear();
                DataModel.NetStrengthResult = null;
            }

            // 成功
            ComboBoxInfoModel<ResultType> item = new ComboBoxInfoModel<ResultType>
            {
                Key = ResultType.Success,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Success"].ToString(),
            };

            // 失败
            ComboBoxInfoModel<ResultType> item1 = new ComboBoxInfoModel<ResultType>
            {
                Key = ResultType.Fail,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Fail"].ToString(),
            };

            DataModel.NetStrengthResultList.Add(item);
            DataModel.NetStrengthResultList.Add(item1);
            DataModel.NetStrengthResult = DataModel.NetStrengthResultList.First(p=>p.Key == keyFlag);
        }

        // 初始化信号强度
        private void InitNetStrength()
        {
            // Unlike the other lists this one is always replaced, and its selection is reset to 0
            // rather than kept.
            DataModel.NetStrengthList = new ObservableCollection<ComboBoxInfoModel<int>>();
            // Builds keys 0 through 99, each shown as its own number, so the list needs no
            // localization.
            for (int i = 0; i < 100; i++)
            {
                ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>
                {
                    Key = i,
                    DisplayName = i.ToString(),
                };

                DataModel.NetStrengthList.Add(item);
            }

            DataModel.NetStrength = DataModel.NetStrengthList[0];
        }
        private void InitBindingStatus()
        {
            //  标记当前选项
            int keyFlag = DataModel.BindingStatus?.Key ?? 0;

            if (DataModel.BindingStatusList == null)
                DataModel.BindingStatusList = new ObservableCollection<ComboBoxInfoModel<int>>();
            else
            {
                DataModel.BindingStatusList.Clear();
                DataModel.BindingStatus = null;
            }

            // 未绑定
            ComboBoxInfoModel<int> item = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ModuleNotBinding"].ToString(),
            };

            // 已绑定
            ComboBoxInfoModel<int> item1 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ModuleBinding"].ToString(),
            };

            DataModel.BindingStatusList.Add(item);
            DataModel.BindingStatusList.Add(item1);
            DataModel.BindingStatus = DataModel.BindingStatusList.First(p => p.Key == keyFlag);
        }

        public void Register()
        {
            // Gives the BLL the message target id before any handler below can trigger BLL work.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });

            // 注册发送数据集其他信息
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
            });

            // 切换语言
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            });

            // 注册dp上报信息
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportDpInfo(msg);
            });

            // 更新串口名称
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });

        }

        #region command

        RelayCommand _startCommand;
        public RelayCommand StartCommand
        {
            get
            {
                // When no command has been assigned through the setter, each read builds a new
                // RelayCommand that calls Start; the same pattern holds for the other commands
                // below.
                return _startCommand ?? (new RelayCommand(() => Start()));
            }
            set
            {
                _startCommand = value;
            }
        }

        RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get
            {
                return _browseCommand ?? (new RelayCommand(() => Browse()));
            }
            set
            {
                _browseCommand = value;
            }
        }

        RelayCommand _queryProInfoCommand;
        public RelayCommand QueryProInfoCommand
        {
            get => _queryProInfoCommand ?? (new RelayCommand(() => QueryProInfo()));
            set => _queryProInfoCommand = value;
        }

        RelayCommand _sendDevNetStatusCommand;
        public RelayCommand SendDevNetStatusCommand
        {
            get => _sendDevNetStatusCommand ?? (new RelayCommand(() => QueryDevNetStatus()));
            set => _sendDevNetStatusCommand = value;
        }
        #endregion

        // 打开串口
        private void OpenPortSever(SerialPortModel msg)
        {
            // The message is stored before it is checked, so even an incomplete message replaces
            // the previously stored port settings.
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
                return;

            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true is handled as an open request, false as a close request.
            if (serialPortModel.comPortstate)
            {
                // int.Parse throws if BaudRate is not a whole number.
                dataBLL.PortSever = Function.Connect<NBSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // The server is started and registered with CommonPara only when its connection is
                // not already open.
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }

                // Start is enabled only if a product key was already loaded by Browse.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                if (dataBLL.PortSever.ConnectEntity.IsOpen)
                    dataBLL.PortSever.Stop();

                // When a session was running, the UI state is reset the same way Stop does, but
                // dataBLL.Stop is not called on this path.
                if (isStart)
                {
                    DataModel.MainBtnName = "Start";

                    isStart = false;

                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }

            }

        }

        private void ChangeLanguage(LanguageType type)
        {
            // Rebuilds only the lists whose text comes from globalresdic; each keeps its selected
            // key.
            InitDevNetStatus();
            InitNetStrengthResult();
            InitBindingStatus();
        }

        // 下发和上报dp信息
        private void ReportDpInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Reports arriving while the port is closed are dropped.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                return;

            // Passes the BLL's SendDpInfo as the sender, so DownDpInfo decides what to send and
            // the BLL does the sending.
            DownDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.SendDpInfo);
        }
        /// <summary>
        /// 更新串口名称
        /// </summary>
        /// <param name="names"></param>
        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
                return;

            // If the port this screen uses is among the received names, it is closed through the
            // BLL and the running session is stopped.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.NB);
                Stop();
            }

        }

        // 开始
        private void Start()
        {
            // One command toggles the session: it starts when idle and stops when running.
            if (!isStart)
            {
                // Without an open port the user gets a localized prompt and nothing starts.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }

                // The frame pattern is set from the model's Version before dataBLL.Start, so the
                // session runs with the selected version.
                dataBLL.SetFramePattern(DataModel.Version);

                // Message id and debug flag are set on the port server before the BLL starts using
                // it.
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

        // 停止
        private void Stop()
        {
            
            // Stops the BLL first, then resets the button text, the flags and IsCanFunc, which
            // Start itself never sets back to true.
            dataBLL.Stop();

            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        // 浏览
        private void Browse()
        {
            string openFileDialogPath = FileHelp.BrowseRetFilePath();
            // An empty path is treated as a cancelled dialog and changes nothing.
            if (string.IsNullOrEmpty(openFileDialogPath)) return;

            // The path is shown at once and is cleared again if parsing fails or the product key
            // is missing.
            DataModel.DataPointPath = openFileDialogPath;
            try
            {
                // A file that fails to parse as DpModel is logged, a schema warning is shown, and
                // the previous data point is dropped.
                dataPoint = Function.JsonDiserialData<DpModel>(openFileDialogPath);
            }
            catch (Exception ex)
            {
                DataModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file without Pro_Key is rejected, since Pid and the Start button depend on it.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                DataModel.DataPointPath = null;
                return;
            }

            DataModel.Pid = dataPoint.Pro_Key;
            // Other listeners receive the parsed DpModel under the DataPointName token.
            Messenger.Default.Send<DpModel>(dataPoint, DataPointName);

            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = dataPoint;
            }

            // Start is enabled only when the port is already open as well; otherwise OpenPortSever
            // enables it once the port opens and Pid is set.
            if (serialPortModel != null && serialPortModel.comPortstate)
                DataModel.IsCanStart = true;
            else
                DataModel.IsCanStart = false;

        }

        /// <summary>
        /// 查询产品信息
        /// </summary>
        private void QueryProInfo()
        {
            dataBLL?.QueryProInfo();
        }
        /// <summary>
        /// 查询设备网络状态
        /// </summary>
        private void QueryDevNetStatus()
        {
            dataBLL?.QueryDevNetStatus();
        }

        /// <summary>
        /// Created with the view model, it receives DataModel in the constructor and a message id
        /// in Register.
        /// </summary>
        NBCloudBLL dataBLL = new NBCloudBLL();
    }
}
