/*
 * Drives the ZigBee MCU debug page: it keeps a ZigbeeMcuModel bound to the view, forwards user
 * commands to a ZigbeeMcuBLL and reacts to messages from other view models. Register must run
 * before any messages arrive, because it wires serial-port info, data-point reports, hex sends, DP
 * exception commands and port changes to private handlers. OpenSever connects or closes the serial
 * server, and Browse loads a data-point JSON file whose Pro_Key becomes the Pid. Start needs an
 * open port and a numeric version before it starts the BLL.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DebugHelper.ZigBee.ViewModel
{
    public class ZigbeeMcuViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Created once in the constructor and used by every command and message handler.
        /// </summary>
        private readonly ZigbeeMcuBLL zigbeeMcuBll;
        private DpModel zigbeeDataPoint;
        private ZigbeeMcuModel _zigMcuModel;
        public ZigbeeMcuModel ZigMcuModel
        {
            get => _zigMcuModel;
            set
            {
                _zigMcuModel = value;
                RaisePropertyChanged(() => ZigMcuModel);
            }
        }

        public ZigbeeMcuViewModel()
        {
            zigbeeMcuBll = new ZigbeeMcuBLL();
            // These defaults show in the view before any file is loaded. Version "2" later becomes
            // the single version byte { 2 } in Start.
            ZigMcuModel = new ZigbeeMcuModel
            {
                ProVer = "2.0.0",
                Version = "2",
                PackageSize = 50,
                UpgradeVer = ""
            };
            zigbeeDataPoint = new DpModel();
            InitDataSet(ZigMcuModel);

            // The BLL gets the same model object, so it reads whatever values the user edits.
            zigbeeMcuBll.DataModel = ZigMcuModel;

        }

        public void Register()
        {
            // Gives the BLL and this view model the same message display id.
            zigbeeMcuBll.ShowMessageId = ToMainShowMsgUCId = "ZigbeeMcuShowMsg";

            Messenger.Default.Register<SerialPortModel>(this, "ZigbeeMcuSerialPorInfo", (msg) =>
            {
                OpenSever(msg);
            });

            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, "ZigbeeMcuDataPointReportCmd", (msg) =>
            {
                ReportDataPointInfo(msg);
            });
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                // The message is cloned so that later edits to the sender's object do not change
                // the settings held here. The test panel shows only when TestFuncStatus is Enable.
                sendDataSetModel = Function.Clone(msg);
                ZigMcuModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;

            });

            Messenger.Default.Register<List<byte[]>>(this, "ZigbeeMcuHexSend", (msg) =>
            {
                // Hex frames are dropped while the port is closed, not queued.
                if (!zigbeeMcuBll.zigbeeMcuSever.ConnectEntity.IsOpen)
                {
                    return;
                }
                SendHexCmdInfo(msg, zigbeeMcuBll.zigbeeMcuSever.SendData);
            });

            Messenger.Default.Register<List<string>>(this, string.Concat(DpExceptionName, MessengerCmd.SendDpException), (msg) =>
            {
                SendDpExceptionCmd(msg);
            });

            Messenger.Default.Register<bool>(this, string.Concat(DpExceptionName, MessengerCmd.StopSendDpException), (msg) =>
            {
                StopSendDpExceptionCmd(msg);
            });

            // names lists the serial ports that changed. CloseSerialPort acts only if the port in
            // use is among them.
            Messenger.Default.Register(this, MessengerCmd.SerialPortChange, (List<string> names) =>
            {
                CloseSerialPort(names);
            });
        }

        private void OpenSever(SerialPortModel info)
        {
            // The info is stored before the checks, so incomplete info still replaces the previous
            // port settings.
            serialPortModel = info;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            zigbeeMcuBll.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // Builds a server for the chosen port and a baud rate parsed as an integer. The
                // server is started and registered as the shared communication server only when it
                // is not already open.
                zigbeeMcuBll.zigbeeMcuSever = DebugHelper.Common.Help.Function.Connect<ZigbeeMcuSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!zigbeeMcuBll.zigbeeMcuSever.ConnectEntity.IsOpen)
                {
                    zigbeeMcuBll.zigbeeMcuSever.Start();
                    CommonPara.SetCommunicationServer(zigbeeMcuBll.zigbeeMcuSever);
                }
                // Start is offered only once a data-point file has supplied a Pid.
                ZigMcuModel.IsCanStart = !string.IsNullOrEmpty(ZigMcuModel.Pid);
            }
            else
            {
                if (zigbeeMcuBll.zigbeeMcuSever.ConnectEntity.IsOpen)
                {
                    zigbeeMcuBll.zigbeeMcuSever.Stop();
                }

                // Resets the same state as Stop does, but does not call the BLL's Stop.
                if (isStart)
                {
                    ZigMcuModel.MainBtnName = "Start";
                    isStart = false;
                    ZigMcuModel.IsCanFunc = false;
                    isStopSend = true;
                }
            }
        }

        private void ReportDataPointInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            if (!zigbeeMcuBll.zigbeeMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // Passes the BLL's ReportCmd as the send action, so reports go out through the BLL.
            ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), zigbeeMcuBll.ReportCmd);
        }

        private void SendDpExceptionCmd(List<string> list)
        {
            SendDpExceptionCmd(list, zigbeeMcuBll.zigbeeMcuSever.SendData);
        }

        private void CloseSerialPort(List<string> names)
        {
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text)) return;
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                zigbeeMcuBll.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.ZigBee);
                Stop();
            }
        }

        #region Command属性

        private RelayCommand _startCommand;
        private RelayCommand _configModularCommand;
        private RelayCommand _resetCommand;
        private RelayCommand _browseCommand;
        private RelayCommand _timeSynchronizationCommand;
        private RelayCommand _sceneWakeupCommand;
        private RelayCommand _functionTestCommand;

        public RelayCommand StartCommand
        {
            // If nothing was assigned through the setter, each read builds a new RelayCommand
            // bound to the handler.
            get => _startCommand ?? new RelayCommand(Start);
            set => _startCommand = value;
        }

        public RelayCommand ConfigModularCommand
        {
            get => _configModularCommand ?? new RelayCommand(ConfigModular);
            set => _configModularCommand = value;
        }

        public RelayCommand ResetCommand
        {
            get => _resetCommand ?? new RelayCommand(ResetModular);
            set => _resetCommand = value;
        }

        public RelayCommand BrowseCommand
        {
            get => _browseCommand ?? new RelayCommand(Browse);
            set => _browseCommand = value;
        }

        public RelayCommand TimeSynchronizationCommand
        {
            get => _timeSynchronizationCommand ?? new RelayCommand(TimeSynchronization);
            set => _timeSynchronizationCommand = value;
        }

        public RelayCommand SceneWakeupCommand
        {
            get => _sceneWakeupCommand ?? new RelayCommand(SceneWakeup);
            set => _sceneWakeupCommand = value;
        }

        public RelayCommand FunctionTestCommand
        {
            get => _functionTestCommand ?? new RelayCommand(FunctionTest);
            set => _functionTestCommand = value;
        }

        private void Start()
        {
            // One button both starts and stops: pressing it again while running calls Stop.
            if (isStart)
            {
                Stop();
                return;
            }

            // When the port is closed, this shows the OpenPort resource message instead of
            // starting.
            if (!serialPortModel.comPortstate)
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            zigbeeMcuBll.ProVer = ZigMcuModel.ProVer;
            zigbeeMcuBll.Pid = ZigMcuModel.Pid;
            // A non-numeric Version returns silently and nothing starts. The parsed value is cast
            // to one byte, so "2" gives { 2 }.
            if (!int.TryParse(ZigMcuModel.Version, out int version))
            {
                return;
            }
            zigbeeMcuBll.Ver = new byte[] { (byte)version };

            zigbeeMcuBll.Start();
            ZigMcuModel.MainBtnName = "Stop";
            isStart = true;
            ZigMcuModel.IsCanFunc = true;
            isStopSend = false;
        }

        /// <summary>
        /// Called from Start and from CloseSerialPort. It stops the BLL and puts the button and
        /// flags back to their idle values.
        /// </summary>
        private void Stop()
        {
            zigbeeMcuBll.Stop();
            ZigMcuModel.MainBtnName = "Start";
            isStart = false;
            ZigMcuModel.IsCanFunc = false;
            isStopSend = true;
        }

        private void ConfigModular()
        {
            zigbeeMcuBll.ConfigModular();
        }

        private void ResetModular()
        {
            zigbeeMcuBll.ResetModular();
        }

        private void Browse()
        {
            // An empty or null path returns with nothing changed.
            string filePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            ZigMcuModel.DataPointPath = filePath;
            try
            {
                dataPoint = Function.JsonDiserialData<DpModel>(filePath);
            }
            catch (Exception ex)
            {
                // If the file fails to parse, this clears both the path and the data point, logs
                // the error and shows the SchemaWn message.
                ZigMcuModel.DataPointPath = null;
                dataPoint = null;
                CommonPara.Log.Error(ex.Message);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["SchemaWn"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // A file that parses but has no Pro_Key is rejected the same way, with the ProKeyNull
            // message.
            if (dataPoint == null || string.IsNullOrEmpty(dataPoint.Pro_Key))
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<string>(SingletonInfo.GetInstance().globalresdic["ProKeyNull"].ToString(), MessengerCmd.SendCommonMessageShow);
                dataPoint = null;
                ZigMcuModel.DataPointPath = null;
                return;
            }
            ZigMcuModel.Pid = dataPoint.Pro_Key;
            // The loaded data point is sent under two tokens, ZigbeeMcuDataPoint and
            // DpExceptionName.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dataPoint, "ZigbeeMcuDataPoint");
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(dataPoint, DpExceptionName);

            zigbeeMcuBll.DataPointInfo = dataPoint;
            // Start is enabled only if a port is already open. With no port info it stays off.
            ZigMcuModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }

        /// <summary>
        /// This handler and the next two go straight to the BLL, with no check here that the port
        /// is open.
        /// </summary>
        private void TimeSynchronization()
        {
            zigbeeMcuBll.TimeSynchronization();
        }

        private void SceneWakeup()
        {
            zigbeeMcuBll.SceneWakeup();
        }

        private void FunctionTest()
        {
            zigbeeMcuBll.FunctionTest();
        }
        #endregion
    }
}
