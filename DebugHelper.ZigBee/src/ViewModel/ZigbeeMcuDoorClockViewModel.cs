/*
 * Drives a debugging screen that acts as a ZigBee door lock MCU over a serial port: it passes user
 * actions to ZigbeeMcuDoorClockBLL and keeps local lists of ordinary, temporary and remote unlock
 * passwords. The constructor sets model defaults and resets inputs and lists in Init. Register
 * then subscribes to messenger tokens: serial port settings open or close the connection, data
 * point collections and raw bytes are sent to the device, and password reports update the lists.
 * Browse loads the data point JSON and sets Pid, and Start copies Pid, version and OTA tuning into
 * the BLL before starting it. The isStart and isStopSend flags are shared with background send
 * loops, which repeat until Stop or the port-off branch of OpenSever sets isStopSend.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DebugHelper.ZigBee.ViewModel
{
    /// <summary>
    /// 处理DoorClock的ViewModel方法总集合
    /// </summary>
    public class ZigbeeMcuDoorClockViewModel : BaseDataViewModel
    {
        /// <summary>
        /// 通用开锁密码对象集合
        /// </summary>
        public ObservableCollection<OrdinaryPassword> m_ListOrdPass;

        /// <summary>
        /// 临时开锁密码对象集合
        /// </summary>
        public ObservableCollection<TmpPassword> m_ListTmpPass;

        /// <summary>
        /// 远程开锁密码对象集合
        /// </summary>
        public ObservableCollection<OrdinaryPassword> m_ListRemotePass;

        /// <summary>
        /// 构造方法
        /// </summary>
        public ZigbeeMcuDoorClockViewModel()
        {
            // The BLL is created first because Register assigns its ShowMessageId and the later
            // callbacks reach its zigbeeMcuSever.
            zigbeeMcuDoorClockBll = new ZigbeeMcuDoorClockBLL();
            ZigMcuModel = new ZigbeeMcuModel();
            // Default protocol version and version are set before Init, so the model handed to
            // InitDataSet already carries them; Start later parses Version into a single byte.
            ZigMcuModel.ProVer = "2.0.0";
            ZigMcuModel.Version = "3";

            // Init must run before Register, because the messenger callbacks add to and search
            // ListTmpPass and ListRemotePass, which Init creates.
            Init();
            Register();
        }

        /// <summary>
        /// 初始化页面信息
        /// </summary>
        private void Init()
        {
            InitDataSet(ZigMcuModel);
            // Every input box is emptied and every radio flag cleared; the singleton counters used
            // for password IDs are not reset here, so IDs keep rising after a reset.
            InputOrdinaryPassword = "";
            InputTmpPassword = "";
            InputRemotePassword = "";
            InputAdminPass1 = "";
            InputAdminPass2 = "";
            InputAdminPass3 = "";
            InputDynamicPassword = "";
            IsSingleRadioCheck1 = false;
            IsSingleRadioCheck2 = false;
            IsSingleRadioCheck3 = false;
            // Passw and RemotePassw are the objects the add commands copy Password from; they are
            // reused for each addition and are never placed in the lists themselves.
            Passw = new OrdinaryPassword();
            RemotePassw = new OrdinaryPassword();
            ListOrdPass = new ObservableCollection<OrdinaryPassword>();
            ListTmpPass = new ObservableCollection<TmpPassword>();
            ListRemotePass = new ObservableCollection<OrdinaryPassword>();
        }

        /// <summary>
        /// 注册信使回调接口
        /// </summary>
        private void Register()
        {
            // One chained assignment gives the BLL and this view model the same ZigBeeMCUShowMsg
            // token.
            zigbeeMcuDoorClockBll.ShowMessageId = ToMainShowMsgUCId = MessengerCmd.ZigBeeMCUShowMsg;

            // Serial port settings sent from elsewhere open or close this page's connection in
            // OpenSever.
            Messenger.Default.Register<SerialPortModel>(this, "ZigbeeMcuDoorClockSerialPorInfo", OpenSever);
            // A collection of data point commands is sent according to the current send settings;
            // see the collection overload of ReportCmd below.
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, "ZigbeeMcuDoorClockDataPointReportCmd", ReportCmd);
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, msg =>
            {
                // The stored settings decide how ReportCmd and SendDebugCmd send (mode, format,
                // interval and timing); IsShowTest follows TestFuncStatus, true only for Enable.
                sendDataSetModel = Function.Clone(msg);
                ZigMcuModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            });
            Messenger.Default.Register<List<byte[]>>(this, "ZigbeeMcuDoorClockHexSend", msg =>
            {
                // Hex frames are dropped unless a server exists and its connection is open; with
                // no server the null-conditional yields null, which is not true, so the handler
                // returns.
                if (zigbeeMcuDoorClockBll.zigbeeMcuSever?.ConnectEntity.IsOpen != true)
                    return;
                // Passing the server's SendData method lets the shared helper send each frame in
                // the list through this page's connection.
                SendHexCmdInfo(msg, zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData);
            });
            // Raw debug bytes go to SendDebugCmd, which chooses between sending once and repeating
            // on a timer.
            Messenger.Default.Register<byte[]>(this, "ZigbeeMcuDoorClockDebug", SendDebugCmd);
            Messenger.Default.Register<TmpPassword>(this, "ZigbeeMcuDoorClockTmpPasswordReportCmd", msg =>
            {
                if (zigbeeMcuDoorClockBll.zigbeeMcuSever?.ConnectEntity.IsOpen != true)
                    return;
                // The work is queued to the thread pool, which installs a dispatcher context and
                // posts the list edits back to it, so they run on the application dispatcher's
                // thread and not on the thread that delivered the message.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                    // SynchronizationContext.Current.Post():Invoke()方法进行封送处理的异步等效项
                    SynchronizationContext.Current.Post(
                       pl =>
                       {
                           // An Add report is appended only if no stored entry has the same
                           // Passcode, calrebexNO, ServerNO and ClockfactoryNO; a repeated
                           // identical report is ignored, but the same code with a different
                           // ServerNO gives a second entry.
                           if (msg.Passcodestatus == TmpPasswordStatus.Add)
                           {
                               bool IsOnly = true;
                               foreach (var tp in ListTmpPass)
                               {
                                   if (tp.Passcode == msg.Passcode && tp.calrebexNO == msg.calrebexNO
                                       && tp.ServerNO == msg.ServerNO && tp.ClockfactoryNO == msg.ClockfactoryNO)
                                   {
                                       IsOnly = false;
                                   }
                               }
                               if (IsOnly)
                                   ListTmpPass.Add(msg);
                           }
                           else if (msg.Passcodestatus == TmpPasswordStatus.Del)
                           {
                               // Delete matches on calrebexNO, ServerNO and ClockfactoryNO but not
                               // on the passcode, and removes only the first match; with no match
                               // Remove receives null and the list stays as it is.
                               TmpPassword mtp = null;
                               foreach (var tp in ListTmpPass)
                               {
                                   if (tp.calrebexNO == msg.calrebexNO && tp.ServerNO == msg.ServerNO
                                       && tp.ClockfactoryNO == msg.ClockfactoryNO)
                                   {
                                       mtp = tp;
                                       break;
                                   }
                               }
                               ListTmpPass.Remove(mtp);
                           }
                           else if (msg.Passcodestatus == TmpPasswordStatus.Freeze)
                           {
                               TmpPassword tp = new TmpPassword();
                               TmpPassword currtp = new TmpPassword();
                               // Only calrebexNO is matched; if nothing matches, currtp stays a
                               // blank object, nothing is removed and a frozen entry with blank
                               // passcode and times is added.
                               foreach (var txt in ListTmpPass)
                               {
                                   if (txt.calrebexNO == msg.calrebexNO)
                                   {
                                       currtp = txt;
                                       break;
                                   }
                               }
                               // Freeze keeps the stored ID, passcode, validity times and
                               // Isdisposable and takes the numbers from the report; because the
                               // replacement is added at the end, the entry moves to the last
                               // position in the list.
                               tp.ID = currtp.ID;
                               tp.calrebexNO = msg.calrebexNO;
                               tp.ClockfactoryNO = msg.ClockfactoryNO;
                               tp.Isdisposable = currtp.Isdisposable;
                               tp.Passcode = currtp.Passcode;
                               tp.ServerNO = msg.ServerNO;
                               tp.Startingtime = currtp.Startingtime;
                               tp.Terminaltime = currtp.Terminaltime;
                               tp.Passcodestatus = TmpPasswordStatus.Freeze;
                               ListTmpPass.Remove(currtp);
                               ListTmpPass.Add(tp);
                           }
                           else if (msg.Passcodestatus == TmpPasswordStatus.Modify)
                           {
                               // Modify keeps only ID and calrebexNO from the stored entry;
                               // everything else comes from the report, and Passcodestatus keeps
                               // whatever value a new TmpPassword starts with.
                               TmpPassword tp = new TmpPassword();
                               TmpPassword currtp = new TmpPassword();
                               foreach (var txt in ListTmpPass)
                               {
                                   if (txt.calrebexNO == msg.calrebexNO)
                                   {
                                       currtp = txt;
                                       break;
                                   }
                               }
                               // As with Freeze, the old entry is removed and the new one
                               // appended, so a modified entry also moves to the end of the list.
                               tp.ID = currtp.ID;
                               tp.calrebexNO = currtp.calrebexNO;
                               tp.ClockfactoryNO = msg.ClockfactoryNO;
                               tp.Isdisposable = msg.Isdisposable;
                               tp.Passcode = msg.Passcode;
                               tp.ServerNO = msg.ServerNO;
                               tp.Startingtime = msg.Startingtime;
                               tp.Terminaltime = msg.Terminaltime;
                               ListTmpPass.Remove(currtp);
                               ListTmpPass.Add(tp);
                           }
                           else if (msg.Passcodestatus == TmpPasswordStatus.UnFreeze)
                           {
                               // UnFreeze mirrors Freeze and keeps the stored passcode and times;
                               // TmpPasswordUnlock accepts an UnFreeze entry again, since only the
                               // Freeze status blocks an unlock there.
                               TmpPassword tp = new TmpPassword();
                               TmpPassword currtp = new TmpPassword();
                               foreach (var txt in ListTmpPass)
                               {
                                   if (txt.calrebexNO == msg.calrebexNO)
                                   {
                                       currtp = txt;
                                       break;
                                   }
                               }
                               tp.ID = currtp.ID;
                               tp.calrebexNO = msg.calrebexNO;
                               tp.ClockfactoryNO = msg.ClockfactoryNO;
                               tp.Isdisposable = currtp.Isdisposable;
                               tp.Passcode = currtp.Passcode;
                               tp.ServerNO = msg.ServerNO;
                               tp.Startingtime = currtp.Startingtime;
                               tp.Terminaltime = currtp.Terminaltime;
                               tp.Passcodestatus = TmpPasswordStatus.UnFreeze;
                               ListTmpPass.Remove(currtp);
                               ListTmpPass.Add(tp);
                           }
                       }, null);
                });
            });
            //from Remote command.
            //远程开锁，先验证有无此密码，有就开锁
            Messenger.Default.Register<string>(this, "ZigbeeMcuDoorClockRemotePasswordReportCmd", msg =>
            {
                // Remote unlock strings are ignored unless the connection is open.
                if (zigbeeMcuDoorClockBll.zigbeeMcuSever?.ConnectEntity.IsOpen != true)
                    return;

                ThreadPool.QueueUserWorkItem(delegate
                {
                    SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                    // SynchronizationContext.Current.Post():Invoke()方法进行封送处理的异步等效项
                    SynchronizationContext.Current.Post(
                       pl =>
                       {
                           // The first remote entry whose Password equals the received string
                           // supplies the ID; with entries (1, "1234") and (2, "1234"), the string
                           // "1234" unlocks with ID "1", and an unknown string sends nothing.
                           string id = "";//当前入参forward远程开锁密码在远程密码集合中的Id
                           foreach (var rt in ListRemotePass)
                           {
                               if (rt.Password == msg)
                               {
                                   id = rt.ID;
                                   break;
                               }
                           }
                           if (!string.IsNullOrEmpty(id))
                               zigbeeMcuDoorClockBll.RemotePasswordUnlock(id);
                       }, null);
                });
            });

            //forward upgrade V result.
            Messenger.Default.Register<string>(this, "ZigbeeMcuDoorClockShowMsg_Ver", msg =>
            {
                // The reported upgrade version is shown as received; Start clears it at the
                // beginning of each run.
                UpgradeVer = msg;
            });

            //forward upgrede pid result.
            Messenger.Default.Register<string>(this, "ZigbeeMcuDoorClockShowMsg_pid", msg =>
            {
                // The reported firmware PID is shown as received; Start clears it at the beginning
                // of each run.
                FirmwarePid = msg;
            });

            // The message carries a list of port names; if the current port is among them, this
            // page's connection is closed.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, msg =>
            {
                CloseSerialPort(msg);
            });
        }

        /// <summary>
        /// 不显示的串口删除对应的通信接口对象
        /// </summary>
        /// <param name="names"></param>
        private void CloseSerialPort(List<string> names)
        {
            // Nothing can be closed until OpenSever has stored a port with a non-empty name.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
                return;
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                // The BLL closes the named port first; Stop then resets the button and flags and
                // ends any Timing loop.
                zigbeeMcuDoorClockBll.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                Stop();
            }
        }

        /// <summary>
        /// 保存串口参数，打开通信接口
        /// </summary>
        /// <param name="msg"></param>
        private void OpenSever(SerialPortModel msg)
        {
            // The settings are stored before validation, so Start and CloseSerialPort see the
            // latest object even when it is rejected below.
            serialPortModel = msg;
            // A request without a baud rate or port name is ignored.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
                return;
            zigbeeMcuDoorClockBll.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // The baud rate text must be numeric for int.Parse; the server is started and
                // registered with CommonPara only when its connection is not already open.
                zigbeeMcuDoorClockBll.zigbeeMcuSever = Function.Connect<ZigbeeMcuDoorClockSever>(serialPortModel.ComPortName.Text,
                        int.Parse(serialPortModel.BaudRate));
                if (!zigbeeMcuDoorClockBll.zigbeeMcuSever.ConnectEntity.IsOpen)
                {
                    zigbeeMcuDoorClockBll.zigbeeMcuSever.Start();
                    CommonPara.SetCommunicationServer(zigbeeMcuDoorClockBll.zigbeeMcuSever);
                }
                // Start becomes possible only after Browse has set a Pid; Browse in turn checks
                // comPortstate, so whichever of the two happens last enables Start.
                ZigMcuModel.IsCanStart = !string.IsNullOrEmpty(ZigMcuModel.Pid);
            }
            else
            {
                // Turning the port off stops an open server and, if a test was running, resets the
                // same flags as Stop without calling the BLL's Stop.
                if (zigbeeMcuDoorClockBll.zigbeeMcuSever?.ConnectEntity.IsOpen == true)
                {
                    zigbeeMcuDoorClockBll.zigbeeMcuSever.Stop();
                }
                if (isStart)
                {
                    ZigMcuModel.MainBtnName = "Start";
                    isStart = false;
                    ZigMcuModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        #region Field Declare
        private readonly ZigbeeMcuDoorClockBLL zigbeeMcuDoorClockBll;
        private ZigbeeMcuModel _zigMcuModel;
        /// <summary>
        /// OTA tuning values are kept as text for the view and start from the CommonPara defaults;
        /// the setters and Start parse them into integers for the BLL.
        /// </summary>
        private string _packageOffset = CommonPara.DefaultOtaFileOffset;
        private string _packageSize = CommonPara.DefaultOtaPackageSize;
        private OrdinaryPassword _ordPassword;
        private OrdinaryPassword _remotePassword;

        #region 自定义方法变量 . word.设备通用功能测试

        private string _inputOrdinaryPassword;
        private string _inputTmpPassword;
        private string _inputRemotePassword;
        private string _inputDynamicPassword;
        private string _inputAdminPass1;
        private string _inputAdminPass2;
        private string _inputAdminPass3;

        private bool _isSingleRadioCheck1;
        private bool _isSingleRadioCheck2;
        private bool _isSingleRadioCheck3;
        #endregion

        private string _firmwarePid;
        private string _upgradeVer;
        #endregion
        #region property txt Declare
        /// <summary>
        /// These list properties raise no change notification, so a replaced collection is not
        /// announced to a view; Init assigns them once, before any messenger callback can run.
        /// </summary>
        public ObservableCollection<OrdinaryPassword> ListOrdPass
        {
            get { return m_ListOrdPass; }
            set { m_ListOrdPass = value; }
        }

        public ObservableCollection<OrdinaryPassword> ListRemotePass
        {
            get { return m_ListRemotePass; }
            set { m_ListRemotePass = value; }
        }
        public ObservableCollection<TmpPassword> ListTmpPass
        {
            get { return m_ListTmpPass; }
            set { m_ListTmpPass = value; }
        }

        public OrdinaryPassword Passw
        {
            get { return _ordPassword; }
            set
            {
                _ordPassword = value;
                RaisePropertyChanged(() => Passw);
            }
        }
        public OrdinaryPassword RemotePassw
        {
            get { return _remotePassword; }
            set
            {
                _remotePassword = value;
                RaisePropertyChanged(() => RemotePassw);
            }
        }

        /// <summary>
        /// The three radio flags choose which admin passwords DynamicPasswordUnlock sends along
        /// with the dynamic password.
        /// </summary>
        public bool IsSingleRadioCheck1
        {
            get { return _isSingleRadioCheck1; }
            set
            {
                _isSingleRadioCheck1 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck1);
            }
        }
        public bool IsSingleRadioCheck2
        {
            get { return _isSingleRadioCheck2; }
            set
            {
                _isSingleRadioCheck2 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck2);
            }
        }
        public bool IsSingleRadioCheck3
        {
            get { return _isSingleRadioCheck3; }
            set
            {
                _isSingleRadioCheck3 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck3);
            }
        }

        public string InputOrdinaryPassword
        {
            get { return _inputOrdinaryPassword; }
            set
            {
                _inputOrdinaryPassword = value;
                RaisePropertyChanged(() => InputOrdinaryPassword);
            }
        }
        public string InputDynamicPassword
        {
            get { return _inputDynamicPassword; }
            set
            {
                _inputDynamicPassword = value;
                RaisePropertyChanged(() => InputDynamicPassword);
            }
        }
        public string InputAdminPass1
        {
            get { return _inputAdminPass1; }
            set
            {
                _inputAdminPass1 = value;
                RaisePropertyChanged(() => InputAdminPass1);
            }
        }
        public string InputAdminPass2
        {
            get { return _inputAdminPass2; }
            set
            {
                _inputAdminPass2 = value;
                RaisePropertyChanged(() => InputAdminPass2);
            }
        }
        public string InputAdminPass3
        {
            get { return _inputAdminPass3; }
            set
            {
                _inputAdminPass3 = value;
                RaisePropertyChanged(() => InputAdminPass3);
            }
        }

        public string InputRemotePassword
        {
            get { return _inputRemotePassword; }
            set
            {
                _inputRemotePassword = value;
                RaisePropertyChanged(() => InputRemotePassword);
            }
        }
        public string InputTmpPassword
        {
            get { return _inputTmpPassword; }
            set
            {
                _inputTmpPassword = value;
                RaisePropertyChanged(() => InputTmpPassword);
            }
        }

        /// <summary>
        /// OTA偏移微调
        /// </summary>
        public string PackageOffset
        {
            get { return _packageOffset; }
            set
            {
                _packageOffset = value;

                // An empty offset falls back to DefaultOtaFileOffset before parsing, so clearing
                // the box gives the BLL the default while the box itself stays empty; "" sends the
                // default and "128" sends 128.
                if (null != zigbeeMcuDoorClockBll)
                {
                    zigbeeMcuDoorClockBll.OtaOffset = int.Parse(
                string.IsNullOrEmpty(_packageOffset) ? CommonPara.DefaultOtaFileOffset : _packageOffset);
                }
                RaisePropertyChanged(() => PackageOffset);
            }
        }
        /// <summary>
        /// OTA升级包微调
        /// </summary>
        public string PackageSize
        {
            get { return _packageSize; }
            set
            {
                _packageSize = value;
                // Same rule as PackageOffset: an empty size gives the BLL DefaultOtaPackageSize,
                // any other text is parsed as an integer.
                if (null != zigbeeMcuDoorClockBll)
                {
                    zigbeeMcuDoorClockBll.OtaPackageSize = int.Parse(
                        string.IsNullOrEmpty(_packageSize) ? CommonPara.DefaultOtaPackageSize : _packageSize);
                }
                RaisePropertyChanged(() => PackageSize);
            }
        }


        /// <summary>
        /// 升级PID
        /// </summary>
        public string FirmwarePid
        {
            get { return _firmwarePid; }
            set
            {
                _firmwarePid = value;
                RaisePropertyChanged(() => FirmwarePid);
            }
        }
        /// <summary>
        /// 升级版本
        /// </summary>
        public string UpgradeVer
        {
            get { return _upgradeVer; }
            set
            {
                _upgradeVer = value;
                RaisePropertyChanged(() => UpgradeVer);
            }
        }

        public ZigbeeMcuModel ZigMcuModel
        {
            get { return _zigMcuModel; }
            set
            {
                _zigMcuModel = value;
                RaisePropertyChanged(() => ZigMcuModel);
            }
        }
        #endregion
        #region Property ICommand Declare

        private RelayCommand _startCommand;
        /// <summary>
        /// Each command getter returns the assigned command if one was set, and otherwise a new
        /// RelayCommand on the same handler each time it is read.
        /// </summary>
        public RelayCommand StartCommand
        {
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        private RelayCommand _configModularCommand;
        public RelayCommand ConfigModularCommand
        {
            get { return _configModularCommand ?? new RelayCommand(ConfigModular); }
            set { _configModularCommand = value; }
        }

        private RelayCommand _resetCommand;
        public RelayCommand ResetCommand
        {
            get { return _resetCommand ?? new RelayCommand(ResetModular); }
            set { _resetCommand = value; }
        }

        private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }

        private RelayCommand _timeSynchronizationCommand;
        public RelayCommand TimeSynchronizationCommand
        {
            get { return _timeSynchronizationCommand ?? new RelayCommand(TimeSynchronization); }
            set { _timeSynchronizationCommand = value; }
        }
        private RelayCommand _sceneWakeupCommand;
        public RelayCommand SceneWakeupCommand
        {
            get { return _sceneWakeupCommand ?? new RelayCommand(SceneWakeup); }
            set { _sceneWakeupCommand = value; }
        }

        private RelayCommand _functionTestCommand;
        public RelayCommand FunctionTestCommand
        {
            get { return _functionTestCommand ?? new RelayCommand(FunctionTest); }
            set { _functionTestCommand = value; }
        }

        private RelayCommand _wakeupmoduleCommand;
        public RelayCommand WakeUpModuleCommand
        {
            get { return _wakeupmoduleCommand ?? new RelayCommand(WakeUpModuleTest); }
            set { _wakeupmoduleCommand = value; }
        }

        private RelayCommand _moduleNetworkCommand;
        public RelayCommand ModuleNetworkCommand
        {
            get { return _moduleNetworkCommand ?? new RelayCommand(ModuleNetwork); }
            set { _moduleNetworkCommand = value; }
        }

        private RelayCommand _addOrdinaryPasswordCommand;
        public RelayCommand AddOrdinaryPasswordCommand
        {
            get { return _addOrdinaryPasswordCommand ?? new RelayCommand(AddOrdinaryPassword); }
            set { _addOrdinaryPasswordCommand = value; }

        }
        private RelayCommand _addRemotePasswordCommand;
        public RelayCommand AddRemotePasswordCommand
        {
            get { return _addRemotePasswordCommand ?? new RelayCommand(AddRemotePassword); }
            set { _addRemotePasswordCommand = value; }
        }

        private RelayCommand _ordinaryPasswordUnlockCommand;
        public RelayCommand OrdinaryPasswordUnlockCommand
        {
            get { return _ordinaryPasswordUnlockCommand ?? new RelayCommand(OrdinaryPasswordUnlock); }
            set { _ordinaryPasswordUnlockCommand = value; }
        }
        private RelayCommand _dynamicPasswordUnlockCommand;
        public RelayCommand DynamicPasswordUnlockCommand
        {
            get { return _dynamicPasswordUnlockCommand ?? new RelayCommand(DynamicPasswordUnlock); }
            set { _dynamicPasswordUnlockCommand = value; }
        }
        private RelayCommand _tmpPasswordUnlockCommand;
        public RelayCommand TmpPasswordUnlockCommand
        {
            get { return _tmpPasswordUnlockCommand ?? new RelayCommand(TmpPasswordUnlock); }
            set { _tmpPasswordUnlockCommand = value; }
        }


        #endregion
        #region ICommand Function

        /// <summary>
        /// 开关测试开始或暂停.
        /// </summary>
        private void Start()
        {
            // One button toggles the test: a running test is stopped, otherwise a new one starts.
            if (isStart)
            {
                Stop();
            }
            else
            {
                // With the port not opened, the OpenPort message is shown and nothing else
                // changes.
                if (!serialPortModel.comPortstate)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // All settings are pushed into the BLL before its Start is called.
                zigbeeMcuDoorClockBll.ProVer = ZigMcuModel.ProVer;
                zigbeeMcuDoorClockBll.Pid = ZigMcuModel.Pid;
                // Version is parsed as an integer and cast to one byte, so "3" becomes the array {
                // 0x03 }.
                zigbeeMcuDoorClockBll.Ver = new[] { (byte)int.Parse(ZigMcuModel.Version) };
                zigbeeMcuDoorClockBll.OtaOffset = int.Parse(string.IsNullOrEmpty(PackageOffset) ? CommonPara.DefaultOtaFileOffset : PackageOffset);
                zigbeeMcuDoorClockBll.OtaPackageSize = int.Parse(string.IsNullOrEmpty(PackageSize) ? CommonPara.DefaultOtaPackageSize : PackageSize);
                // Firmware PID and upgrade version are cleared, so values from an earlier OTA run
                // are neither shown nor passed to the BLL.
                FirmwarePid = ""; UpgradeVer = "";
                zigbeeMcuDoorClockBll.OtaFirmwarePid = FirmwarePid;
                zigbeeMcuDoorClockBll.OtaUpgradeVer = UpgradeVer;
                zigbeeMcuDoorClockBll.Start();
                ZigMcuModel.MainBtnName = "Stop";
                isStart = true;
                ZigMcuModel.IsCanFunc = true;
                // Clearing isStopSend lets Timing loops started from now on keep running until the
                // next Stop.
                isStopSend = false;
            }
        }

        /// <summary>
        /// 停止测试
        /// </summary>
        private void Stop()
        {
            // The BLL stops first; setting isStopSend ends a Timing loop in ReportCmd or
            // SendDebugCmd only at the start of its next round, after the current round and its
            // sleeps finish.
            zigbeeMcuDoorClockBll.Stop();
            ZigMcuModel.MainBtnName = "Start";
            isStart = false;
            ZigMcuModel.IsCanFunc = false;
            isStopSend = true;
        }

        /// <summary>
        /// 配置模式
        /// </summary>
        private void ConfigModular()
        {
            // The handlers from here to ModuleNetwork pass straight to the BLL without checking
            // isStart or the port state here.
            zigbeeMcuDoorClockBll.ConfigModular();
        }
        /// <summary>
        /// 重置
        /// </summary>
        private void ResetModular()
        {
            zigbeeMcuDoorClockBll.ResetModular();
        }

        /// <summary>
        /// 浏览获取DataPoint文件的路径
        /// </summary>
        private void Browse()
        {
            // An empty path leaves the current data point and path as they were.
            string filePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            ZigMcuModel.DataPointPath = filePath;
            try
            {
                // Any exception while reading or deserialising the JSON clears the path and data
                // point, logs the message and shows SchemaWn.
                dataPoint = Function.JsonDiserialData<DpModel>(filePath);
            }
            catch (Exception ex)
            {
                ZigMcuModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }
            // A file without Pro_Key is rejected, because Pro_Key becomes the Pid that Start
            // passes to the BLL and OpenSever checks.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                ZigMcuModel.DataPointPath = null;
                return;
            }
            ZigMcuModel.Pid = dataPoint.Pro_Key;
            zigbeeMcuDoorClockBll.DataPointInfo = dataPoint;
            // Components registered on ZigbeeMcuDoorClockDataPoint receive the loaded data point.
            Messenger.Default.Send(dataPoint, "ZigbeeMcuDoorClockDataPoint");

            //判断是否满足开始条件
            ZigMcuModel.IsCanStart = serialPortModel?.comPortstate ?? false;

        }

        /// <summary>
        /// 时间同步
        /// </summary>
        private void TimeSynchronization()
        {
            zigbeeMcuDoorClockBll.TimeSynchronization();
        }
        /// <summary>
        /// 场景唤醒
        /// </summary>
        private void SceneWakeup()
        {
            zigbeeMcuDoorClockBll.SceneWakeup();
        }
        /// <summary>
        /// 主板功能测试
        /// </summary>
        private void FunctionTest()
        {
            zigbeeMcuDoorClockBll.FunctionTest();
        }
        /// <summary>
        /// 唤醒功能模块测试
        /// </summary>
        private void WakeUpModuleTest()
        {
            zigbeeMcuDoorClockBll.WakeUpModule();
        }
        /// <summary>
        /// 模块网络测试
        /// </summary>
        private void ModuleNetwork()
        {
            zigbeeMcuDoorClockBll.ModuleNetwork();
        }

        private void AddOrdinaryPassword()
        {
            OrdinaryPassword op = new OrdinaryPassword();
            // The shared singleton counter is incremented before use, so IDs start at "1" and keep
            // rising; the same password can be added again under a new ID, and unlock then uses
            // the first.
            SingletonInfo.GetInstance().ordinarypasswordcount++;
            op.ID = SingletonInfo.GetInstance().ordinarypasswordcount.ToString();
            op.Password = Passw.Password;
            ListOrdPass.Add(op);
        }
        private void AddRemotePassword()
        {
            OrdinaryPassword op = new OrdinaryPassword();
            // Remote passwords use their own singleton counter, so their IDs are numbered
            // independently of ordinary ones.
            SingletonInfo.GetInstance().remotepasswordcount++;
            op.ID = SingletonInfo.GetInstance().remotepasswordcount.ToString();
            op.Password = RemotePassw.Password;
            ListRemotePass.Add(op);
        }

        /// <summary>
        /// 通用密码开锁
        /// </summary>
        private void OrdinaryPasswordUnlock()
        {
            // Empty input shows Message15; otherwise the first entry with an equal Password gives
            // the ID sent to the BLL, and no match shows Message14.
            string input = InputOrdinaryPassword;
            if (!string.IsNullOrEmpty(input))
            {
                if (ListOrdPass.Any(p => p.Password == input))
                {
                    string id = ListOrdPass.First(P => P.Password == input).ID;
                    zigbeeMcuDoorClockBll.OrdinaryPasswordUnlock(id);
                }
                else
                    MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message14"].ToString());//无此通用密码
            }
            else
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message15"].ToString());
            }
        }
        /// <summary>
        /// 动态密码开锁
        /// </summary>
        private void DynamicPasswordUnlock()
        {
            // Admin passwords are collected only from checked rows, in order 1, 2, 3; checking
            // rows 1 and 3 gives [InputAdminPass1, InputAdminPass3], and with none checked an
            // empty list is sent.
            List<string> listAdmPass = new List<string>();
            if (IsSingleRadioCheck1)
            {
                listAdmPass.Add(InputAdminPass1);
            }
            if (IsSingleRadioCheck2)
            {
                listAdmPass.Add(InputAdminPass2);
            }
            if (IsSingleRadioCheck3)
            {
                listAdmPass.Add(InputAdminPass3);
            }
            string pass = InputDynamicPassword;
            // Only the dynamic password must be non-empty; the selected admin passwords are passed
            // as typed, even if empty.
            if (!string.IsNullOrEmpty(pass))
            {
                zigbeeMcuDoorClockBll.DynamicPasswordUnlock(pass, listAdmPass);
            }
            else
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message15"].ToString());
            }
        }
        /// <summary>
        /// 临时密码开锁，密码种类：常规、限次、周期
        /// </summary>
        private void TmpPasswordUnlock()
        {
            string input = InputTmpPassword;
            if (!string.IsNullOrEmpty(input))
            {
                bool isExista = false;
                // Every entry whose Passcode equals the input is visited in list order: each
                // non-frozen one sends an unlock with its ID, and the first frozen one shows
                // Message16 and returns, after any unlocks already sent for earlier matches.
                foreach (TmpPassword para in ListTmpPass)
                {
                    if (para.Passcode == input)
                    {
                        if (para.Passcodestatus != TmpPasswordStatus.Freeze)
                        {
                            isExista = true;
                            zigbeeMcuDoorClockBll.TmpPasswordUnlock(para.ID);
                        }
                        else
                        {
                            MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message16"].ToString());
                            return;
                        }
                    }
                }
                // Message14 appears only when no non-frozen entry matched.
                if (!isExista)
                {
                    MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message14"].ToString());
                }
            }
            else
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message15"].ToString());
            }
        }

        #endregion
        #region Register Function

        /// <summary>
        /// 下发上报允许的命令
        /// </summary>
        /// <param name="cmdInfo">命令数据</param>
        private void ReportCmd(DPCmdInfo cmdInfo)
        {
            // The data item Id decides which frames follow; on every path a command 0x00 frame
            // without payload is sent first.
            var cmd = cmdInfo.DpCmd.DataItem.Id;
            zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData<dynamic, BaseRsp>(0x00, null, out var rsp, zigbeeMcuDoorClockBll.Ver, Function.GetSeq());

            // The report mode picks the command byte: 0x05 for Active, 0x08 otherwise.
            var mode = ZigMcuModel.Reportmode == ReportMode.Active ? (byte)0x05 : (byte)0x08;

            // For these Ids the 0x23 frame payload is 0x01, then the CalculateUTC bytes for the
            // current UTC time, then the DP bytes.
            if (cmd == 0x01 || cmd == 0x02 || cmd == 0x03 || cmd == 0x04 || cmd == 0x05 ||
                     cmd == 0x06 || cmd == 0x07 || cmd == 0x08 || cmd == 0x29)
            {
                List<byte> data = new List<byte>();
                data.Add(0x01);
                data.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                data.AddRange(cmdInfo.DpCmdBytes);
                zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(0x23, data.ToArray(), out BaseRsp rsp1,
                                    zigbeeMcuDoorClockBll.Ver, Function.GetSeq(), null, 10, 5, false);
            }
            else if (cmd == 0x27)
            {
                // Id 0x27 is sent twice: first with the report-mode command byte and cmdInfo
                // attached, then wrapped in the 0x23 frame as above.
                zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(mode, cmdInfo.DpCmdBytes, out BaseRsp rsp1, zigbeeMcuDoorClockBll.Ver,
                                Function.GetSeq(), cmdInfo, 10, 5, false);

                List<byte> data = new List<byte>();
                data.Add(0x01);
                data.AddRange(Function.CalculateUTC(DateTime.UtcNow));
                data.AddRange(cmdInfo.DpCmdBytes);
                zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(0x23, data.ToArray(), out BaseRsp rsp2,
                                    zigbeeMcuDoorClockBll.Ver, Function.GetSeq(), null, 10, 5, false);
            }
            else if (cmd == 0x28)
            {
                // Id 0x28 does not send its own DP bytes; a fixed five-byte payload goes out under
                // command 0x05 whatever the report mode is.
                List<byte> data = new List<byte>();
                data.Add(0x16);
                data.Add(0x01);
                data.Add(0x00);
                data.Add(0x01);
                data.Add(0x01);
                zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(0x05, data.ToArray(), out BaseRsp rsp1, zigbeeMcuDoorClockBll.Ver,
                                    Function.GetSeq(), null, 10, 5, false);
            }
            else
            {
                // Every other Id goes out as given, with the report-mode command byte and cmdInfo
                // attached.
                zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(mode, cmdInfo.DpCmdBytes, out BaseRsp rsp1, zigbeeMcuDoorClockBll.Ver,
                                                               Function.GetSeq(), cmdInfo, 10, 5, false);
            }

        }
        /// <summary>
        /// Overload for merged frames: same leading 0x00 frame, then the combined DP bytes with the
        /// report-mode command byte, without a DPCmdInfo and without the per-Id handling above.
        /// </summary>
        private void ReportCmd(byte[] DpCmdBytes)
        {
            zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData<dynamic, BaseRsp>(0x00, null, out var rsp, zigbeeMcuDoorClockBll.Ver, Function.GetSeq());
            byte mode = ZigMcuModel.Reportmode == ReportMode.Active ? (byte)0x05 : (byte)0x08;
            zigbeeMcuDoorClockBll.zigbeeMcuSever.SendData(mode, DpCmdBytes, out BaseRsp rsp1, zigbeeMcuDoorClockBll.Ver,
                Function.GetSeq(), null, 10, 5, false);
        }

        #endregion
        /// <summary>
        /// DP点信息发送处理方法。
        /// </summary>
        /// <param name="msg"></param>
        private void ReportCmd(ObservableCollection<DPCmdInfo> msg)
        {
            // Nothing is sent unless the connection is open.
            if (zigbeeMcuDoorClockBll.zigbeeMcuSever?.ConnectEntity.IsOpen != true)
                return;
            // Until settings have arrived sendDataSetModel is null, both mode checks fail, and the
            // last branch sends each command once.
            if (sendDataSetModel?.DataSendmode == DataSendMode.Single)
            {
                if (sendDataSetModel?.Dataformat == Common.Enum.DataFormat.Subsection)
                {
                    // Subsection sends each command as its own frame on a background task,
                    // sleeping IntervalTime milliseconds between them.
                    new Task(() =>
                    {
                        foreach (DPCmdInfo cmdInfo in msg)
                        {
                            ReportCmd(cmdInfo);
                            // IntervalTime is parsed on each pass; a null value skips the wait.
                            if (sendDataSetModel?.IntervalTime != null) Thread.Sleep((int.Parse(sendDataSetModel.IntervalTime)));
                        }
                    }).Start();
                }
                else
                {
                    // Otherwise all commands must share their first DP byte; two DPs both starting
                    // with 0x01 are merged into one array in list order and sent once through the
                    // byte overload, while mixed first bytes show a message and send nothing.
                    byte firstCmd = msg[0].DpCmdBytes[0];
                    bool IsOnlyKind = true;
                    foreach (DPCmdInfo cmdPara in msg)
                    {
                        if (cmdPara.DpCmdBytes[0] != firstCmd) IsOnlyKind = false;
                    }
                    if (IsOnlyKind)
                    {
                        new Task(() =>
                        {
                            byte[] buff = new byte[0];
                            foreach (DPCmdInfo cmdInfo in msg)
                            {
                                buff = Function.MergerArray(buff, cmdInfo.DpCmdBytes);
                            }
                            ReportCmd(buff);
                        }).Start();
                    }
                    else
                    {
                        MessageBox.Show("有不同命令码的DP点，请切换[数据格式]为[分段]");
                        return;
                    }

                }
            }
            else if (sendDataSetModel?.DataSendmode == DataSendMode.Timing)
            {
                new Task(() =>
                {
                    // Timing repeats the whole list, waiting IntervalTime between commands and
                    // TimingTime between rounds, until Stop or closing the port sets isStopSend.
                    while (!isStopSend)
                    {
                        foreach (DPCmdInfo cmdInfo in msg)
                        {
                            ReportCmd(cmdInfo);
                            if (sendDataSetModel?.IntervalTime != null) Thread.Sleep((int.Parse(sendDataSetModel.IntervalTime)));
                        }
                        if (sendDataSetModel?.TimingTime != null) Thread.Sleep((int.Parse(sendDataSetModel.TimingTime)));
                    }
                }).Start();
            }
            else
            {
                // Any other mode sends every command once on a background task, with the same
                // IntervalTime wait as Subsection.
                new Task(() =>
                {
                    foreach (DPCmdInfo cmdInfo in msg)
                    {
                        ReportCmd(cmdInfo);
                        if (sendDataSetModel?.IntervalTime != null) Thread.Sleep((int.Parse(sendDataSetModel.IntervalTime)));
                    }
                }).Start();
            }
        }
        /// <summary>
        /// 发送调试指令回调方法
        /// </summary>
        /// <param name="msg"></param>
        private void SendDebugCmd(byte[] msg)
        {
            // Debug bytes are ignored without a server or an open connection.
            if (zigbeeMcuDoorClockBll.zigbeeMcuSever == null)
                return;
            if (!zigbeeMcuDoorClockBll.zigbeeMcuSever.ConnectEntity.IsOpen)
                return;
            // Single and every mode other than Timing send the bytes once on the calling thread.
            if (sendDataSetModel?.DataSendmode == DataSendMode.Single)
            {
                zigbeeMcuDoorClockBll.SendData(msg);
            }
            else if (sendDataSetModel?.DataSendmode == DataSendMode.Timing)
            {
                // Timing resends the same bytes every TimingTime milliseconds on a background task
                // until isStopSend is set; with no TimingTime it sends again without a pause.
                new Task(() =>
                {
                    while (!isStopSend)
                    {
                        zigbeeMcuDoorClockBll.SendData(msg);
                        if (sendDataSetModel?.TimingTime != null)
                            Thread.Sleep(int.Parse(sendDataSetModel.TimingTime));
                    }
                }).Start();
            }
            else
            {
                zigbeeMcuDoorClockBll.SendData(msg);
            }
        }

    }
}
