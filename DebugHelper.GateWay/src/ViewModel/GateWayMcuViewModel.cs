/*
 * Runs the gateway MCU simulation screen. The constructor fills a GateWayMcuModel with defaults
 * and choice lists and gives that same object to a GateWayMcuBLL, which holds the serial server.
 * Register subscribes the Messenger handlers that open or close the port, forward hex and
 * DP-report sends, and apply results that arrive as "cmd,value" strings. Sub-devices are kept in
 * two parallel collections, subdevicesDPList and subdevicesSubidList, which the add, delete and
 * clear paths change together. After each such change, SetOtaSubIdList refreshes the OTA choice
 * and SendDpChangeInfo republishes the DP list. Start copies the UI settings into the BLL before
 * starting it, while Stop and port loss restore the idle button state.
 */
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.ViewModel;
using DebugHelper.GateWay.BLL;
using DebugHelper.GateWay.Model;
using DebugHelper.GateWay.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;

namespace DebugHelper.GateWay.ViewModel
{
    /// <summary>
    /// The shared state used here comes from BaseDataViewModel, since this class does not declare
    /// it: serialPortModel, isStart, isStopSend, sendDataSetModel, DataPointName, DpExceptionName
    /// and the send helpers such as SendHexCmdInfo and ReportDpInfo.
    /// </summary>
    public class GateWayMcuViewModel : BaseDataViewModel
    {
        /// <summary>
        /// Created once in the constructor; every port, query and device command below goes through
        /// this instance and its gatewayMcuSever.
        /// </summary>
        private readonly GateWayMcuBLL gatewayMcuBLL;

        private GateWayMcuModel _gatewayMcuModel;

        /// <summary>
        /// The setter raises PropertyChanged with the name taken from the expression, so bindings
        /// to the whole model refresh when a new model is assigned.
        /// </summary>
        public GateWayMcuModel gatewayMcuModel { get => _gatewayMcuModel; set { _gatewayMcuModel = value; RaisePropertyChanged(() => gatewayMcuModel); } }

        public GateWayMcuViewModel()
        {
            gatewayMcuBLL = new GateWayMcuBLL();
            // The lists are created before anything else because the message handlers call Find,
            // Add and Clear on them directly; a null list would throw there.
            _gatewayMcuModel = new GateWayMcuModel();
            _gatewayMcuModel.gatewayDPList = new List<DpModel>();
            _gatewayMcuModel.subdevicesDPList = new List<GateWaySubdevicesModel>();
            _gatewayMcuModel.subdevicesSubidList = new System.Collections.ObjectModel.ObservableCollection<string>();
            // These strings are defaults only; Start copies ProVer and ProVer_Upagde into the BLL,
            // and it parses Version as an integer.
            _gatewayMcuModel.ProVer = "1.0.0";
            _gatewayMcuModel.ProVer_Upagde = "1.0.1";
            _gatewayMcuModel.Version = "0";
            gatewayMcuModel.ControlIsEnable = true;
            // Start maps these three entries to the numbers 0, 1 and 2 in this same order.
            _gatewayMcuModel.gateWayNetConnectTypesList = new System.Collections.ObjectModel.ObservableCollection<NetConnectType>();
            _gatewayMcuModel.gateWayNetConnectTypesList.Add(NetConnectType.Default);
            _gatewayMcuModel.gateWayNetConnectTypesList.Add(NetConnectType.LowPower);
            _gatewayMcuModel.gateWayNetConnectTypesList.Add(NetConnectType.Special);
            _gatewayMcuModel.gateWayNetPackageSizeList = new System.Collections.ObjectModel.ObservableCollection<GetPackageSize>();
            _gatewayMcuModel.gateWayNetPackageSizeList.Add(GetPackageSize.Byte128);
            _gatewayMcuModel.gateWayNetPackageSizeList.Add(GetPackageSize.Byte256);
            _gatewayMcuModel.gateWayNetPackageSizeList.Add(GetPackageSize.Byte512);
            _gatewayMcuModel.gateWayNetPackageSizeList.Add(GetPackageSize.Byte1024);
            _gatewayMcuModel.gatewayProkeyList = new System.Collections.ObjectModel.ObservableCollection<string>();
            _gatewayMcuModel.SubDevNetInfoList = new System.Collections.ObjectModel.ObservableCollection<SubDevNetInfoModel>();
            // The BLL gets the same model object rather than a copy, so changes made by either
            // side show up in the bound view.
            gatewayMcuBLL.DataModel = gatewayMcuModel;

            // The Init helpers rebuild the selection lists from the model's current selections;
            // InitDataSet, from the base class, receives the now-filled model.
            InitMainUpgradeEveryLen();
            InitSubUpgradeEveryLen();
            InitSubDevType();
            InitDataSet(gatewayMcuModel);
        }

        /// <summary>
        /// 主设备升级每次发送的包大小
        /// </summary>
        private void InitMainUpgradeEveryLen()
        {
            // Re-running keeps the previously chosen size by key. The first run defaults to
            // Byte256, and the fallback index 1 needs at least two entries.
            var key = gatewayMcuModel.MainUpgradeEveryLen?.Key ?? GetPackageSize.Byte256;
            gatewayMcuModel.MainUpgradeEveryLenList = GetEveryPackageSizeList(true);
            gatewayMcuModel.MainUpgradeEveryLen = gatewayMcuModel.MainUpgradeEveryLenList.FirstOrDefault(p => p.Key == key) ?? gatewayMcuModel.MainUpgradeEveryLenList[1];
        }

        /// <summary>
        /// 子设备升级每次发送的包大小
        /// </summary>
        private void InitSubUpgradeEveryLen()
        {
            // Follows the same key-keeping rebuild as the main-device size: Byte256 on the first
            // run, and entry 1 as the fallback when the key is not found.
            var key = gatewayMcuModel.SubUpgradeEveryLen?.Key ?? GetPackageSize.Byte256;
            gatewayMcuModel.SubUpgradeEveryLenList = GetEveryPackageSizeList(true);
            gatewayMcuModel.SubUpgradeEveryLen = gatewayMcuModel.SubUpgradeEveryLenList.FirstOrDefault(p => p.Key == key) ?? gatewayMcuModel.SubUpgradeEveryLenList[1];
        }

        /// <summary>
        /// 子设备类型
        /// </summary>
        private void InitSubDevType()
        {
            // Re-running keeps the chosen type by key while the list is rebuilt. The first run
            // defaults to Other.
            var type = gatewayMcuModel.SubDevType?.Key ?? SubDevType.Other;
            gatewayMcuModel.SubDevTypeList = GetSubDevTypeList();
            // If the remembered type is missing, this falls back to the first entry, so
            // GetSubDevTypeList must return at least one item.
            gatewayMcuModel.SubDevType = gatewayMcuModel.SubDevTypeList.FirstOrDefault(p => p.Key == type) ?? gatewayMcuModel.SubDevTypeList[0];

        }

