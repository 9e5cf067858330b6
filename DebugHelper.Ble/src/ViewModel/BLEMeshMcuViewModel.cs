/*
 * Connects the BLE mesh MCU screen to a BLEMeshMcuBLL that shares the screen's BLEMeshMcuModel.
 * Register subscribes through the MvvmLight Messenger to port, settings, DP report, hex send, DP
 * exception and port-change messages, and each handler passes data on to the BLL or the port
 * server. Browse loads a schema, sets the Pid and sends the schema to both the data-point and
 * DP-exception views. Start then needs an open port and enables the function controls until Stop
 * or a closed port clears them.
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
    /// BLE MESH mcu方案
    /// </summary>
    public class BLEMeshMcuViewModel : BLEBaseViewModel
    {
        private BLEMeshMcuModel _dataModel;

        private RelayCommand _startCommand;

        private RelayCommand _browseCommand;

        /// <summary>
        /// 模组重置
        /// </summary>
        private RelayCommand _resetCommand;

        /// <summary>
        /// 数据模型
        /// </summary>
        public BLEMeshMcuModel DataModel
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
        private BLEMeshMcuBLL dataBLL = new BLEMeshMcuBLL();

        /// <summary>
        /// 初始化
        /// </summary>
        public BLEMeshMcuViewModel()
        {
            DataModel = new BLEMeshMcuModel();
            DataModel.ProVer = "1.0.0";
            DataModel.Version = "0";
            dataBLL.DataModel = DataModel;
            // Unlike the cloud screen, the model itself is passed to the base InitDataSet.
            InitDataSet(DataModel);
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
                // The test panel is shown only when the settings mark the test function as
                // Enable.
                DataModel.IsShowTest = (sendDataSetModel.TestFuncStatus == EnabledState.Enable);
            });
            // Only DP reports sent under this screen's DataPointName plus "ReportCmd" token arrive
            // here.
            Messenger.Default.Register<ObservableCollection<DPCmdInfo>>(this, DataPointName + "ReportCmd", (msg) =>
            {
                ReportNormalInfo(msg);
            });
            // Hex commands arrive as a list of byte arrays under the HexSendName token.
            Messenger.Default.Register<List<byte[]>>(this, HexSendName, (msg) =>
            {
                SendHexCmd(msg);
            });

            // Start and stop requests for DP exception tests share the DpExceptionName prefix,
            // with the command name appended to tell them apart.
            Messenger.Default.Register<List<string>>(this, DpExceptionName + MessengerCmd.SendDpException, (msg) =>
            {
                SendDpExceptionCmd(msg);
            });
            Messenger.Default.Register<bool>(this, DpExceptionName + MessengerCmd.StopSendDpException, (msg) =>
            {
                StopSendDpExceptionCmd(msg);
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
            // replaces the previous one for Start and CloseSerialPort.
            serialPortModel = msg;
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            dataBLL.SerialPortName = serialPortModel.ComPortName.Text;
            if (serialPortModel.comPortstate)
            {
                // BaudRate must be decimal text such as "115200"; int.Parse throws on anything
                // else. An open connection is reused without restarting it.
                dataBLL.PortSever = Function.Connect<BLESever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                if (!dataBLL.PortSever.ConnectEntity.IsOpen)
                {
                    dataBLL.PortSever.Start();
                    CommonPara.SetCommunicationServer(dataBLL.PortSever);
                }
                // Start becomes available only when a schema has supplied a Pid; Browse sets the
                // same flag from the port state.
                DataModel.IsCanStart = string.IsNullOrEmpty(DataModel.Pid) ? false : true;
            }
            else
            {
                // Port reported closed: the server is stopped if still open, and a running session
                // is reset as in Stop, without calling dataBLL.Stop.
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
        /// 上报普通指令
        /// </summary>
        /// <param name="dpInfo">dp数据</param>
        private void ReportNormalInfo(ObservableCollection<DPCmdInfo> dpInfo)
        {
            // Reports are dropped while the port is closed; otherwise the base ReportDpInfo sends
            // a copied list through dataBLL.ReportCmd.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            ReportDpInfo(dpInfo.Cast<DPCmdInfo>().ToList(), dataBLL.ReportCmd);
        }
        /// <summary>
        /// 发送Hex指令
        /// </summary>
        /// <param name="msg">发送指令</param>
        private void SendHexCmd(List<byte[]> msg)
        {
            // Hex frames go out only on an open port, through the port server's SendData directly,
            // not through a BLL method.
            if (!dataBLL.PortSever.ConnectEntity.IsOpen)
            {
                return;
            }
            SendHexCmdInfo(msg, dataBLL.PortSever.SendData);
        }
        /// <summary>
        /// 发送dp异常测试指令
        /// </summary>
        /// <param name="list">发送指令</param>
        private void SendDpExceptionCmd(List<string> list)
        {
            // Hands the port server's SendData to the base overload as the sending function.
            SendDpExceptionCmd(list, dataBLL.PortSever.SendData);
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
            // Only when this screen's port is among the changed names, for example COM3 in a list
            // of COM3 and COM5, is it closed and the session stopped.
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
            // With no command stored through the setter, each read returns a new RelayCommand;
            // Browse and Reset follow the same pattern.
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
        /// 模组重置
        /// </summary>
        public RelayCommand ResetCommand
        {
            get { return _resetCommand ?? new RelayCommand(ResetModule); }
            set { _resetCommand = value; }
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
                // The frame pattern and message target are set before dataBLL.Start, so the BLL
                // starts with them in place.
                dataBLL.SetFramePattern(DataModel.Version);
                dataBLL.PortSever.SendMessageId = ToMainShowMsgUCId;
                dataBLL.Start();
                DataModel.MainBtnName = "Stop";
                isStart = true;
                // Unlike the cloud screen, starting enables the function controls; Stop or a
                // closed port disables them again.
                DataModel.IsCanFunc = true;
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
            dataBLL?.Stop();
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
            // stays only for a usable schema.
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
            DataModel.Pid = dataPoint.Pro_Key;
            Messenger.Default.Send(dataPoint, DataPointName);
            // The DP exception view receives the same schema object under its own token, after the
            // data-point view.
            Messenger.Default.Send(dataPoint, DpExceptionName);
            if (dataBLL != null)
            {
                dataBLL.DataPointInfo = dataPoint;
            }
            // Start is enabled only if the port is already open; with no port model yet this
            // yields false.
            DataModel.IsCanStart = serialPortModel?.comPortstate ?? false;
        }
        /// <summary>
        /// 重置模组
        /// </summary>
        private void ResetModule()
        {
            // Forwards to the BLL, which performs the module reset.
            dataBLL?.ResetModule();
        }
    }
}
