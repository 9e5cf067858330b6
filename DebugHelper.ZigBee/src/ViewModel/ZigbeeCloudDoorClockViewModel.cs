/*
 * A WPF view model drives a ZigBee cloud-lock MCU simulation over a serial port, mostly by handing
 * user actions to ZigbeeCloudDoorClockBLL. The constructor builds the BLL and runs Init, then
 * Register; the Messenger handlers Register adds open and close the serial server, take data
 * pushed from the device side, and refresh the lists. Start is enabled only when a port is open
 * and a data-point file with a product key has been loaded, whichever comes second. The
 * temporary-password list is changed both by local commands and by reports coming back, and each
 * side matches rows by different keys. Counters, the chosen serial port and the start state are
 * shared by these paths.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.ViewModel;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Enum;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using DebugHelper.Common;
using DebugHelper.Common.Model;

namespace DebugHelper.ZigBee.ViewModel
{
    /// <summary>
    /// 云延时锁业务逻辑
    /// </summary>
    public class ZigbeeCloudDoorClockViewModel : BaseDataViewModel
    {
        /// <summary>
        /// mcu业务逻辑层的
        /// </summary>
        private readonly ZigbeeCloudDoorClockBLL zigbeeCloudDoorClockBll;

        /// <summary>
        /// mcu页面数据模型
        /// </summary>
        private ZigbeeMcuModel _zigMcuModel;

        /// <summary>
        /// 云延时锁设备选项
        /// </summary>
        private SelectProInfo _selectProInfo;

        /// <summary>
        /// 选中的临时密码
        /// </summary>
        private TmpPassword _selectedtmppass;

        #region 属性                                              

        /// <summary>
        /// 普通密码集合
        /// </summary>
        public ObservableCollection<OrdinaryPassword> m_ListOrdPass;

        /// <summary>
        /// 临时密码集合
        /// </summary>
        public ObservableCollection<TmpPassword> m_ListTmpPass;

        /// <summary>
        /// 开关门记录
        /// </summary>
        public ObservableCollection<OpenDoorRecord> m_ListOpenDoorRecord;

        /// <summary>
        /// 网络状态指示灯展示集合
        /// </summary>
        public ObservableCollection<ComboboxInfoModel> m_ListNetStatus;

        /// <summary>
        /// 所选的普通密码集合
        /// </summary>
        public ObservableCollection<OrdinaryPassword> ListOrdPass
        {
            // The setter raises no change notification. Init assigns the collection before the
            // view binds, and later code changes its items rather than replacing it.
            get { return m_ListOrdPass; }
            set { m_ListOrdPass = value; }
        }

        /// <summary>
        /// 选中的网络状态
        /// </summary>
        public ComboboxInfoModel CombboxItemNetState
        {
            // Holds the network-status entry whose integer Key, 0 to 9 from LoadComItem,
            // ZigBeeStatus sends to the BLL.
            get { return m_combboxItemNetState; }
            set
            {
                m_combboxItemNetState = value;
                RaisePropertyChanged(() => CombboxItemNetState);
            }
        }

        /// <summary>
        /// 网络状态区域下拉框集合
        /// </summary>
        public ObservableCollection<ComboboxInfoModel> ListNetStatus
        {
            get { return m_ListNetStatus; }
            set
            {
                m_ListNetStatus = value;
                RaisePropertyChanged(() => ListNetStatus);
            }
        }

        /// <summary>
        /// 所选开关门记录集合
        /// </summary>
        public ObservableCollection<OpenDoorRecord> ListOpenDoorRecord
        {
            get { return m_ListOpenDoorRecord; }
            set { m_ListOpenDoorRecord = value; }
        }

        /// <summary>
        /// 所选的临时密码集合
        /// </summary>
        public ObservableCollection<TmpPassword> ListTmpPass
        {
            // Both local commands and ReportTempPwd change this collection. The report path posts
            // its changes to the dispatcher thread, so the bound view is updated there.
            get { return m_ListTmpPass; }
            set
            {
                m_ListTmpPass = value;
                RaisePropertyChanged(() => ListTmpPass);
            }
        }

        /// <summary>
        /// 选中的临时密码
        /// </summary>
        public TmpPassword Selectedtmppass
        {
            // Init sets this to an empty TmpPassword, so the change, delete, freeze and echo paths
            // have an object before the user selects a row.
            get { return _selectedtmppass; }
            set
            {
                _selectedtmppass = value;
                RaisePropertyChanged(() => Selectedtmppass);
            }
        }

        /// <summary>
        /// 选择产品
        /// </summary>
        public SelectProInfo SelectProInfoback
        {
            // Assigned from the ZigbeeCloudDoorClockProInfo message on the dispatcher thread, and
            // only while the serial server is open.
            get { return _selectProInfo; }
            set
            {
                _selectProInfo = value;
                RaisePropertyChanged(() => SelectProInfoback);
            }
        }

        /// <summary>
        /// 临时密码有效时间起始
        /// </summary>
        public DateTime BeginTime
        {
            // Init sets both this and EndTime to DateTime.Now, so a password created without
            // editing them gets a validity window of zero length.
            get { return _beginTime; }
            set
            {
                _beginTime = value;
                RaisePropertyChanged(() => BeginTime);
            }
        }

        /// <summary>
        /// 临时密码有效时间截止
        /// </summary>
        public DateTime EndTime
        {
            // Copied into Terminaltime by CreateTmpPassword and ChangeTmpPassword; nothing checks
            // that it falls after BeginTime.
            get { return _endTime; }
            set
            {
                _endTime = value;
                RaisePropertyChanged(() => EndTime);
            }
        }

        /// <summary>
        /// 是否附带管理员密码1
        /// </summary>
        public bool IsSingleRadioCheck1
        {
            // The three check flags pick which of InputAdminPass1 to 3 DynamicPasswordUnlock
            // sends, in the order 1, 2, 3.
            get { return _isSingleRadioCheck1; }
            set
            {
                _isSingleRadioCheck1 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck1);
            }
        }

        /// <summary>
        /// 是否附带管理员密码2
        /// </summary>
        public bool IsSingleRadioCheck2
        {
            get { return _isSingleRadioCheck2; }
            set
            {
                _isSingleRadioCheck2 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck2);
            }
        }

        /// <summary>
        /// 是否附带管理员密码3
        /// </summary>
        public bool IsSingleRadioCheck3
        {
            get { return _isSingleRadioCheck3; }
            set
            {
                _isSingleRadioCheck3 = value;
                RaisePropertyChanged(() => IsSingleRadioCheck3);
            }
        }

        /// <summary>
        /// 密码是否一次性有效
        /// </summary>
        public Isdisposable Disposable
        {
            // Mapped to a bool when a password is built: Isdisposable.Disposable gives true and
            // any other value gives false. The echo handler maps back the other way.
            get { return _disposable; }
            set
            {
                _disposable = value;
                RaisePropertyChanged(() => Disposable);
            }
        }

        /// <summary>
        /// 锁的ID
        /// </summary>
        public string InputFactoryNo
        {
            // Copied into ClockfactoryNO of created and changed passwords; ReportTempPwd matches
            // report rows on that field too.
            get { return _inputFactoryNo; }
            set
            {
                _inputFactoryNo = value;
                RaisePropertyChanged(() => InputFactoryNo);
            }
        }

        /// <summary>
        /// 云动态密码输入
        /// </summary>
        public string InputDynamicPassword
        {
            // DynamicPasswordUnlock sends this unchanged. It is not compared with the value
            // CreatedynamicPassword stores.
            get { return _inputDynamicPassword; }
            set
            {
                _inputDynamicPassword = value;
                RaisePropertyChanged(() => InputDynamicPassword);
            }
        }

        /// <summary>
        /// 普通密码输入1
        /// </summary>
        public string InputAdminPass1
        {
            // Sent only when IsSingleRadioCheck1 is set; its content is not checked before
            // sending.
            get { return _inputAdminPass1; }
            set
            {
                _inputAdminPass1 = value;
                RaisePropertyChanged(() => InputAdminPass1);
            }
        }

        /// <summary>
        /// 普通密码输入2
        /// </summary>
        public string InputAdminPass2
        {
            get { return _inputAdminPass2; }
            set
            {
                _inputAdminPass2 = value;
                RaisePropertyChanged(() => InputAdminPass2);
            }
        }

        /// <summary>
        /// 普通密码输入3
        /// </summary>
        public string InputAdminPass3
        {
            get { return _inputAdminPass3; }
            set
            {
                _inputAdminPass3 = value;
                RaisePropertyChanged(() => InputAdminPass3);
            }
        }

        /// <summary>
        /// 远程密码输入
        /// </summary>
        public string InputRemotePassword
        {
            // An empty value is refused with the Message15 text, and nothing is sent.
            get { return _inputRemotePassword; }
            set
            {
                _inputRemotePassword = value;
                RaisePropertyChanged(() => InputRemotePassword);
            }
        }

        /// <summary>
        /// 临时密码输入
        /// </summary>
        public string InputTmpPassword
        {
            // Becomes the Passcode of created and changed passwords; the echo handler fills it
            // from the selected row.
            get { return _inputTmpPassword; }
            set
            {
                _inputTmpPassword = value;
                RaisePropertyChanged(() => InputTmpPassword);
            }
        }

        /// <summary>
        /// 当前云动态密码和时间戳
        /// </summary>
        public string Lbldynamicpassword
        {
            // Shows the eight generated digits, three spaces, then the creation time as yyyy/MM/dd
            // HH:mm:ss.
            get { return _lbldynamicpassword; }
            set
            {
                _lbldynamicpassword = value;
                RaisePropertyChanged(() => Lbldynamicpassword);
            }
        }

        /// <summary>
        /// Mcu页面数据模型
        /// </summary>
        public ZigbeeMcuModel ZigMcuModel
        {
            // Holds the state the main buttons bind to: MainBtnName, IsCanStart, IsCanFunc, Pid
            // and DataPointPath. OpenPortSever, Browse, Start and Stop all write to it.
            get { return _zigMcuModel; }
            set
            {
                _zigMcuModel = value;
                RaisePropertyChanged(() => ZigMcuModel);
            }
        }

        /// <summary>
        /// OTA产品ID
        /// </summary>
        public string InputOTAPid
        {
            // NotifyOTAUpdate requires this to be exactly eight characters and checks nothing more
            // about its content.
            get { return _inputOTAPid; }
            set
            {
                _inputOTAPid = value;
                RaisePropertyChanged(() => InputOTAPid);
            }
        }

        /// <summary>
        /// 升级固件版本号
        /// </summary>
        public string InputFireVer
        {
            // Needs three dot-separated parts that parse as a Version no higher than 3.3.15, or
            // NotifyOTAUpdate refuses it.
            get { return _inputFireVer; }
            set
            {
                _inputFireVer = value;
                RaisePropertyChanged(() => InputFireVer);
            }
        }

        /// <summary>
        /// Ota程序文件
        /// </summary>
        public string OtaBinFile
        {
            // Set to the chosen path only once ImportOtaBin has accepted the file, and cleared to
            // "" at the start of each import.
            get { return _otaBinFile; }
            set
            {
                _otaBinFile = value;
                RaisePropertyChanged(() => OtaBinFile);
            }
        }

        #endregion


        #region 构造函数

        /// <summary>
        /// The BLL has to exist before Register, because Register writes its ShowMessageId and the
        /// handlers read its zigbeeCloudSever.
        /// </summary>
        public ZigbeeCloudDoorClockViewModel()
        {
            zigbeeCloudDoorClockBll = new ZigbeeCloudDoorClockBLL();
            ZigMcuModel = new ZigbeeMcuModel();
            // Fixed here before Init runs; nothing else in this class changes it.
            ZigMcuModel.Version = "3";
            // Init comes before Register so every collection exists before any Messenger handler
            // can add to it.
            Init();
            Register();
        }

        #endregion

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void Init()
        {
            #region 获取设置值

            // Saved settings load only when the settings file exists. Without it, sendDataSetModel
            // keeps whatever value the base class gives it until a SendDataSetModelInfo message
            // arrives.
            if (System.IO.File.Exists(FileHelp.SettingPath()))
            {

                sendDataSetModel = Function.ReadConfig<SendDataSetModel>(FileHelp.SettingPath());
            }

            #endregion
            // Inputs start as empty strings, not null, so the IsNullOrEmpty checks in the unlock
            // commands refuse them without any special case.
            InputTmpPassword = "";
            InputRemotePassword = "";
            InputAdminPass1 = "";
            InputAdminPass2 = "";
            InputAdminPass3 = "";
            InputDynamicPassword = "";
            Lbldynamicpassword = "";

            // These two counters are reset together and incremented together in CreateTmpPassword,
            // so a new password's ID and calrebexNO both start at "0" and normally match.
            _tmppasswordCount = 0;//临时密码个数计数
            _tmppasswordTuyaNo = 0;//临时密码numberID计数

            // With every admin flag false, DynamicPasswordUnlock sends an empty pincode list
            // unless the user checks one.
            IsSingleRadioCheck1 = false;
            IsSingleRadioCheck2 = false;
            IsSingleRadioCheck3 = false;

            // Empty placeholder objects, so bindings and the commands that read Selectedtmppass
            // have a non-null object before any selection or product message.
            SelectProInfoback = new SelectProInfo();
            Selectedtmppass = new TmpPassword();

            ListOrdPass = new ObservableCollection<OrdinaryPassword>();
            ListTmpPass = new ObservableCollection<TmpPassword>();
            ListOpenDoorRecord = new ObservableCollection<OpenDoorRecord>();//开关门记录

            // The collection has to exist before LoadComItem, which clears it and then fills it.
            ListNetStatus = new ObservableCollection<ComboboxInfoModel>();
            LoadComItem();

            // Both times start at the same instant; see BeginTime.
            BeginTime = DateTime.Now;
            EndTime = DateTime.Now;
        }

        /// <summary>
        /// 加载下拉框内容
        /// </summary>
        private void LoadComItem()
        {
            // The catch only rethrows, so any failure, such as a resource lookup that fails,
            // reaches the caller: Init during construction, or the ComboboxShowCmd handler.
            try
            {
                // Clearing first means each ComboboxShowCmd reload replaces the ten entries
                // instead of adding ten more.
                ListNetStatus.Clear();
                // Builds keys 0 to 9, each showing the text of resource "state" plus the key; for
                // example, key 3 uses "state3".
                for (int i = 0; i < 10; i++)
                {
                    ComboboxInfoModel model = new ComboboxInfoModel()
                    { Key = i, Text = SingletonInfo.GetInstance().globalresdic["state" + i.ToString()].ToString() };
                    ListNetStatus.Add(model);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        private void Register()
        {
            #region 注册消息

            // One chained assignment gives the BLL and the base view model the same message id, so
            // messages from both reach the same display.
            zigbeeCloudDoorClockBll.ShowMessageId = ToMainShowMsgUCId = MessengerCmd.ZigBeeCloudShowMsg;
            //开启串口监听命令
            Messenger.Default.Register<SerialPortModel>(this, "ZigbeeCloudDoorClockSerialPorInfo", (SerialPortModel msg) =>
            {
                // Each port open or close request from the UI goes through OpenPortSever, which
                // also stores the model for CloseSerialPort and Start.
                OpenPortSever(msg);
            });
            //发送窗渲染数据消息
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (SendDataSetModel msg) =>
            {
                // A clone is stored, so later changes the sender makes to its own object do not
                // reach this view model.
                sendDataSetModel = Function.Clone(msg);
            });
            //临时密码上报时添加
            Messenger.Default.Register<TmpPassword>(this, "ZigbeeCloudDoorClockTmpPasswordReportCmd",
                (TmpPassword msg) =>
                {
                    ReportTempPwd(msg);
                });
            //下拉框查询通知命令
            Messenger.Default.Register<String>(this, "ComboboxShowCmd", (string msg) =>
            {
                // Rebuilds the status list from current resource strings. The selected
                // CombboxItemNetState is left as it was.
                LoadComItem();
            });
            //产品选择
            Messenger.Default.Register<SelectProInfo>(this, "ZigbeeCloudDoorClockProInfo", msg =>
            {
                // Product selection is ignored while the serial server is closed. The same open
                // check guards the door-record, data-point and temporary-password report handlers.
                if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen == false)
                {
                    return;
                }
                // The work is queued on a pool thread, given a dispatcher context and posted, so
                // the property assignment runs on the UI thread whichever thread sent the message.
                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        SynchronizationContext.SetSynchronizationContext(
                            new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                        SynchronizationContext.Current.Post(a => { SelectProInfoback = msg; }, null);
                    });
            });
            //开关门记录更新
            Messenger.Default.Register<OpenDoorRecord>(this, "ZigbeeCloudDoorClockOpenDoorUpdate", msg =>
            {
                if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen == false)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        SynchronizationContext.SetSynchronizationContext(
                            new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                        // Records are only appended here; nothing in this class removes or
                        // reorders them.
                        SynchronizationContext.Current.Post(a => { ListOpenDoorRecord.Add(msg); }, null);
                    });
            });

            //修改临时密码时回显所选密码
            Messenger.Default.Register<Object>(this, "UpdateCloudTmpPasswordShow", (object msg) =>
                      {
                          // Unlike the other handlers, no pool thread is used: the dispatcher
                          // context is set on the sending thread itself before posting.
                          SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                          SynchronizationContext.Current.Post(pl =>
                          {
                              // The message payload is ignored; the fields come from
                              // Selectedtmppass at the time the post runs.
                              BeginTime = Selectedtmppass.Startingtime;
                              EndTime = Selectedtmppass.Terminaltime;
                              Disposable = Selectedtmppass.Isdisposable ? Isdisposable.Disposable : Isdisposable.Nodisposable;
                              InputTmpPassword = Selectedtmppass.Passcode;
                              InputFactoryNo = Selectedtmppass.ClockfactoryNO;
                          }, null);

                      });

            //主动下发dp点数据
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, "ZigbeeCloudDoorClockDataPointReportCmd",
                (msg) =>
                {
                    // Data points are pushed only while the serial server is open; when it is
                    // closed the request is dropped without a message.
                    if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen == false)
                    {
                        return;
                    }
                    // The ObservableCollection is copied into a List and handed to the base
                    // DownDpInfo, with the BLL's SendDpInfo as the delegate that does the sending.
                    DownDpInfo(msg.Cast<DPCmdInfo>().ToList(), zigbeeCloudDoorClockBll.SendDpInfo, "");
                });

            //串口变更时关闭监听的串口
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                // The payload lists the ports that changed; CloseSerialPort acts only if the port
                // this view uses is among them.
                CloseSerialPort(msg);
            });


            #endregion 注册消息
        }

        /// <summary>
        /// 打开或关闭串口服务
        /// </summary>
        /// <param name="model"></param>
        private void OpenPortSever(SerialPortModel model)
        {
            // The model is stored before it is checked, so even a model that fails the check
            // replaces the previous one for CloseSerialPort and Start.
            serialPortModel = model;
            if (serialPortModel == null
                || string.IsNullOrEmpty(serialPortModel.BaudRate)
                || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }

            // The BLL gets the port name even on the close path, before the branch below.
            zigbeeCloudDoorClockBll.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true means open the port; false means close it and reset the start
            // state.
            if (serialPortModel.comPortstate == true)
            {
                // int.Parse throws on a baud rate that is not numeric; the IsNullOrEmpty check
                // above rejects only empty values.
                zigbeeCloudDoorClockBll.zigbeeCloudSever =
                    Function.Connect<ZigbeeCloudDoorClockSever>(serialPortModel.ComPortName.Text,
                        int.Parse(serialPortModel.BaudRate));

                // The listening thread starts and the server is registered globally only if the
                // returned connection is not already open, so a second open request does not start
                // it twice.
                if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen == false)
                {
                    //开启线程监听
                    zigbeeCloudDoorClockBll.zigbeeCloudSever.Start();
                    CommonPara.SetCommunicationServer(zigbeeCloudDoorClockBll.zigbeeCloudSever);
                }

                // Start becomes available only if Browse has already set a Pid; otherwise Browse
                // enables it later.
                ZigMcuModel.IsCanStart = !string.IsNullOrEmpty(ZigMcuModel.Pid);
            }//打开串口
            else
            {
                // Stops the server only if it is open, so a close request for a port that is
                // already closed is harmless.
                if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen)
                {
                    zigbeeCloudDoorClockBll.zigbeeCloudSever.Stop();
                }

                // Resets the same UI state Stop does, without calling the BLL Stop, and only if a
                // session had been started.
                if (isStart)
                {
                    ZigMcuModel.MainBtnName = "Start";
                    isStart = false;
                    ZigMcuModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }//关闭串口
        }

        /// <summary>
        /// 上报临时密码
        /// </summary>
        /// <param name="msg"></param>
        private void ReportTempPwd(TmpPassword msg)
        {
            // Reports that arrive while the serial server is closed are dropped without changing
            // the list.
            if (zigbeeCloudDoorClockBll.zigbeeCloudSever.ConnectEntity.IsOpen == false)
            {
                return;
            }
            // The list is changed on the dispatcher thread, as in the Register handlers, because
            // it is bound to the view.
            ThreadPool.QueueUserWorkItem(
                delegate
                {
                    SynchronizationContext.SetSynchronizationContext(
                        new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                    SynchronizationContext.Current.Post(pl =>
                    {
                        // A report with status Add is an add. It is skipped only when an entry
                        // matches on all four of Passcode, calrebexNO, ServerNO and ClockfactoryNO, so
                        // the same slot with a different passcode adds a second row.
                        if (msg.Passcodestatus == TmpPasswordStatus.Add)
                        {
                            // An empty if branch means a duplicate does nothing.
                            if (ListTmpPass.Any(m => m.Passcode == msg.Passcode && m.calrebexNO == msg.calrebexNO && m.ServerNO == msg.ServerNO && m.ClockfactoryNO == msg.ClockfactoryNO))
                            {
                            }
                            else
                            {
                                ListTmpPass.Add(msg);
                            }
                        }
                        else if (msg.Passcodestatus == TmpPasswordStatus.Del)
                        {
                            // Delete matches on calrebexNO, ServerNO and ClockfactoryNO only, not
                            // Passcode, and removes just the first match. When nothing matches,
                            // deles stays null and nothing is removed.
                            TmpPassword deles = null;
                            foreach (TmpPassword item in ListTmpPass)
                            {
                                if (item.calrebexNO == msg.calrebexNO && item.ServerNO == msg.ServerNO && item.ClockfactoryNO == msg.ClockfactoryNO)
                                {
                                    deles = item;
                                    break;
                                }
                            }
                            // Remove(null) returns false and leaves the list unchanged when no row
                            // matched.
                            ListTmpPass.Remove(deles);
                        }

                        else if (msg.Passcodestatus == TmpPasswordStatus.Freeze)
                        {

                        }
                        else if (msg.Passcodestatus == TmpPasswordStatus.Modify)
                        {
                            // Modify matches on calrebexNO alone and overwrites every matching entry
                            // in place, even entries whose ServerNO or lock ID differ.
                            // Passcodestatus is left as it was.
                            foreach (TmpPassword item in ListTmpPass)
                            {
                                // A Modify report for a calrebexNO with no row adds nothing; only
                                // existing rows are updated.
                                if (item.calrebexNO == msg.calrebexNO)
                                {
                                    item.ClockfactoryNO = msg.ClockfactoryNO;
                                    item.Isdisposable = msg.Isdisposable;
                                    item.Passcode = msg.Passcode;
                                    item.ServerNO = msg.ServerNO;
                                    item.Startingtime = msg.Startingtime;
                                    item.Terminaltime = msg.Terminaltime;
                                }
                            }
                        }
                        else if (msg.Passcodestatus == TmpPasswordStatus.UnFreeze)
                        {

                        }
                    }, null);
                });

        }

        /// <summary>
        /// 关闭监听的串口发送关闭信号
        /// </summary>
        /// <param name="names">监听的串口</param>
        private void CloseSerialPort(List<string> names)
        {
            // Nothing is closed until OpenPortSever has stored a model that names a port.
            if (serialPortModel == null || serialPortModel.ComPortName == null
                || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }

            // Only the port this view listens on matters; for example, with COM3 stored, a list of
            // COM4 and COM5 does nothing.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                // Closes the port through the BLL for the ZigBee tool type, then resets the
                // session with Stop.
                zigbeeCloudDoorClockBll.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                Stop();
            }
        }

        #region 命令

        /// <summary>
        /// 开始命令
        /// </summary>
        public RelayCommand StartCommand { get => _startCommand ?? new RelayCommand(Start); set => _startCommand = value; }

        /// <summary>
        /// 浏览命令
        /// </summary>
        public RelayCommand BrowseCommand { get => _browseCommand ?? new RelayCommand(Browse); set => _browseCommand = value; }

        /// <summary>
        /// 创建动态密码
        /// </summary>
        public RelayCommand CreatedynamicPasswordCommand { get => _createdynamicPasswordCommand ?? new RelayCommand(CreatedynamicPassword); set => _createdynamicPasswordCommand = value; }

        /// <summary>
        /// 发送网络状态指示命令
        /// </summary>
        public RelayCommand ZigBeeStatusCommand { get => _zigBeeStatusCommand ?? new RelayCommand(ZigBeeStatus); set => _zigBeeStatusCommand = value; }

        /// <summary>
        /// 动态密码开锁
        /// </summary>
        public RelayCommand DynamicPasswordUnlockCommand { get => _dynamicPasswordUnlockCommand ?? new RelayCommand(DynamicPasswordUnlock); set => _dynamicPasswordUnlockCommand = value; }

        /// <summary>
        /// 创建临时密码
        /// </summary>
        public RelayCommand CreatetmppasswordCommand { get => _createtmppasswordCommand ?? new RelayCommand(CreateTmpPassword); set => _createtmppasswordCommand = value; }

        /// <summary>
        /// 修改临时密码
        /// </summary>
        public RelayCommand ChangetmppasswordCommand { get => _changetmppasswordCommand ?? new RelayCommand(ChangeTmpPassword); set => _changetmppasswordCommand = value; }

        /// <summary>
        /// 删除临时密码
        /// </summary>
        public RelayCommand DeltmppasswordCommand { get => _deltmppasswordCommand ?? new RelayCommand(DelTmpPassword); set => _deltmppasswordCommand = value; }

        /// <summary>
        /// 冻结临时密码
        /// </summary>
        public RelayCommand FreezetmppasswordCommand { get => _freezetmppasswordCommand ?? new RelayCommand(FreezeTmpPassword); set => _freezetmppasswordCommand = value; }

        /// <summary>
        /// 解冻临时密码
        /// </summary>
        public RelayCommand UnfreezetmppasswordCommand { get => _unfreezetmppasswordCommand ?? new RelayCommand(UnFreezeTmpPassword); set => _unfreezetmppasswordCommand = value; }

        /// <summary>
        /// 远程密码开锁
        /// </summary>
        public RelayCommand RemotePasswordUnlockCommand { get => _remotePasswordUnlockCommand ?? new RelayCommand(RemotePasswordUnlock); set => _remotePasswordUnlockCommand = value; }

        /// <summary>
        /// 远程免密开锁
        /// </summary>
        public RelayCommand RemoteNoPasswordUnlockCommand { get => _remoteNoPasswordUnlockCommand ?? new RelayCommand(RemoteNoPasswordUnlock); set => _remoteNoPasswordUnlockCommand = value; }

        /// <summary>
        /// OTA升级
        /// </summary>
        public RelayCommand OTAUpdatenotification
        {
            get
            { return _otaUpdatenotification ?? new RelayCommand(NotifyOTAUpdate); }
            set { _otaUpdatenotification = value; }
        }

        /// <summary>
        /// 升级程序文件导入
        /// </summary>
        public RelayCommand ImportOtaBinCommand
        {
            get
            { return _importOtaBinCommand ?? new RelayCommand(ImportOtaBin); }
            set { _importOtaBinCommand = value; }
        }

        /// <summary>
        /// 发送开始命令
        /// </summary>
        private void Start()
        {
            //成功打开开始按钮
            if (isStart)
            {
                // The same command both starts and stops, based on isStart.
                Stop();
            }//结束
            else  //创建
            {
                // Refuses to start until the stored port is open, and shows the OpenPort message.
                if (serialPortModel.comPortstate == false)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(),
                        MessengerCmd.SendCommonMessageShow);
                    return;
                }

                // The BLL is started before the UI state flips, and BeginDataInteraction runs only
                // after isStart and isStopSend have been set.
                zigbeeCloudDoorClockBll.Start();
                ZigMcuModel.MainBtnName = "Stop";
                isStart = true;
                ZigMcuModel.IsCanFunc = true;
                isStopSend = false;
                zigbeeCloudDoorClockBll.BeginDataInteraction();
            }
        }

        /// <summary>
        /// 结束窗口操作
        /// </summary>
        private void Stop()
        {
            // The BLL is stopped first, then the button text and function flags go back to the
            // not-started state.
            zigbeeCloudDoorClockBll.Stop();
            ZigMcuModel.MainBtnName = "Start";
            isStart = false;
            ZigMcuModel.IsCanFunc = false;
            //发送关闭指令
            isStopSend = true;
        }

        /// <summary>
        /// 浏览命令
        /// </summary>
        private void Browse()
        {
            // A cancelled dialog returns an empty path and leaves the current data point
            // unchanged.
            string dataPointPath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(dataPointPath))
            {
                return;
            }

            // The path is shown before parsing and cleared again if parsing fails or the product
            // key is missing.
            ZigMcuModel.DataPointPath = dataPointPath;
            try
            {
                // Any failure to deserialize the file is logged, the SchemaWn message is shown,
                // and the data point is discarded.
                dataPoint = Function.JsonDiserialData<DpModel>(dataPointPath);
            }
            catch (Exception e)
            {
                ZigMcuModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(e.Message);
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file that parses but has no Pro_Key is refused, because Pro_Key becomes the Pid
            // that gates Start.
            if (string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                ZigMcuModel.DataPointPath = null;
                return;
            }

            //添加p
            ZigMcuModel.Pid = dataPoint.Pro_Key;
            //数据点信息传递到BLL层
            zigbeeCloudDoorClockBll.DataPointInfo = dataPoint;
            // Start is enabled only if a port is already open; a null model counts as closed.
            ZigMcuModel.IsCanStart = serialPortModel?.comPortstate ?? false;
            // Other listeners receive the accepted data point only after the BLL already holds it.
            Messenger.Default.Send(dataPoint, "ZigbeeCloudDoorClockDataPoint");
        }

        /// <summary>
        /// 创建动态密码
        /// </summary>
        private void CreatedynamicPassword()
        {
            // Builds an eight-digit string of random digits from a cryptographic generator, one
            // byte per digit.
            string strdynpass = "";
            // 实例化
            using (RandomNumberGenerator rnd = RandomNumberGenerator.Create())
            {
                // One byte is drawn at a time and turned into a single digit.
                byte[] buffer = new byte[1];
                // 生成8个0-9的随机数
                for (int i = 0; i < 8; i++)
                {
                    // Bytes of 250 and above are drawn again, so 0 to 249 remain and each digit
                    // maps from exactly 25 of those values with no bias. For example, 137 gives 7
                    // and 252 is redrawn.
                    do
                    {
                        rnd.GetBytes(buffer);
                    } while (buffer[0] >= 250);
                    // Concatenating an int to a string adds its decimal digit, so eight passes
                    // give eight characters, which may start with zero.
                    strdynpass += buffer[0] % 10;
                }
            }
            // The same digits are both shown and stored globally; the timestamp goes into the
            // label only.
            Lbldynamicpassword = strdynpass + "   " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            //为开锁，创建动态密码，存储到全局变量中
            SingletonInfo.GetInstance().CloudDynamicPassword = strdynpass;
        }

        /// <summary>
        /// 发送网络状态指示命令
        /// </summary>
        private void ZigBeeStatus()
        {
            // Sends the selected entry's Key, 0 to 9, as the network status indicator.
            zigbeeCloudDoorClockBll.ZigbeeStatus(CombboxItemNetState.Key);
        }

        /// <summary>
        /// 动态密码开锁
        /// </summary>
        private void DynamicPasswordUnlock()
        {
            // Collects the admin passwords whose boxes are checked. For example, boxes 1 and 3
            // checked give the list InputAdminPass1, InputAdminPass3.
            List<String> pincodes = new List<string>();
            if (IsSingleRadioCheck1)
            {
                pincodes.Add(InputAdminPass1);
            }
            if (IsSingleRadioCheck2)
            {
                pincodes.Add(InputAdminPass2);
            }
            if (IsSingleRadioCheck3)
            {
                pincodes.Add(InputAdminPass3);
            }

            string dynamicpasswordstr = InputDynamicPassword;

            // An empty dynamic password shows the Message15 box and sends nothing, whatever admin
            // passwords are selected.
            if (!string.IsNullOrEmpty(dynamicpasswordstr))
            {
                zigbeeCloudDoorClockBll.DynamicPasswordUnlock(dynamicpasswordstr, pincodes);
            }
            else
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message15"].ToString());
            }
        }

        /// <summary>
        /// 创建临时密码
        /// </summary>
        private void CreateTmpPassword()
        {
            // The row is added locally before the BLL sends it, so it appears even if the device
            // never reports it back. A later Add report with the same four keys is then skipped
            // as a duplicate.
            TmpPassword tmppwd = new TmpPassword();
            // Counters are read and then incremented. On the first call after Init, calrebexNO and
            // ID are both "0", and both counters become 1.
            tmppwd.calrebexNO = _tmppasswordTuyaNo.ToString();
            _tmppasswordTuyaNo++;
            // Every locally created password uses ServerNO "1"; delete and add reports match on
            // this value.
            tmppwd.ServerNO = "1";
            tmppwd.ClockfactoryNO = InputFactoryNo;
            tmppwd.Startingtime = BeginTime;
            tmppwd.Terminaltime = EndTime;
            // Disposable.Disposable gives true; any other enum value gives false.
            tmppwd.Isdisposable = Disposable.Equals(Isdisposable.Disposable) ? true : false;
            tmppwd.Passcode = InputTmpPassword;
            tmppwd.ID = _tmppasswordCount.ToString();
            _tmppasswordCount++;
            // Passcode and lock ID are not validated, so empty values are added and sent as they
            // are.
            ListTmpPass.Add(tmppwd);
            zigbeeCloudDoorClockBll.CreateTmpPassword(tmppwd);
        }

        /// <summary>
        /// 修改临时密码
        /// </summary>
        private void ChangeTmpPassword()
        {
            // The catch only rethrows, so failures in the BLL call reach the command caller
            // unchanged.
            try
            {
                // Matching is by ID. When no row has the selected ID, orgpassword stays an empty
                // new object, so its empty calrebexNO and ServerNO are copied and the Remove below
                // removes nothing.
                TmpPassword modifpassword = new TmpPassword(); TmpPassword orgpassword = new TmpPassword();
                foreach (TmpPassword item in ListTmpPass)
                {
                    if (item.ID == Selectedtmppass.ID)
                    {
                        orgpassword = item; break;
                    }
                }
                // Keeping the original calrebexNO and ServerNO means the change refers to the same
                // device slot; only the user-editable fields come from the inputs.
                modifpassword.calrebexNO = orgpassword.calrebexNO;
                modifpassword.ServerNO = orgpassword.ServerNO;
                // The ID comes from the selection, so the replacement row keeps the ID that later
                // changes match on.
                modifpassword.ID = Selectedtmppass.ID;
                modifpassword.ClockfactoryNO = InputFactoryNo;
                modifpassword.Startingtime = BeginTime;
                modifpassword.Terminaltime = EndTime;
                modifpassword.Isdisposable = Disposable.Equals(Isdisposable.Disposable) ? true : false;
                modifpassword.Passcode = InputTmpPassword;
                // The BLL is sent the change before the list is updated; if the call throws, the
                // list is left as it was.
                zigbeeCloudDoorClockBll.ChangeTmpPassword(modifpassword);
                // The new row is appended, so a changed password moves to the end of the list.
                ListTmpPass.Remove(orgpassword);
                ListTmpPass.Add(modifpassword);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 删除临时密码
        /// </summary>
        private void DelTmpPassword()
        {
            // The selected row is sent, then the same instance is removed; if it is the empty
            // object from Init, Remove finds nothing.
            TmpPassword delpassword = Selectedtmppass;
            zigbeeCloudDoorClockBll.DelTmpPassword(delpassword);
            // Removing locally does not depend on a delete report coming back; a later Del report
            // with the same keys matches nothing and removes nothing.
            ListTmpPass.Remove(delpassword);
        }

        /// <summary>
        /// 冻结临时密码
        /// </summary>
        private void FreezeTmpPassword()
        {
            // The BLL receives the selected row itself, while the copy, the only object carrying
            // status Freeze, replaces that row at the end of the list.
            TmpPassword selectfreezepassword = Selectedtmppass;
            // A new object is used rather than setting the status on the selected row.
            TmpPassword freezepassword = new TmpPassword();
            freezepassword.ClockfactoryNO = selectfreezepassword.ClockfactoryNO;
            freezepassword.ID = selectfreezepassword.ID;
            freezepassword.Isdisposable = selectfreezepassword.Isdisposable;
            freezepassword.Passcode = selectfreezepassword.Passcode;
            freezepassword.Passcodestatus = TmpPasswordStatus.Freeze;
            freezepassword.ServerNO = selectfreezepassword.ServerNO;
            freezepassword.Startingtime = selectfreezepassword.Startingtime;
            freezepassword.Terminaltime = selectfreezepassword.Terminaltime;
            freezepassword.calrebexNO = selectfreezepassword.calrebexNO;
            // The call is made with the selected row, whose Passcodestatus this method does not
            // set.
            zigbeeCloudDoorClockBll.FreezeTmpPassword(selectfreezepassword);
            ListTmpPass.Remove(selectfreezepassword);
            // Freeze reports in ReportTempPwd do nothing, so the list shows the frozen status only
            // because of this local replacement.
            ListTmpPass.Add(freezepassword);
        }

        /// <summary>
        /// 解冻临时密码
        /// </summary>
        private void UnFreezeTmpPassword()
        {
            // Works like FreezeTmpPassword: the BLL gets the selected row, and a copy with status
            // UnFreeze takes its place.
            TmpPassword selectpassword = Selectedtmppass;

            TmpPassword unfreezepassword = new TmpPassword();
            unfreezepassword.ClockfactoryNO = selectpassword.ClockfactoryNO;
            unfreezepassword.ID = selectpassword.ID;
            unfreezepassword.Isdisposable = selectpassword.Isdisposable;
            unfreezepassword.Passcode = selectpassword.Passcode;
            unfreezepassword.Passcodestatus = TmpPasswordStatus.UnFreeze;
            unfreezepassword.ServerNO = selectpassword.ServerNO;
            unfreezepassword.Startingtime = selectpassword.Startingtime;
            unfreezepassword.Terminaltime = selectpassword.Terminaltime;
            unfreezepassword.calrebexNO = selectpassword.calrebexNO;

            // The selected row is passed as is; only the copy carries the UnFreeze status.
            zigbeeCloudDoorClockBll.UnFreezeTmpPassword(selectpassword);
            ListTmpPass.Remove(selectpassword);
            // The replacement goes to the end of the list, as with freeze and change.
            ListTmpPass.Add(unfreezepassword);
        }

        /// <summary>
        /// 远程密码开锁
        /// </summary>
        private void RemotePasswordUnlock()
        {
            // An empty remote password shows the same Message15 box as the dynamic unlock, and
            // nothing is sent.
            string remoteunlockpassstr = InputRemotePassword;
            if (!string.IsNullOrEmpty(remoteunlockpassstr))
            {
                zigbeeCloudDoorClockBll.RemotePasswordUnlock(remoteunlockpassstr);
            }
            else
            {
                MessageBox.Show(SingletonInfo.GetInstance().globalresdic["Message15"].ToString());
            }

        }

        /// <summary>
        /// 远程免密开锁
        /// </summary>
        private void RemoteNoPasswordUnlock()
        {
            // No input is needed; the BLL is called directly.
            zigbeeCloudDoorClockBll.RemoteNoPasswordUnlock();
        }

        /// <summary>
        /// 设备升级
        /// </summary>
        private void NotifyOTAUpdate()
        {
            // Checks run in order, and the first failure shows its message and returns: product
            // id, version text, version format, version ceiling, then the loaded file.
            if (string.IsNullOrEmpty(InputOTAPid))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }
            else
            {
                // Only the length is checked; for example, seven or nine characters are refused.
                if (InputOTAPid.Length != 8)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["PidLentNot8"].ToString(),
                        MessengerCmd.SendCommonMessageShow);
                    return;
                }
            }

            // An empty version is refused before it is split or parsed.
            if (string.IsNullOrEmpty(InputFireVer))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The split ensures exactly three parts, since Version.TryParse would also accept two
            // or four. For example, "3.3" fails the count, and "3.a.1" passes the count but fails
            // to parse.
            string[] strFireVer = InputFireVer.Split('.');
            if (strFireVer.Length != 3 || !Version.TryParse(InputFireVer, out Version soft_version))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["UpgradeVerErr"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // Version compares each part as a number, so "3.10.0" is above 3.3.15 and refused,
            // while "3.3.15" itself is accepted.
            if (soft_version > new Version("3.3.15"))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["VerOut"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The bytes come from ImportOtaBin, which clears them before each import, so a failed
            // import also blocks sending here.
            if (zigbeeCloudDoorClockBll.OtaBinByte == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The BLL receives the product id and the version text as typed, not the parsed
            // Version.
            zigbeeCloudDoorClockBll.OTAUpdatenotification(InputOTAPid, InputFireVer);
        }

        /// <summary>
        /// 升级程序文件
        /// </summary>
        private void ImportOtaBin()
        {
            // A cancelled dialog leaves the previous file and bytes in place, because nothing has
            // been cleared yet.
            string pid = FileHelp.BrowseFilePath();
            if (string.IsNullOrEmpty(pid))
            {
                return;
            }

            // Clearing before reading means any rejection below leaves no file loaded, rather than
            // the previous one.
            zigbeeCloudDoorClockBll.OtaBinByte = null;
            OtaBinFile = "";

            // A null or empty result is refused with the FileNull message.
            byte[] bFileContent = FileHelp.GetBinContent(pid);
            if (bFileContent == null || bFileContent.Length == 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["FileNull"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The limit is 64 * 1024 = 65536 bytes; a file of exactly 65536 bytes is accepted.
            if (bFileContent.Length > 64 * 1024)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Exceed64K"].ToString(),
                    MessengerCmd.SendCommonMessageShow);
                return;
            }

            // The path and bytes are set together, only after every check has passed.
            OtaBinFile = pid;
            zigbeeCloudDoorClockBll.OtaBinByte = bFileContent;
        }

        #endregion 命令

        #region 私有字段

        /// <summary>
        /// Backing fields for the input properties above; each one is raised through
        /// RaisePropertyChanged in its setter.
        /// </summary>
        private string _inputFactoryNo;
        private string _inputTmpPassword;
        private string _inputRemotePassword;
        private string _inputDynamicPassword;
        private string _inputAdminPass1;
        private string _inputAdminPass2;
        private string _inputAdminPass3;
        private string _lbldynamicpassword;
        /// <summary>
        /// Source of TmpPassword.ID, which ChangeTmpPassword matches rows on. It is reset only in
        /// Init, so an ID is not reused after a delete.
        /// </summary>
        private int _tmppasswordCount;//临时密码计数
        /// <summary>
        /// Source of TmpPassword.calrebexNO, the key that Modify reports match on.
        /// </summary>
        private int _tmppasswordTuyaNo;//临时密码计数
        /// <summary>
        /// Null until the user picks an entry; ZigBeeStatus reads its Key.
        /// </summary>
        private ComboboxInfoModel m_combboxItemNetState;
        private DateTime _beginTime;
        private DateTime _endTime;
        private bool _isSingleRadioCheck1;
        private bool _isSingleRadioCheck2;
        /// <summary>
        /// Converted to TmpPassword.Isdisposable when a password is built, and set back from it
        /// when a selected password is shown.
        /// </summary>
        private Isdisposable _disposable;
        private bool _isSingleRadioCheck3;
        private string _inputOTAPid;
        private string _inputFireVer;
        private string _otaBinFile;

        #region 命令



        /// <summary>
        /// 开始命令
        /// </summary>
        private RelayCommand _startCommand;
        /// <summary>
        /// 浏览命令
        /// </summary>
        private RelayCommand _browseCommand;
        /// <summary>
        /// 创建动态密码
        /// </summary>
        private RelayCommand _createdynamicPasswordCommand;
        /// <summary>
        /// 发送网络状态指示命令
        /// </summary>
        private RelayCommand _zigBeeStatusCommand;
        /// <summary>
        /// 动态密码开锁
        /// </summary>
        private RelayCommand _dynamicPasswordUnlockCommand;
        /// <summary>
        ///创建临时密码
        /// </summary>
        private RelayCommand _createtmppasswordCommand;
        /// <summary>
        ///修改临时密码
        /// </summary>
        private RelayCommand _changetmppasswordCommand;
        /// <summary>
        ///删除临时密码
        /// </summary>
        private RelayCommand _deltmppasswordCommand;
        /// <summary>
        ///冻结临时密码
        /// </summary>
        private RelayCommand _freezetmppasswordCommand;
        /// <summary>
        ///解冻临时密码
        /// </summary>
        private RelayCommand _unfreezetmppasswordCommand;
        /// <summary>
        ///远程密码开锁
        /// </summary>
        private RelayCommand _remotePasswordUnlockCommand;
        /// <summary>
        ///远程免密开锁
        /// </summary>
        private RelayCommand _remoteNoPasswordUnlockCommand;
        /// <summary>
        /// OTA升级
        /// </summary>
        private RelayCommand _otaUpdatenotification;
        /// <summary>
        /// 升级程序文件导入
        /// </summary>
        private RelayCommand _importOtaBinCommand;

        #endregion 命令

        #endregion 私有字段
    }
}
