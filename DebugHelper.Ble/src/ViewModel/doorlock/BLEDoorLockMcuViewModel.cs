/*
 * Ties the MCU-side door lock page to its BLL and serial server. After the view code sets the
 * panel id and control names and calls Register, Messenger handlers route each kind of request.
 * Serial port requests go to a BLEDoorLockMCUSever obtained through Function.Connect, and DP and
 * hex panel requests become reports and raw sends. Module notices either update the model or go
 * back to the module as reports. Start copies the product settings from the model into the BLL, so
 * later edits on the page take effect only at the next Start.
 */
using DebugHelper.Ble.BLL;
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DebugHelper.Ble.ViewModel.doorlock
{
    /// <summary>
    /// BLE门锁 MCU方案：工具扮演门锁MCU，应答串口上的蓝牙模组
    /// </summary>
    public class BLEDoorLockMcuViewModel : BLEBaseViewModel
    {
        private BLEDoorLockMCUModel _dataModel;

        /// <summary>
        /// 数据模型
        /// </summary>
        public BLEDoorLockMCUModel DataModel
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
        private BLEDoorLockMCUBLL dataBLL = new BLEDoorLockMCUBLL();

        /// <summary>
        /// Turns DP payloads from the module into display text and builds report values for
        /// obj-type DPs from the loaded DP file.
        /// </summary>
        private DataPointBLL dataPointBLL = new DataPointBLL();

        public BLEDoorLockMcuViewModel()
        {
            DataModel = new BLEDoorLockMCUModel();
            // This default version is shown on the page and is handed to the BLL at Start unless
            // the user changes it.
            DataModel.ProVer = "1.0.0";
            InitDataSet(DataModel);
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        public void Register()
        {
            // The tokens below come from the names set by the view code, so those names must be
            // assigned before Register runs.
            dataBLL.ShowMessageId = ToMainShowMsgUCId;
            Messenger.Default.Register<SerialPortModel>(this, SerialPortName, (msg) =>
            {
                OpenPortSever(msg);
            });
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                sendDataSetModel = Function.Clone(msg);
            });
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });
            // Record reports arrive with a time type and a data type string, and both are passed
            // through to the BLL's ReportCmd.
            Messenger.Default.Register<ReportDpInfo<BleDoorLockDpTimeType>>(this, DataPointName + "ReportExCmd", (msg) =>
            {
                ReportRecordInfo(msg);
            });
            Messenger.Default.Register<List<byte[]>>(this, HexSendName, (msg) =>
            {
                SendHexCmd(msg);
            });
            // 模组通知的工作状态
            Messenger.Default.Register<string>(this, "BLEDoorLockMcuShowWorkStatus", (msg) =>
            {
                DataModel.ModuleWorkStatus = msg;
            });
            // 模组下发的DP：在显示前给出解析文本
            Messenger.Default.Register<byte[]>(this, "BLEDoorLockMcuDPUnpack", (msg) =>
            {
                // The isLegal result is ignored: the text returned by GetDpShowText is shown
                // whether or not the payload matched the DP file.
                bool isLegal = false;
                dataBLL.ShowIssuanceDetail(dataPointBLL.GetDpShowText(msg, dataPoint, ref isLegal));
            });
            // 模组下发的DP：执行后原样上报状态
            Messenger.Default.Register<byte[]>(this, "BLEDoorLockMcuDPUnpackReport", (msg) =>
            {
                // The received DP bytes are echoed unchanged as a normal report, with time type 0
                // and an empty data type.
                dataBLL.ReportCmd(msg, DpDataType.Normal, 0, "");
            });
            // 模组查询状态：上报所有非只下发的obj型DP
            Messenger.Default.Register<string>(this, "BLEDoorLockMcuReportObjDP", (msg) =>
            {
                // The message text is not used.
                ReportObjDp();
            });
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            });
        }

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
                // Reuses a BLEDoorLockMCUSever already registered for this port, or creates one.
                // The server is started and registered only when it is not already open, and a
                // non-numeric baud rate makes int.Parse throw.
                dataBLL.BLEMcuSever = Function.Connect<BLEDoorLockMCUSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.BLEMcuSever.ConnectEntity.IsOpen)
                {
                    dataBLL.BLEMcuSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.BLEMcuSever);
                }
                // Start is enabled only when a DP file has already set the Pid.
                DataModel.IsCanStart = !string.IsNullOrEmpty(DataModel.Pid);
            }
            else
            {
                if (dataBLL.BLEMcuSever.ConnectEntity.IsOpen)
                {
                    dataBLL.BLEMcuSever.Stop();
                }
                // If the port closes while running, the page state is reset as Stop does, but
                // dataBLL.Stop is not called.
                if (isStart)
                {
                    DataModel.MainBtnName = "Start";
                    isStart = false;
                    DataModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Reports are dropped without notice while the port is closed; the same check guards
            // record reports and hex sends.
            if (!dataBLL.BLEMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            ReportDpInfo(dpInfo.ToList(), dataBLL.ReportCmd);
        }

        private void ReportRecordInfo(ReportDpInfo<BleDoorLockDpTimeType> model)
        {
            if (!dataBLL.BLEMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // The enum time type goes to the BLL as its integer value.
            ReportDpInfo(model.DPCmdInfoList.ToList(), dataBLL.ReportCmd, (int)model.TimeType, model.DataType);
        }

        private void SendHexCmd(List<byte[]> msg)
        {
            if (!dataBLL.BLEMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // The inherited SendHexCmdInfo receives the server's SendData as the method that
            // writes to the port.
            SendHexCmdInfo(msg, dataBLL.BLEMcuSever.SendData);
        }

        private void ReportObjDp()
        {
            // Without a loaded DP file there is nothing to report.
            if (dataPoint?.Dp_Data == null)
            {
                return;
            }
            // Runs on the thread pool so the Messenger handler returns at once. The reports are
            // therefore made off the UI thread, one DP after another.
            Task.Run(() =>
            {
                // Only obj-type DPs whose mode is not CommonPara.DpOnlyDown ("wr") are reported; a
                // null value from GetObjDpValue skips that DP.
                dataPoint.Dp_Data.Where(p => p.Type == "obj" && p.Mode != CommonPara.DpOnlyDown).ToList().ForEach(p =>
                {
                    var val = dataPointBLL.GetObjDpValue(p);
                    if (val != null)
                    {
                        dataBLL.ReportCmd(val, DpDataType.Normal, 0, "");
                    }
                });
            });
        }

        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // Port names are matched exactly. On a match, the BLL closes the port and Stop resets
            // the page.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                dataBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Ble);
                Stop();
            }
        }

        private RelayCommand _startCommand;
        public RelayCommand StartCommand
        {
            // Each read creates a new RelayCommand unless one was assigned through the setter; the
            // commands below follow the same pattern.
            get { return _startCommand ?? new RelayCommand(Start); }
            set { _startCommand = value; }
        }

        private RelayCommand _browseCommand;
        public RelayCommand BrowseCommand
        {
            get { return _browseCommand ?? new RelayCommand(Browse); }
            set { _browseCommand = value; }
        }

        private RelayCommand _resetCommand;
        public RelayCommand ResetCommand
        {
            get { return _resetCommand ?? new RelayCommand(() => dataBLL.ResetModel()); }
            set { _resetCommand = value; }
        }

        private RelayCommand _unlockPasswordCommand;
        public RelayCommand UnlockPasswordCommand
        {
            // The password fields are read when the command runs, not when it is created.
            get { return _unlockPasswordCommand ?? new RelayCommand(() => dataBLL.unlockPassword(DataModel.openPassword)); }
            set { _unlockPasswordCommand = value; }
        }

        private RelayCommand _unlockDyPasswordCommand;
        public RelayCommand UnlockDyPasswordCommand
        {
            get { return _unlockDyPasswordCommand ?? new RelayCommand(() => dataBLL.unlockDyPassword(DataModel.openDyPassword)); }
            set { _unlockDyPasswordCommand = value; }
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
                // 应答模组时用到的产品信息与工作模式
                dataBLL.Pid = DataModel.Pid;
                dataBLL.ProVer = DataModel.ProVer;
                dataBLL.BleWorkModel = DataModel.WorkModel;
                // The pin numbers are cast to byte without a range check, so only the low eight
                // bits reach the BLL; for example, 260 becomes 4.
                dataBLL.GPIO_LED = (byte)DataModel.GPIO_LED;
                dataBLL.GPIO_Reset = (byte)DataModel.GPIO_Reset;
                // dataBLL.Start is called only after all five settings above have been copied.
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
            // Also called from CloseSerialPort after the BLL has closed the port.
            dataBLL.Stop();
            DataModel.MainBtnName = "Start";
            isStart = false;
            DataModel.IsCanFunc = false;
            isStopSend = true;
        }

        private void Browse()
        {
            var path = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            // The path is shown before parsing and is cleared again if the file fails to parse or
            // lacks Pro_Key.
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
            // Pro_Key becomes the Pid that Start hands to the BLL.
            DataModel.Pid = dataPoint.Pro_Key;
            Messenger.Default.Send(dataPoint, DataPointName);
            dataBLL.DataPointInfo = dataPoint;
            dataBLL.dpmodel = dataPoint;
            // Stays false until a serial port message has set serialPortModel with the port open.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
    }
}