        /// <summary>
        /// Nothing here calls this method; the Messenger handlers below stay inactive until the
        /// owner calls it. Each token must match the sender's token exactly, or the message is
        /// never delivered.
        /// </summary>
        public void Register()
        {
            // Both the BLL and this view model get the same token, so the BLL's output and this
            // screen's own notices go to one message display.
            gatewayMcuBLL.ShowMessageId = ToMainShowMsgUCId = "GateWayMCUShowMsg";
            // The token is DataPointName plus a suffix, so it only matches a sender that builds it
            // from the same DataPointName.
            Messenger.Default.Register<ReportDpInfo<GatewayDpTimeType>>(this, DataPointName + "ReportExCmd", (msg) =>
            {
                ReportDataPointInfo(msg);
            }, false);
            Messenger.Default.Register<SerialPortModel>(this, "GateWayMcuSerialPorInfo", (msg) =>
            {
                OpenMcuSever(msg);
            }, false);
            Messenger.Default.Register<SendDataSetModel>(this, MessengerCmd.SendDataSetModelInfo, (msg) =>
            {
                // A copy is kept through Function.Clone. The test panel is shown only while
                // TestFuncStatus is Enable.
                sendDataSetModel = Function.Clone(msg);
                gatewayMcuModel.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            }, false);
            Messenger.Default.Register<List<byte[]>>(this, "GateWayMcuHexSend", (msg) =>
            {
                SendHexCmd(msg);
            }, false);
            Messenger.Default.Register<string>(this, "GateWayMcuReportObjDP", (msg) =>
            {
                RspStatusQuery(msg);
            }, false);
            Messenger.Default.Register<byte[]>(this, "GateWayMcuDPUnpack", (msg) =>
            {
                RspCmdDown(msg);
            }, false);
            Messenger.Default.Register<string>(this, "GateWayMcuShowString", (msg) =>
            {
                ShowQueryResult(msg);
            }, false);
            Messenger.Default.Register<DevGroupInfo>(this, "AddSubDevResultMsg", (msg) =>
            {
                ShowAddSubDev(msg);
            }, false);
            Messenger.Default.Register<LanguageType>(this, MessengerCmd.ChangeLanguage, (msg) =>
            {
                ChangeLanguage(msg);
            }, false);
            Messenger.Default.Register<List<string>>(this, DpExceptionName + MessengerCmd.SendDpException, (msg) =>
            {
                SendDpExceptionCmd(msg);
            }, false);
            Messenger.Default.Register<bool>(this, DpExceptionName + MessengerCmd.StopSendDpException, (msg) =>
            {
                StopSendDpExceptionCmd(msg);
            }, false);
            // SerialPortChange carries a list of port names; CloseSerialPort acts only when this
            // screen's port is among them.
            Messenger.Default.Register<List<string>>(this, MessengerCmd.SerialPortChange, (msg) =>
            {
                CloseSerialPort(msg);
            }, false);
        }


        /// <summary>
        /// Holds the sub-devices picked in the browse dialog until the add result arrives.
        /// ShowAddSubDev moves the successful ones into the model; subdevicesBrowse clears the list
        /// before each new request.
        /// </summary>
        private List<GateWaySubdevicesModel> tempSubDevList = new List<GateWaySubdevicesModel>();
        /// <summary>
        /// 记录添加子设备允许时长
        /// </summary>
        int channelTime = 60;
        /// <summary>
        /// The node count last entered in ApplicationNode_Sigmesh, starting at 1 and reused as the
        /// dialog's starting value.
        /// </summary>
        int AddNodeNum = 1;


        /// <summary>
        /// 打开网关串口
        /// </summary>
        private void OpenMcuSever(SerialPortModel msg)
        {
            // The message is stored before it is checked, so even an incomplete message replaces
            // the previous port settings and later affects Start and CloseSerialPort.
            serialPortModel = msg;
            // If the baud rate or port name is missing, the method does nothing, and the open
            // state of any current connection is left as it is.
            if (serialPortModel == null || string.IsNullOrEmpty(serialPortModel.BaudRate) || string.IsNullOrEmpty(serialPortModel.ComPortName?.Text))
            {
                return;
            }
            gatewayMcuBLL.SerialPortName = serialPortModel.ComPortName.Text;
            // comPortstate true is a request to open the port; false is a request to close it.
            if (serialPortModel.comPortstate)
            {
                // int.Parse throws when BaudRate is not a number. Function.Connect returns the
                // server for this port and baud rate.
                gatewayMcuBLL.gatewayMcuSever = Function.Connect<GateWayMcuSever>(serialPortModel.ComPortName.Text, int.Parse(serialPortModel.BaudRate));
                // The server is started and registered as the communication server only when it is
                // not already open, so repeating an open message does not start it twice.
                if (!gatewayMcuBLL.gatewayMcuSever.ConnectEntity.IsOpen)
                {
                    gatewayMcuBLL.gatewayMcuSever.Start();
                    CommonPara.SetCommunicationServer(gatewayMcuBLL.gatewayMcuSever);
                }
            }
            else
            {
                // Closing the port while a session runs resets the same flags and button text as
                // Stop, but does not call gatewayMcuBLL.Stop.
                if (gatewayMcuBLL.gatewayMcuSever.ConnectEntity.IsOpen)
                {
                    gatewayMcuBLL.gatewayMcuSever.Stop();
                }
                if (isStart)
                {
                    gatewayMcuModel.MainBtnName = "Start";
                    isStart = false;
                    isStopSend = true;
                    gatewayMcuModel.ControlIsEnable = true;
                }
            }
        }

        #region MessengerCmd
        /// <summary>
        /// 发送指令
        /// </summary>
        private void SendHexCmd(List<byte[]> msg)
        {
            // When the port is closed, hex sends are dropped without any notice.
            if (!gatewayMcuBLL.gatewayMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }

            // The base helper does the framing and hands each packet to the server's SendData.
            SendHexCmdInfo(msg, gatewayMcuBLL.gatewayMcuSever.SendData);
        }

        /// <summary>
        /// 查询DP状态
        /// </summary>
        private void RspStatusQuery(string msg)
        {
            // A status query only makes sense when the gateway carries DPs, so the user is told,
            // and nothing is sent, while that capability is off.
            if (!gatewayMcuModel.cap_GatewayWithDP)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectDpInfo"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            if (_gatewayMcuModel.subdevicesDPList == null || _gatewayMcuModel.subdevicesDPList.Count <= 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // The pool thread only installs a dispatcher context and posts the loop back to it. As
            // a result, the loop and every Thread.Sleep inside it run on the UI dispatcher thread.
            ThreadPool.QueueUserWorkItem(t =>
            {
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    // Only the currently selected sub-device (curSubID) is queried. If it is not
                    // in the list, nothing is sent.
                    GateWaySubdevicesModel SubDevice = _gatewayMcuModel.subdevicesDPList.Find(sublist =>
                   sublist.subid == _gatewayMcuModel.curSubID);
                    if (SubDevice != null)
                    {
                        // GetInterval, from the base class, gives the pause placed between
                        // consecutive report frames.
                        var SleepTime = GetInterval();
                        foreach (var item in SubDevice.dpModel.Dp_Data)
                        {
                            if (item.Type == "obj" && item.Mode != CommonPara.DpOnlyDown)//obj且非只下发的dp才需要查询
                            {
                                gatewayMcuBLL.GetCmd_Report(SubDevice.subid, item);
                                Thread.Sleep(SleepTime);//防止模块端接收bug导致丢包
                            }
                        }
                    }
                }, null);
            });
        }
        /// <summary>
        /// DP下发
        /// </summary>
        private void RspCmdDown(byte[] msg)
        {
            // Messages shorter than four bytes are ignored. Any index past the end inside the try
            // block is caught by the outer catch, and that message is dropped without output.
            if (msg == null || msg.Length < 4)
            {
                return;
            }

            try
            {
                // The first byte is the sub-id length N. Bytes 1..N hold the sub-id text, byte N+1
                // holds the DP id, and the value starts at byte N+5. For example, with N=4 and
                // sub-id "0001", the DP id is at index 5 and the value starts at index 9.
                int index = msg[0];
                var subid = ConvertByteToString(msg.Skip(1).Take(index).ToArray());
                int dpnum = msg[index + 1];
                // The detail line is shown only when both the sub-device and the DP id are found
                // in the loaded DP model; otherwise the message is dropped.
                var gws = gatewayMcuModel.subdevicesDPList.Find(sub => sub.subid == subid);
                if (gws != null)
                {
                    var tempdp = gws.dpModel.Dp_Data.Find(dp => dp.Id == dpnum);
                    if (tempdp != null)
                    {
                        string TempString = "subID:" + subid + " dpID:" + dpnum + " name:" + tempdp.Name;
                        if (tempdp.Type != "raw")
                        {
                            try
                            {
                                // The value is decoded according to the DP's property type. If the
                                // type is not one of the four handled here, vl stays empty and the
                                // line ends with " value:".
                                var type = tempdp.Property.Type;
                                object vl = "";
                                if (type == "bool")
                                {
                                    // Any non-zero byte is shown as true.
                                    vl = msg[5 + index] == 0 ? "false" : "true";
                                }
                                else if (type == "value")
                                {
                                    // The four bytes arrive most significant first and are
                                    // reversed for BitConverter on a little-endian machine. For
                                    // example, 00 00 01 2C becomes 300.
                                    vl = BitConverter.ToInt32(new byte[] { msg[8 + index], msg[7 + index], msg[6 + index], msg[5 + index] }, 0);
                                }
                                else if (type == "string")
                                {
                                    // Every byte from the value start to the end of the message is
                                    // taken as one character.
                                    vl = bytetostring(msg, 5 + index, msg.Length);
                                }
                                else if (type == "enum")
                                {
                                    // The byte is used as an index into the enum's Range list. An
                                    // out-of-range byte throws, and the inner catch then shows the
                                    // line without a value.
                                    vl = tempdp.Property.Range[(int)msg[5 + index]];
                                }
                                TempString = TempString + " value:" + vl;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            // Raw DPs are shown as hex of all bytes from the value start to the
                            // end of the message.
                            TempString = TempString + " value: " + Function.ByteToHexStr(msg.Skip(5 + index).ToArray());
                        }
                        gatewayMcuBLL.ShowIssuanceDetail(TempString);
                    }
                }

            }
            catch
            {

            }
        }

        /// <summary>
        /// 返回查询结果
        /// </summary>
        private void ShowQueryResult(string msg)
        {
            // Expects the form "cmd,value". Only the first two fields are read, so a value
            // containing a comma is cut at the first comma.
            string[] msgTemp = msg.Split(',');
            string cmd = msgTemp[0];
            string mess = msgTemp[1];
            if (cmd == "sysTime")
            {
                gatewayMcuModel.sysTime = mess;
            }
            else if (cmd == "LocalTime")
            {
                gatewayMcuModel.localTime = mess;
            }
            else if (cmd == "WifiSSID")
            {
                gatewayMcuModel.wifiSSID = mess;
            }
            else if (cmd == "WifiStatus")
            {
                gatewayMcuModel.wifiStatus = mess;
            }
            else if (cmd == "FreeMemory")
            {
                gatewayMcuModel.freeMemory = mess;
            }
            else if (cmd == "moduleStatus")
            {
                gatewayMcuModel.moduleStatus = mess;
            }
            else if (cmd == "returnHeartBeats")
            {
                // For this command the value is a sub-id. The BLL gets that sub-device's
                // heartbeat, or 60 when the sub-id is unknown.
                var temp = _gatewayMcuModel.subdevicesDPList.Find(gws => gws.subid == mess);
                if (temp != null)
                {
                    gatewayMcuBLL.returnHeartBeats = temp.heartBeats;
                }
                else
                {
                    gatewayMcuBLL.returnHeartBeats = 60;
                }
            }
            else if (cmd == "canAddsub")
            {
                // Only the exact lowercase string "true" enables adding; any other text disables
                // it.
                if (mess == "true")
                {
                    gatewayMcuModel.canAddSundevices = true;
                }
                else
                {
                    gatewayMcuModel.canAddSundevices = false;
                }
            }
            else if (cmd == "curSubList")
            {
                try
                {
                    var sublist = mess.Split(';');
                    if (sublist == null)
                    {
                    }
                    else
                    {
                        // The additions are posted to the dispatcher so that the bound collections
                        // change on the UI thread.
                        ThreadPool.QueueUserWorkItem(t =>
                        {
                            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher));
                            SynchronizationContext.Current.Post(pl =>
                            {
                                for (int i = 0; i < sublist.Length; i++)
                                {
                                    // Only sub-ids not already known are added, so repeated list
                                    // reports do not create duplicates.
                                    if (_gatewayMcuModel.subdevicesDPList.Find(subl =>
                        subl.subid == sublist[i]) == null)
                                    {
                                        try
                                        {
                                            DpModel tempModel;
                                            // "0000" stands for the gateway itself, so it gets the
                                            // loaded gateway DP model whose Pro_Key matches
                                            // curGatewayProkey.
                                            if (sublist[i] == "0000")
                                            {
                                                tempModel = gatewayMcuModel.gatewayDPList.Find(gtdp => gtdp.Pro_Key == gatewayMcuModel.curGatewayProkey);
                                            }
                                            else
                                            {
                                                // This lookup searches subdevicesDPList, which was
                                                // just found not to contain this id, so tempModel is
                                                // null and the entry is added without a DP model.
                                                tempModel = _gatewayMcuModel.subdevicesDPList.FirstOrDefault(gtdp => gtdp.subid == sublist[i])?.dpModel;
                                            }
                                            // Entries learned this way get fixed placeholder data:
                                            // heartbeat 60, an all-zero MAC, pk_type 1 and version
                                            // 1.0.0.
                                            _gatewayMcuModel.subdevicesDPList.Add(new GateWaySubdevicesModel
                                            {
                                                dpModel = tempModel,
                                                heartBeats = 60,
                                                mainDevicesProKey = gatewayMcuModel.curGatewayProkey,
                                                subid = sublist[i],
                                                devkey = gatewayMcuModel.curGatewayProkey,
                                                mac = "00000000",
                                                pk_type = 1,
                                                Ver = "1.0.0"
                                            });
                                            _gatewayMcuModel.subdevicesSubidList.Add(sublist[i]);
                                            // Each added id becomes current in turn, so after the
                                            // loop the last new id in the report stays selected.
                                            _gatewayMcuModel.curSubID = sublist[i];
                                            // SetOtaSubIdList drops "0000", so the gateway entry
                                            // never appears among the OTA sub-device choices.
                                            SetOtaSubIdList(new List<string> { sublist[i] }, true);
                                            SendDpChangeInfo();
                                        }
                                        catch (Exception e)
                                        {
                                            CommonPara.Log.Error(CommonPara.DebugMcuName + "-解析接收查询子设备列表失败：" + e);
                                        }
                                    }
                                }
                            }, null);
                        });
                    }
                }
                catch (Exception e)
                {
                    CommonPara.Log.Error(CommonPara.DebugMcuName + "-接收查询子设备列表失败：" + e);
                }

            }
            else if (cmd == "canDeleteSub")
            {
                // Only the reply "true" removes anything. The id removed is the one stored in
                // gatewayMcuBLL.CanDeleteSubID, not a value taken from this message.
                if (mess == "true")
                {
                    if (_gatewayMcuModel.subdevicesSubidList != null)
                    {
                        ThreadPool.QueueUserWorkItem(t =>
                        {
                            SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher));
                            SynchronizationContext.Current.Post(pl =>
                            {
                                _gatewayMcuModel.subdevicesSubidList.Remove(gatewayMcuBLL.CanDeleteSubID);
                                _gatewayMcuModel.subdevicesDPList.RemoveAll(sbDPModel => sbDPModel.subid == gatewayMcuBLL.CanDeleteSubID);
                                SetOtaSubIdList(new List<string> { gatewayMcuBLL.CanDeleteSubID }, false);
                                SendDpChangeInfo();
                            }, null);
                        });
                    }
                }
            }
            else if (cmd == "ClearAllSubDev")
            {
                ThreadPool.QueueUserWorkItem(t =>
                {
                    SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher));
                    SynchronizationContext.Current.Post(pl =>
                    {
                        // The ids are copied before both lists are cleared, so the OTA list can
                        // still drop exactly those ids afterwards.
                        var temp = new List<string>(_gatewayMcuModel.subdevicesSubidList);
                        _gatewayMcuModel.subdevicesSubidList?.Clear();
                        _gatewayMcuModel.subdevicesDPList?.Clear();
                        gatewayMcuBLL.CanDeleteSubID = null;
                        _gatewayMcuModel.curSubID = null;
                        SetOtaSubIdList(temp, false);
                        SendDpChangeInfo();
                    }, null);
                });
            }
        }

        /// <summary>
        /// 显示添加子设备结果
        /// </summary>
        private void ShowAddSubDev(DevGroupInfo info)
        {
            // RetList and IdList are read by the same index, and a result of 0 means success. For
            // example, ids [01, 02] with results [0, 5] move only 01 from the pending list into
            // the model.
            ThreadPool.QueueUserWorkItem(t =>
            {
                SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    var otaTem = new List<string>();
                    for (int i = 0; i < info.RetList.Count; i++)
                    {
                        if (info.RetList[i] == 0)
                        {
                            // Ids that are not in the pending list, such as ids from an earlier
                            // request that was cleared by a new browse, are skipped.
                            var tempSub = tempSubDevList.Find(p => p.subid == info.IdList[i]);
                            if (tempSub != null)
                            {
                                _gatewayMcuModel.subdevicesDPList.Add(tempSub);
                                otaTem.Add(info.IdList[i]);
                                _gatewayMcuModel.subdevicesSubidList.Add(info.IdList[i]);
                                tempSubDevList.Remove(tempSub);
                            }
                        }
                    }

                    // When nothing succeeded, the selection, the OTA list and the DP listeners are
                    // left unchanged.
                    if (otaTem.Count > 0)
                    {
                        // The last element of subdevicesDPList becomes current, which is the last
                        // device added in this pass.
                        _gatewayMcuModel.curSubID = _gatewayMcuModel.subdevicesDPList[_gatewayMcuModel.subdevicesDPList.Count - 1].subid;
                        SetOtaSubIdList(otaTem, true);
                        SendDpChangeInfo();
                    }
                }, null);
            });
        }

        /// <summary>
        /// 改变语言
        /// </summary>
        private void ChangeLanguage(LanguageType type)
        {
            // The sub-device type names depend on the language, so the list is rebuilt while the
            // chosen type is kept by its key.
            InitSubDevType();
        }

        /// <summary>
        /// 发送DP点异常测试指令
        /// </summary>
        private void SendDpExceptionCmd(List<string> list)
        {
            // The base-class version builds the exception frames; this override only supplies the
            // server's SendData as the sender.
            base.SendDpExceptionCmd(list, gatewayMcuBLL.gatewayMcuSever.SendData);
        }
        #endregion
        /// <summary>
        /// byte数组转ascii
        /// </summary>
        string bytetostring(byte[] aa, int start, int len)
        {
            string res = "";
            // Each byte from start up to len is appended as one character. If len is larger than
            // the array, nothing is appended at all.
            for (int i = start; i < len; i++)
            {
                if (len > aa.Length)
                {
                    break;
                }
                res = res + (char)aa[i];

            }
            return res;
        }
        /// <summary>
        /// ascii转String
        /// </summary>
        public static string ConvertByteToString(byte[] aa)
        {
            string res = "";
            // Every byte is decoded on its own with Encoding.Default, so a character encoded in
            // several bytes is not rebuilt.
            foreach (byte b in aa)
            {
                byte[] buff = new byte[] { b };
                res += (Encoding.Default.GetString(buff));
            }


            return res;
        }

        /// <summary>
        /// 上报数据点信息
        /// </summary>
        private void ReportDataPointInfo(ReportDpInfo<GatewayDpTimeType> dpInfo)
        {
            // DP reports are dropped without notice while the port is closed.
            if (!gatewayMcuBLL.gatewayMcuSever.ConnectEntity.IsOpen)
            {
                return;
            }
            // The list items are cast to the base DPCmdInfo type and the time type is passed as
            // its integer value, the form the base ReportDpInfo expects.
            ReportDpInfo(dpInfo.DPCmdInfoList.Cast<DPCmdInfo>().ToList(), gatewayMcuBLL.ReportCmd, (int)dpInfo.TimeType, dpInfo.DataType, dpInfo.DevId);
        }

        private void CloseSerialPort(List<string> names)
        {
            // With no port recorded there is nothing to compare against, so the change is ignored.
            if (serialPortModel == null || serialPortModel.ComPortName == null || string.IsNullOrEmpty(serialPortModel.ComPortName.Text))
            {
                return;
            }
            // If this screen's port is among the changed names, the BLL closes it and the session
            // is stopped so that the controls are enabled again.
            if (names.Contains(serialPortModel.ComPortName.Text))
            {
                gatewayMcuBLL.CloseSerialPort(serialPortModel.ComPortName.Text, DebugHelperType.Gateway);
                Stop();
            }
        }

        #region Command

        private RelayCommand _startCommand;
        public RelayCommand StartCommand
        {
            get
            {
                // Until the setter assigns a command, each read of this property builds a new
                // RelayCommand bound to Start; all the command properties below follow the same
                // pattern.
                return _startCommand ?? new RelayCommand(Start);
            }

            set
            {
                _startCommand = value;
            }
        }

        private RelayCommand _needDPCommand;
        public RelayCommand needDPCommand
        {
            get
            {
                return _needDPCommand ?? new RelayCommand(NeedDP);
            }

            set
            {
                _needDPCommand = value;
            }
        }

        private RelayCommand _gatewayBrowseCommand;
        public RelayCommand gatewayBrowseCommand
        {
            get
            {
                return _gatewayBrowseCommand ?? new RelayCommand(gatewayBrowse);
            }

            set
            {
                _gatewayBrowseCommand = value;
            }
        }


        private RelayCommand _gatewayDeleteCommand;
        public RelayCommand gatewayDeleteCommand
        {
            get
            {
                return _gatewayDeleteCommand ?? new RelayCommand(gatewayDelete);
            }
            set
            {
                _gatewayDeleteCommand = value;
            }
        }

        private RelayCommand _subdevicesBrowseCommand;
        public RelayCommand subdevicesBrowseCommand
        {
            get
            {
                return _subdevicesBrowseCommand ?? new RelayCommand(subdevicesBrowse);
            }

            set
            {
                _subdevicesBrowseCommand = value;
            }
        }

        private RelayCommand _subdevicesDeleteCommand;
        public RelayCommand subdevicesDeleteCommand
        {
            get
            {
                return _subdevicesDeleteCommand ?? new RelayCommand(subdevicesDelete);
            }

            set
            {
                _subdevicesDeleteCommand = value;
            }
        }

        private RelayCommand _subdevicesChangeCommand;
        public RelayCommand subdevicesChangeCommand
        {
            get
            {
                return _subdevicesChangeCommand ?? new RelayCommand(subdevicesChange);
            }
            set
            {
                _subdevicesChangeCommand = value;
            }
        }

        private RelayCommand _ResetModuleCommand;
        public RelayCommand ResetModuleCommand
        {
            get
            {
                return _ResetModuleCommand ?? new RelayCommand(ResetModule);
            }

            set
            {
                _ResetModuleCommand = value;
            }
        }

        private RelayCommand _ResetModuleAPCommand;
        /// <summary>
        /// AP配置
        /// </summary>
        public RelayCommand ResetModuleAPCommand
        {
            get
            {
                return _ResetModuleAPCommand ?? new RelayCommand(ResetAPModule);
            }

            set
            {
                _ResetModuleAPCommand = value;
            }
        }

        private RelayCommand _ResetModuleSmartCommand;
        /// <summary>
        /// 智能配置
        /// </summary>
        public RelayCommand ResetModuleSmartCommand
        {
            get
            {
                return _ResetModuleSmartCommand ?? new RelayCommand(ResetSmartModule);
            }

            set
            {
                _ResetModuleSmartCommand = value;
            }
        }


        private RelayCommand _GetSystimeCommand;
        public RelayCommand GetSystimeCommand
        {
            get
            {
                return _GetSystimeCommand ?? new RelayCommand(GetSystime);
            }

            set
            {
                _GetSystimeCommand = value;
            }
        }


        private RelayCommand _GetLocaltimeCommand;
        public RelayCommand GetLocaltimeCommand
        {
            get
            {
                return _GetLocaltimeCommand ?? new RelayCommand(GetLocaltime);
            }

            set
            {
                _GetLocaltimeCommand = value;
            }
        }


        private RelayCommand _GetWifiSSIDCommand;
        public RelayCommand GetWifiSSIDCommand
        {
            get
            {
                return _GetWifiSSIDCommand ?? new RelayCommand(GetWifiSSID);
            }

            set
            {
                _GetWifiSSIDCommand = value;
            }
        }


        private RelayCommand _GetWifiStatusCommand;
        public RelayCommand GetWifiStatusCommand
        {
            get
            {
                return _GetWifiStatusCommand ?? new RelayCommand(GetWifiStatus);
            }

            set
            {
                _GetWifiStatusCommand = value;
            }
        }

        private RelayCommand _GetFreeMemoryCommand;
        public RelayCommand GetFreeMemoryCommand
        {
            get
            {
                return _GetFreeMemoryCommand ?? new RelayCommand(GetFreeMemory);
            }

            set
            {
                _GetFreeMemoryCommand = value;
            }
        }



        private RelayCommand _RestoreModuleFactoryCommand;
        public RelayCommand RestoreModuleFactoryCommand
        {
            get
            {
                return _RestoreModuleFactoryCommand ?? new RelayCommand(RestoreModuleFactory);
            }

            set
            {
                _RestoreModuleFactoryCommand = value;
            }
        }

        private RelayCommand _GetSubDevicesListCommand;
        public RelayCommand GetSubDevicesListCommand
        {
            get
            {
                return _GetSubDevicesListCommand ?? new RelayCommand(GetSubDevicesList);
            }

            set
            {
                _GetSubDevicesListCommand = value;
            }
        }

        private RelayCommand _OpenAddSubdevicesCommand;
        public RelayCommand OpenAddSubdevicesCommand
        {
            get
            {
                return _OpenAddSubdevicesCommand ?? new RelayCommand(OpenAddSubdevices);
            }

            set
            {
                _OpenAddSubdevicesCommand = value;
            }
        }


        private RelayCommand _CloseAddSubdevicesCommand;
        public RelayCommand CloseAddSubdevicesCommand
        {
            get
            {
                return _CloseAddSubdevicesCommand ?? new RelayCommand(CloseAddSubdevices);
            }

            set
            {
                _CloseAddSubdevicesCommand = value;
            }
        }


        private RelayCommand _GetNetMessage_SigmeshCommand;
        public RelayCommand GetNetMessage_SigmeshCommand
        {
            get
            {
                return _GetNetMessage_SigmeshCommand ?? new RelayCommand(GetNetMessage_Sigmesh);
            }

            set
            {
                _GetNetMessage_SigmeshCommand = value;
            }
        }



        private RelayCommand _ApplicationNode_SigmeshCommand;
        public RelayCommand ApplicationNode_SigmeshCommand
        {
            get
            {
                return _ApplicationNode_SigmeshCommand ?? new RelayCommand(ApplicationNode_Sigmesh);
            }

            set
            {
                _ApplicationNode_SigmeshCommand = value;
            }
        }

        private RelayCommand _AddSubdevices_SigmeshCommand;
        public RelayCommand AddSubdevices_SigmeshCommand
        {
            get
            {
                return _AddSubdevices_SigmeshCommand ?? new RelayCommand(AddSubdevices_Sigmesh);
            }

            set
            {
                _AddSubdevices_SigmeshCommand = value;
            }
        }


        private RelayCommand _GetSourcesNodes_SigmeshCommand;
        public RelayCommand GetSourcesNodes_SigmeshCommand
        {
            get
            {
                return _GetSourcesNodes_SigmeshCommand ?? new RelayCommand(GetSourcesNodes_Sigmesh);
            }

            set
            {
                _GetSourcesNodes_SigmeshCommand = value;
            }
        }


        private RelayCommand _GetDevKey_SigmeshCommand;
        public RelayCommand GetDevKey_SigmeshCommand
        {
            get
            {
                return _GetDevKey_SigmeshCommand ?? new RelayCommand(GetDevKey_Sigmesh);
            }

            set
            {
                _GetDevKey_SigmeshCommand = value;
            }
        }


        private RelayCommand _confNetCommand;
        public RelayCommand ConfNetCommand
        {
            get
            {
                return _confNetCommand ?? new RelayCommand(ConfNet);
            }

            set
            {
                _confNetCommand = value;
            }
        }


        private RelayCommand _moduleMacCommand;
        public RelayCommand ModuleMacCommand
        {
            get
            {
                return _moduleMacCommand ?? new RelayCommand(GetModuleMac);
            }

            set
            {
                _moduleMacCommand = value;
            }
        }

        private RelayCommand _updateCommand;
        public RelayCommand UpdateCommand
        {
            get
            {
                return _updateCommand ?? new RelayCommand(Update);
            }

            set
            {
                _updateCommand = value;
            }
        }


        private RelayCommand _addCommand;
        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand ?? new RelayCommand(Add);
            }

            set
            {
                _addCommand = value;
            }
        }


        private RelayCommand _delCommand;
        public RelayCommand DelCommand
        {
            get
            {
                return _delCommand ?? new RelayCommand(Del);
            }

            set
            {
                _delCommand = value;
            }
        }

        private RelayCommand _selectionOtaSubIdCommand;
        /// <summary>
        /// 改变选中的otaSubId
        /// </summary>
        public RelayCommand SelectionOtaSubIdCommand
        {
            get
            {
                return _selectionOtaSubIdCommand ?? new RelayCommand(SelectOtaSubId);
            }

            set
            {
                _selectionOtaSubIdCommand = value;
            }
        }

        private RelayCommand _subViewCommand;
        public RelayCommand SubViewCommand
        {
            get
            {
                return _subViewCommand ?? new RelayCommand(ViewSubDev);
            }
            set
            {
                _subViewCommand = value;
            }
        }

        private RelayCommand _modifyDpCommand;
        /// <summary>
        /// 修改子设备DP
        /// </summary>
        public RelayCommand ModifyDpCommand
        {
            get
            {
                return _modifyDpCommand ?? new RelayCommand(ModifySubDevDp);
            }
            set
            {
                _modifyDpCommand = value;
            }
        }
        #endregion

        #region private Method

        /// <summary>
        /// 开始/结束
        /// </summary>
        private void Start()
        {
            if (isStart)
            {
                Stop();
            }
            else
            {
                // Start needs an open port. serialPortModel is set only by the port message, so
                // before the port is first opened there is none and the same notice is shown.
                if (serialPortModel?.comPortstate != true)
                {
                    Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["OpenPort"].ToString(), MessengerCmd.SendCommonMessageShow);
                    return;
                }
                // Every setting is copied into the BLL before gatewayMcuBLL.Start, because the BLL
                // works from these copies and not from the model.
                gatewayMcuBLL.ProVer_Cur = gatewayMcuModel.ProVer;
                gatewayMcuBLL.ProVer_Upgrade = gatewayMcuModel.ProVer_Upagde;
                gatewayMcuBLL.Pid = gatewayMcuModel.curGatewayProkey;
                gatewayMcuBLL.gatewayModuleWorkModel = gatewayMcuModel.gatewayMuduleWorkModel;
                // The three connection types map to 0, 1 and 2. Any other value leaves the BLL's
                // previous number unchanged.
                if (gatewayMcuModel.gatewayNetConnectType == NetConnectType.Default)
                {
                    gatewayMcuBLL.gateWayNetConnectType = 0;
                }
                else if (gatewayMcuModel.gatewayNetConnectType == NetConnectType.LowPower)
                {
                    gatewayMcuBLL.gateWayNetConnectType = 1;
                }
                else if (gatewayMcuModel.gatewayNetConnectType == NetConnectType.Special)
                {
                    gatewayMcuBLL.gateWayNetConnectType = 2;
                }

                // Each capability flag takes one bit: bit 0 local group, bit 1 local scene, bit 2
                // gateway with DP, bit 3 sigmesh, bit 4 MCU upgrade and bit 5 command with sub-id.
                // For example, group plus DP plus sub-id gives 1+4+32=37, or 0x25.
                int heart = 0;
                heart |= gatewayMcuModel.cap_LocalGroup ? 0x1 : 0x0;
                heart |= (gatewayMcuModel.cap_LocalScene ? 0x1 : 0x0) << 1;
                heart |= (gatewayMcuModel.cap_GatewayWithDP ? 0x1 : 0x0) << 2;
                heart |= (gatewayMcuModel.cap_isSigmesh ? 0x1 : 0x0) << 3;
                heart |= (gatewayMcuModel.cap_MCUSupportUpgrade ? 0x1 : 0x0) << 4;
                heart |= (gatewayMcuModel.cap_CmdWithSubId ? 0x1 : 0x0) << 5;
                gatewayMcuBLL.capset = heart;

                // int.Parse throws on text that is not a number. The byte cast keeps only the low
                // eight bits, so "300" becomes 44.
                gatewayMcuBLL.Ver = new byte[] { (byte)int.Parse(gatewayMcuModel.Version) };

                // Unlike the cast above, Convert.ToByte does not wrap values outside 0 to 255.
                gatewayMcuBLL.LED_Pin = Convert.ToByte(gatewayMcuModel.led_pin);
                gatewayMcuBLL.LED_Port = Convert.ToByte(gatewayMcuModel.led_port);

                gatewayMcuBLL.ResetKey_Pin = Convert.ToByte(gatewayMcuModel.key_pin);
                gatewayMcuBLL.ResetKey_Port = Convert.ToByte(gatewayMcuModel.key_port);

                // The BLL starts only after every setting above is in place. The controls are then
                // locked so that the settings cannot change during the session.
                gatewayMcuBLL.Start();
                gatewayMcuModel.ControlIsEnable = false;
                gatewayMcuModel.MainBtnName = "Stop";
                isStart = true;
                isStopSend = false;
            }
        }


        /// <summary>
        /// 停止方法
        /// </summary>
        private void Stop()
        {
            // The model and flags are reset to the idle state after the BLL stops, so the button
            // reads Start again and the controls are editable.
            gatewayMcuBLL.Stop();
            gatewayMcuModel.ControlIsEnable = true;
            gatewayMcuModel.MainBtnName = "Start";
            isStart = false;
            isStopSend = true;
        }

        private void NeedDP()
        {
            // Loading a gateway DP file is allowed only when the gateway-with-DP capability is on.
            if (!gatewayMcuModel.cap_GatewayWithDP)
            {
                return;
            }
            string filePath = FileHelp.BrowseRetFilePath();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            _gatewayMcuModel.DataPointPath = filePath;
            DpModel TempModel = Function.JsonDiserialData<DpModel>(filePath);
            // The product-key list is reduced to this file's key, but gatewayDPList keeps its
            // earlier models, so later lookups by Pro_Key can still find them.
            _gatewayMcuModel.gatewayProkeyList.Clear();
            _gatewayMcuModel.gatewayDPList.Add(TempModel);
            _gatewayMcuModel.gatewayProkeyList.Add(TempModel.Pro_Key);
            _gatewayMcuModel.curGatewayProkey = TempModel.Pro_Key;
            // The gateway's DPs are published under sub-id "0000" to both the data-point and the
            // exception views.
            Messenger.Default.Send(new SubDevTempDpModel() { SubId = "0000", DataPoint = TempModel }, DataPointName + "_Dev");
            Messenger.Default.Send(new SubDevTempDpModel() { SubId = "0000", DataPoint = TempModel }, DpExceptionName + "_Dev");
        }

        private void gatewayBrowse()
        {
            string filePath = FileHelp.BrowseRetFilePath();
            if (!string.IsNullOrEmpty(filePath))
            {
                var TempModel = Function.JsonDiserialData<DpModel>(filePath);
                // A second file with the same Pro_Key is ignored. The current key is not changed
                // here.
                if (!_gatewayMcuModel.gatewayProkeyList.Contains(TempModel.Pro_Key))
                {
                    _gatewayMcuModel.gatewayDPList.Add(TempModel);
                    _gatewayMcuModel.gatewayProkeyList.Add(TempModel.Pro_Key);
                }
            }
        }

        private void gatewayDelete()
        {
            // Nothing is removed while no gateway key is selected.
            if (string.IsNullOrEmpty(gatewayMcuModel.curGatewayProkey))
            {
                return;
            }
            _gatewayMcuModel.gatewayDPList.RemoveAll(gtmodel => gtmodel.Pro_Key == gatewayMcuModel.curGatewayProkey);
            _gatewayMcuModel.gatewayProkeyList.Remove(gatewayMcuModel.curGatewayProkey);
            // The sub-devices are collected before RemoveAll runs so that their ids can then be
            // removed from subdevicesSubidList as well.
            var temp = _gatewayMcuModel.subdevicesDPList.FindAll(sbmodel => sbmodel.mainDevicesProKey == gatewayMcuModel.curGatewayProkey);
            _gatewayMcuModel.subdevicesDPList.RemoveAll(sbmodel => sbmodel.mainDevicesProKey == gatewayMcuModel.curGatewayProkey);
            temp.ForEach(p => _gatewayMcuModel.subdevicesSubidList.Remove(p.subid));
        }

        private void subdevicesBrowse()
        {
            BrowseAddSubdevicesWin BrowseAddSubdevicesWin = new BrowseAddSubdevicesWin();
            var win = BrowseAddSubdevicesWin.ShowDialog();
            // Cancelling the dialog, or choosing no file or no ids, leaves the pending list
            // untouched.
            if (win != true)
            {
                return;
            }
            string path = BrowseAddSubdevicesWin.filePath;
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            if (BrowseAddSubdevicesWin.SubID == null || BrowseAddSubdevicesWin.SubID.Count <= 0)
            {
                return;
            }
            DpModel subdevicesDataPoint = Function.JsonDiserialData<DpModel>(path);
            List<string> idList = new List<string>();
            List<string> errList = new List<string>();
            // The pending list holds only the current request. Earlier entries that never got a
            // result are discarded here.
            tempSubDevList.Clear();
            BrowseAddSubdevicesWin.SubID.ForEach((p) =>
            {
                // Ids that already exist are reported back and not sent. All accepted ids share
                // one DP file, heartbeat, MAC, type and version.
                if (_gatewayMcuModel.subdevicesSubidList.FirstOrDefault(t => t == p) != null)
                {
                    errList.Add(p);
                    return;
                }
                tempSubDevList.Add(new GateWaySubdevicesModel()
                {
                    dpModel = subdevicesDataPoint,
                    heartBeats = BrowseAddSubdevicesWin.subBeats,
                    mainDevicesProKey = gatewayMcuModel.curGatewayProkey,
                    subid = p,
                    devkey = subdevicesDataPoint.Pro_Key,
                    mac = BrowseAddSubdevicesWin.SubMAC,
                    pk_type = BrowseAddSubdevicesWin.PKType,
                    Ver = BrowseAddSubdevicesWin.SubVersion,
                    DpFilePath = path
                });
                idList.Add(p);
            });

            // One id is sent as a single add command and several ids as a batch. Nothing enters
            // the model until ShowAddSubDev receives the result.
            if (idList.Count == 1)
            {
                gatewayMcuBLL.AddSubdevices(BrowseAddSubdevicesWin.PKType, idList[0], subdevicesDataPoint.Pro_Key, BrowseAddSubdevicesWin.SubVersion);
            }
            else if (idList.Count > 1)
            {
                gatewayMcuBLL.BatchAddSubDevices(subdevicesDataPoint.Pro_Key, idList, BrowseAddSubdevicesWin.SubVersion);
            }

            if (errList.Count > 0)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_RepeatSubDev"].ToString() + "\r\n" + string.Join(", ", errList), MessengerCmd.SendCommonMessageShow);
            }
        }

        private void subdevicesDelete()
        {
            // Only the delete request is sent here. The lists change when the "canDeleteSub,true"
            // reply arrives.
            if (!string.IsNullOrEmpty(gatewayMcuModel.curSubID))
            {
                gatewayMcuBLL.LocalDeleteSubDevices(gatewayMcuModel.curSubID);
            }
        }

        private void subdevicesChange()
        {
            if (!string.IsNullOrEmpty(gatewayMcuModel.curSubID))
            {
                for (int i = 0; i < _gatewayMcuModel.subdevicesDPList.Count; i++)
                {
                    if (_gatewayMcuModel.subdevicesDPList[i].subid == gatewayMcuModel.curSubID)
                    {
                        // The dialog starts from the current heartbeat. Whatever settime holds
                        // when the dialog closes is stored, including after a cancel.
                        SubDevicesHeatBeatsWin temp = new SubDevicesHeatBeatsWin(_gatewayMcuModel.subdevicesDPList[i].heartBeats);
                        temp.ShowDialog();
                        _gatewayMcuModel.subdevicesDPList[i].heartBeats = temp.settime;
                        break;
                    }
                }
            }
        }

        private void ResetModule()
        {
            gatewayMcuBLL.ResetWifiModule();
        }

        private void ResetAPModule()
        {
            gatewayMcuBLL.ResetWifiModule_APConfig();
        }

        private void ResetSmartModule()
        {
            gatewayMcuBLL.ResetWifiModule_SmartConfig();
        }

        private void GetSystime()
        {
            gatewayMcuBLL.GetSystemTime();
        }

        private void GetLocaltime()
        {
            gatewayMcuBLL.GetLocalTime();
        }

        private void GetWifiSSID()
        {
            gatewayMcuBLL.WifiFunctionTest();
        }

        private void GetWifiStatus()
        {
            gatewayMcuBLL.GetWIFIStatus();
        }


        private void GetFreeMemory()
        {
            gatewayMcuBLL.GetModuleMemory();
        }

        private void RestoreModuleFactory() //模块恢复出厂设置
        {
            gatewayMcuBLL.RestoreModule();
        }

        private void GetSubDevicesList()
        {
            gatewayMcuBLL.GetSubDevicesList();
        }

        private void OpenAddSubdevices()
        {
            // The chosen duration is stored whether or not the dialog was confirmed, and is then
            // sent together with the allow command.
            SetChannelTimeWin setchannelwin = new SetChannelTimeWin(channelTime);
            setchannelwin.ShowDialog();
            channelTime = setchannelwin.settime;
            gatewayMcuBLL.LocalAllowOrForbidAddSubDevices(true, channelTime);
        }

        private void CloseAddSubdevices()
        {
            // Zero is passed as the duration when adding is forbidden.
            gatewayMcuBLL.LocalAllowOrForbidAddSubDevices(false, 0);
        }

        private void GetNetMessage_Sigmesh()
        {
            gatewayMcuBLL.GetNetMessage_Sigmesh();
        }

        private void ApplicationNode_Sigmesh()
        {
            // The entered count is stored and sent whether or not the dialog was confirmed.
            ApplicationNodeNumWin applicationnodenumwin = new ApplicationNodeNumWin(AddNodeNum);
            applicationnodenumwin.ShowDialog();
            AddNodeNum = applicationnodenumwin.NodeNum;
            gatewayMcuBLL.ApplicationNode_Sigmesh(AddNodeNum);
        }

        private void AddSubdevices_Sigmesh()
        {
            // The sigmesh add reuses the stored type, MAC and device key of the selected
            // sub-device. Nothing is sent if it is not in the list.
            var temp = gatewayMcuModel.subdevicesDPList.Find(sdpitem => sdpitem.subid == gatewayMcuModel.curSubID);
            if (temp != null)
            {
                gatewayMcuBLL.AddSubdevices_Sigmesh(temp.pk_type, temp.subid, temp.mac, temp.devkey);//添加子设备
            }
        }



        private void GetSourcesNodes_Sigmesh()
        {
            gatewayMcuBLL.GetSourcesNodes_Sigmesh();
        }

        private void GetDevKey_Sigmesh()
        {
            // The current sub-id is passed as it is, even when none is selected.
            gatewayMcuBLL.GetDevKey_Sigmesh(gatewayMcuModel.curSubID);
        }

        private void ConfNet()
        {
            // The SSID, token and password are taken from the model at the moment of the call.
            gatewayMcuBLL?.ConfNet(gatewayMcuModel.SSID, gatewayMcuModel.Token, gatewayMcuModel.Password);
        }

        private void GetModuleMac()
        {
            gatewayMcuBLL?.GetModuleMac();
        }

        /// <summary>
        /// 设置版本变动请求版本号
        /// </summary>
        private void Update()
        {
            gatewayMcuBLL?.Update();
        }

        /// <summary>
        /// 添加模块端组信息
        /// </summary>
        private void Add()
        {
            SubDevNetInfoModel model = new SubDevNetInfoModel();
            model.IsChecked = true;
            // RowIndex is 1-based and equals the row's position in the list.
            model.RowIndex = gatewayMcuModel.SubDevNetInfoList.Count + 1;
            gatewayMcuModel.SubDevNetInfoList.Add(model);
        }

        /// <summary>
        /// 删除模块端组信息
        /// </summary>
        private void Del()
        {
            // Rows are walked from the end so that RemoveAt does not shift rows that have not been
            // checked yet.
            for (int i = gatewayMcuModel.SubDevNetInfoList.Count - 1; i >= 0; i--)
            {
                if (gatewayMcuModel.SubDevNetInfoList[i].IsChecked)
                {
                    gatewayMcuModel.SubDevNetInfoList.RemoveAt(i);
                }
            }

            // Rows are renumbered after removal. For example, rows 1, 2, 3 with row 2 removed
            // become 1 and 2.
            for (int i = 0; i < gatewayMcuModel.SubDevNetInfoList.Count; i++)
            {
                gatewayMcuModel.SubDevNetInfoList[i].RowIndex = i + 1;
            }
        }


        /// <summary>
        /// 设置版本变动设备列表
        /// </summary>
        /// <param name="id">变动的设备id</param>
        /// <param name="isAdd">true:add false:Remove</param>
        private void SetOtaSubIdList(List<string> id,bool isAdd)
        {
            // The selected key is saved first so that the selection can be restored after the list
            // changes. "0000" is filtered out because the gateway is never an OTA target.
            var temKey = gatewayMcuModel.OtaSubId?.Key ?? "";
            var tempIdList = id.Where(p => p != "0000").ToList();
            if (!isAdd)
            {
                // Removing from an empty or missing list returns early, which also leaves
                // SubDevVersion as it was.
                if (gatewayMcuModel.OtaSubIdList == null || gatewayMcuModel.OtaSubIdList.Count <= 0)
                {
                    return;
                }
                for (var i = gatewayMcuModel.OtaSubIdList.Count - 1; i >= 0; i--)
                {
                    if (tempIdList.FindIndex(p => p == gatewayMcuModel.OtaSubIdList[i].Key) != -1)
                    {
                        gatewayMcuModel.OtaSubIdList.RemoveAt(i);
                    }
                }
            }
            else
            {
                if (gatewayMcuModel.OtaSubIdList == null)
                {
                    gatewayMcuModel.OtaSubIdList = new System.Collections.ObjectModel.ObservableCollection<ComboBoxInfoModel<string>>();
                }
                tempIdList.ForEach(p =>
                {
                    // Ids already in the list are skipped, so adding the same id twice keeps one
                    // entry.
                    if (gatewayMcuModel.OtaSubIdList.ToList().FindIndex(dev => dev.Key == p) == -1)
                    {
                        var temComItem = new ComboBoxInfoModel<string>();
                        temComItem.Key = p;
                        temComItem.DisplayName = p;
                        gatewayMcuModel.OtaSubIdList.Add(temComItem);
                    }
                });
            }

            // The saved key is reselected if it is still present; otherwise the first entry is
            // chosen, or null when the list is empty.
            gatewayMcuModel.OtaSubId = gatewayMcuModel.OtaSubIdList.FirstOrDefault(p => p.Key == temKey);

            if (gatewayMcuModel.OtaSubId == null && gatewayMcuModel.OtaSubIdList.Count > 0)
            {
                gatewayMcuModel.OtaSubId = gatewayMcuModel.OtaSubIdList[0];
            }

            // The shown version follows the selected OTA device. For example, selecting "0001"
            // with Ver "1.0.2" shows 1.0.2, and no match shows an empty string.
            var temp = _gatewayMcuModel.subdevicesDPList.FirstOrDefault(p => p.subid == gatewayMcuModel.OtaSubId?.Key);
            gatewayMcuModel.SubDevVersion = temp?.Ver ?? "";
        }

        /// <summary>
        /// 选中版本变动设备
        /// </summary>
        private void SelectOtaSubId()
        {
            // An empty add list changes no entries. It only reselects the OTA item and refreshes
            // the version of the newly chosen device.
            SetOtaSubIdList(new List<string>(), true);
        }

        /// <summary>
        /// 发送DP点更新通知
        /// </summary>
        private void SendDpChangeInfo()
        {
            // The whole current list is sent each time, not just the change, and entries may carry
            // a null DataPoint.
            List<SubDevTempDpModel> dpList = new List<SubDevTempDpModel>();
            _gatewayMcuModel.subdevicesDPList.ForEach(p =>
            {
                var temModel = new SubDevTempDpModel() { SubId = p.subid, DataPoint = p.dpModel };
                dpList.Add(temModel);
            });
            // The same list goes to both the exception view and the data-point view, under their
            // "_Dev" tokens.
            Messenger.Default.Send(dpList, DpExceptionName + "_Dev");
            Messenger.Default.Send(dpList, DataPointName + "_Dev");
        }

        /// <summary>
        /// 查看子设备详细信息
        /// </summary>
        private void ViewSubDev()
        {
            if (string.IsNullOrEmpty(gatewayMcuModel.curSubID))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }

            // If the id is not in the list, the detail window receives null.
            var data = _gatewayMcuModel.subdevicesDPList?.FirstOrDefault(p => p.subid == gatewayMcuModel.curSubID);
            McuSubDevDetailWin view = new McuSubDevDetailWin(data);
            view.ShowDialog();
        }

        /// <summary>
        /// 修改子设备DP
        /// </summary>
        private void ModifySubDevDp()
        {
            if (string.IsNullOrEmpty(gatewayMcuModel.curSubID))
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoSelectedSubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            var tempList = new List<UiSubDevInfo>();
            var tempModel = new UiSubDevInfo { SubId = gatewayMcuModel.curSubID};
            tempList.Add(tempModel);
            // The import dialog is given a single row for the current sub-id, so only FileList[0]
            // is read afterwards.
            ImportDpFileWin dpFileWin = new ImportDpFileWin(tempList);

            if (dpFileWin.ShowDialog() != true)
            {
                return;
            }

            // The lookup runs after the dialog closes, so a device removed while the dialog was
            // open is reported as missing.
            var subModel = _gatewayMcuModel.subdevicesDPList?.Find(p => p.subid == gatewayMcuModel.curSubID);
            if (subModel == null)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["ErrTip_NoMemorySubDev"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            //修改子设备DP
            try
            {
                // An empty path clears the DP model and, below, the device key. A file that fails
                // to parse is logged and reported, and the device keeps its old DP model.
                subModel.dpModel = string.IsNullOrEmpty(dpFileWin.FileList[0].DpFilePath) ? null : Function.JsonDiserialData<DpModel>(dpFileWin.FileList[0].DpFilePath);
                subModel.DpFilePath = dpFileWin.FileList[0].DpFilePath;
                subModel.devkey = subModel.dpModel == null ? "" : subModel.dpModel.Pro_Key;
                SendDpChangeInfo();
            }
            catch(Exception e)
            {
                CommonPara.Log.Info(CommonPara.DebugMcuName + "-导入DP文件错误：" + e);
                var info = SingletonInfo.GetInstance().globalresdic["ErrTip_DpFileImportErr"].ToString()+"\r\n"+ dpFileWin.FileList[0].DpFilePath;
                Messenger.Default.Send(info, MessengerCmd.SendCommonMessageShow);
            }
        }
        #endregion
    }
}
