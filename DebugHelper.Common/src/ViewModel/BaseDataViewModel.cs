/*
 * Gives view models two kinds of shared help: combo box option lists, each entry pairing an enum
 * or int key with display text looked up by resource key in SingletonInfo's globalresdic, and
 * background loops that push commands through caller-supplied delegates. InitDataSet should run
 * first, because it loads sendDataSetModel from the settings file, and that model chooses single
 * or timed sending, per-command or combined data format, and the gaps that GetInterval and
 * GetTiming parse in milliseconds. The send methods run their loops on Task.Run tasks, sleep
 * between sends, and end after one pass, when isStopSend is set, or on a stop condition of their
 * own. The busy flags isReporting, isDowning and isAtSendDpException refuse a second run of the
 * same kind while one is active, and each is released when its run ends. During the first pass of
 * a report, SetCurrentDpValue decodes each sent command and writes its value into the matching
 * dataPoint entry.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DebugHelper.Common.ViewModel
{
    /// <summary>
    /// Subclasses keep the transport itself. They pass methods matching SendHexCmdHandler,
    /// ReportDpInfoHandler or DownDpInfoHandler into the send methods, and this base wraps those
    /// calls in the settings-driven loops, sleeps, busy flags and error reporting.
    /// </summary>
    public class BaseDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Data-point definitions whose Dp_Data entries get CurrentVal written by
        /// SetCurrentDpValue. While it is null or has no entries, reporting still sends, but no
        /// current value is updated.
        /// </summary>
        protected DpModel dataPoint { get; set; }
        protected SerialPortModel serialPortModel { get; set; }
        protected bool isStart { get; set; } = false;
        /// <summary>
        /// Send settings loaded by InitDataSet, null until a settings file is read. While null,
        /// SendHexCmdInfo sends nothing, ReportDpInfo and DownDpInfo log a warning and return, and
        /// GetInterval and GetTiming fall back to their defaults. SendDpExceptionCmd sends one
        /// round before its settings read throws.
        /// </summary>
        protected SendDataSetModel sendDataSetModel { get; set; }
        /// <summary>
        /// Busy flag for ReportDpInfo. It is set before the task starts and cleared in the task's
        /// finally block or on the unmatched-format path. A second call while a report loop runs
        /// only shows the Reporting text.
        /// </summary>
        protected bool isReporting = false;
        /// <summary>
        /// Busy flag for DownDpInfo, with the same set and clear rules as isReporting. A refused
        /// call shows the Downing text.
        /// </summary>
        protected bool isDowning = false;
        /// <summary>
        /// Stop request read by every send loop in this class. Each loop checks it before its next
        /// round, and SendHexCmdInfo's single mode and SendDpExceptionCmd also check it before each
        /// item, so a send already handed to a delegate still completes.
        /// </summary>
        protected bool isStopSend { get; set; } = false;
        /// <summary>
        /// Stop request for SendDpExceptionCmd only. StopSendDpExceptionCmd sets it, and each new
        /// exception task resets it to false when it begins.
        /// </summary>
        protected bool isStopDpException = false;
        /// <summary>
        /// Busy flag for SendDpExceptionCmd, set and cleared inside the task itself.
        /// </summary>
        private bool isAtSendDpException = false;
        public string SerialPortName { get; set; }

        public string ToMainShowMsgUCId { get; set; }

        public string DataPointName { get; set; }

        public string HexSendName { get; set; }

        public string DpExceptionName { get; set; }

        /// <summary>
        /// Loads send settings from the path FileHelp.SettingPath returns. When given a model, it
        /// switches that model's test section on or off to match TestFuncStatus. Call it before any
        /// send method, since they all read sendDataSetModel.
        /// </summary>
        protected void InitDataSet(BaseDataModel model = null)
        {
            // When no settings file exists, sendDataSetModel keeps whatever it held before, which
            // is null on a fresh instance.
            if (File.Exists(FileHelp.SettingPath()))
            {
                sendDataSetModel = Function.ReadConfig<SendDataSetModel>(FileHelp.SettingPath());
            }
            // Both values are needed. Without a model there is nothing to set, and without
            // settings IsShowTest keeps its current value instead of being forced to false.
            if (model != null && sendDataSetModel != null)
            {
                // Only EnabledState.Enable shows the test section; every other TestFuncStatus
                // value hides it.
                model.IsShowTest = sendDataSetModel.TestFuncStatus == EnabledState.Enable;
            }
        }

        /// <summary>
        /// Ends a running SendDpExceptionCmd loop at its next check, which comes before each item
        /// and before each round. Calling it while no exception task runs has no lasting effect,
        /// because the next task clears the flag when it starts.
        /// </summary>
        protected void StopSendDpExceptionCmd(bool msg)
        {
            isStopDpException = true;
        }

        /// <summary>
        /// Each Get...List method builds a fresh ObservableCollection per call. Entries appear in
        /// Add order, and DisplayName text is read from SingletonInfo's globalresdic by resource
        /// key, so the text follows whatever language that dictionary holds. This list offers
        /// Success, then Fail.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<ResultType>> GetResultDataList()
        {
            ObservableCollection<ComboBoxInfoModel<ResultType>> dataList = new ObservableCollection<ComboBoxInfoModel<ResultType>>();
            ComboBoxInfoModel<ResultType> cbm = new ComboBoxInfoModel<ResultType>
            {
                Key = ResultType.Success,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Success"].ToString()
            };
            ComboBoxInfoModel<ResultType> cbm2 = new ComboBoxInfoModel<ResultType>
            {
                Key = ResultType.Fail,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Fail"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Two function test error choices: NoSsid first, NoKey second.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> GetFuncTestErrorDataList()
        {
            ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> dataList = new ObservableCollection<ComboBoxInfoModel<FuncTestErrType>>();
            ComboBoxInfoModel<FuncTestErrType> cbm = new ComboBoxInfoModel<FuncTestErrType>
            {
                Key = FuncTestErrType.NoSsid,
                DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOSSID"].ToString()
            };
            ComboBoxInfoModel<FuncTestErrType> cbm2 = new ComboBoxInfoModel<FuncTestErrType>
            {
                Key = FuncTestErrType.NoKey,
                DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_WIFIFunctionTestNOKEY"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Five upgrade request choices with int keys 0 to 4. Each key is paired with the resource
        /// whose name ends in the same digit; for example, key 2 goes with FirmwareUpgradeReqMsg2.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetModuleUpgradeReqList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>();
            ComboBoxInfoModel<int> cbm = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString()
            };
            ComboBoxInfoModel<int> cbm2 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString()
            };
            ComboBoxInfoModel<int> cbm3 = new ComboBoxInfoModel<int>
            {
                Key = 2,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString()
            };
            ComboBoxInfoModel<int> cbm4 = new ComboBoxInfoModel<int>
            {
                Key = 3,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString()
            };
            ComboBoxInfoModel<int> cbm5 = new ComboBoxInfoModel<int>
            {
                Key = 4,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            dataList.Add(cbm5);
            return dataList;
        }
        /// <summary>
        /// Builds the same five key and resource pairs as GetModuleUpgradeReqList, but as separate
        /// collection and entry objects, so changing one list does not touch the other.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetMcuUpgradeReqList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>();
            ComboBoxInfoModel<int> cbm = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg0"].ToString()
            };
            ComboBoxInfoModel<int> cbm2 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg1"].ToString()
            };
            ComboBoxInfoModel<int> cbm3 = new ComboBoxInfoModel<int>
            {
                Key = 2,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg2"].ToString()
            };
            ComboBoxInfoModel<int> cbm4 = new ComboBoxInfoModel<int>
            {
                Key = 3,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg3"].ToString()
            };
            ComboBoxInfoModel<int> cbm5 = new ComboBoxInfoModel<int>
            {
                Key = 4,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FirmwareUpgradeReqMsg4"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            dataList.Add(cbm5);
            return dataList;
        }
        /// <summary>
        /// A one-entry list: key 0 with the NotConnectRoute text.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetRssiQueryErrorDataList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>
            {
                new ComboBoxInfoModel<int>
                {
                    Key = 0,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["NotConnectRoute"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// Binding status choices. With isMesh false the list is unbind, bindUnconnect,
        /// bindConnect. With isMesh true, bindUnconnect is left out, so bindConnect moves from
        /// position 2 to position 1, and a selection should be matched by Key, not by index.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<BLEModelStatus>> GetWorkStatusList(bool isMesh = false)
        {
            ObservableCollection<ComboBoxInfoModel<BLEModelStatus>> dataList = new ObservableCollection<ComboBoxInfoModel<BLEModelStatus>>
            {
                new ComboBoxInfoModel<BLEModelStatus>
                {
                    Key = BLEModelStatus.unbind,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["BLE_Unbound"].ToString()
                }
            };
            if (!isMesh)
            {
                ComboBoxInfoModel<BLEModelStatus> cbm2 = new ComboBoxInfoModel<BLEModelStatus>
                {
                    Key = BLEModelStatus.bindUnconnect,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["BLE_BindedNotConnected"].ToString()
                };
                dataList.Add(cbm2);
            }
            ComboBoxInfoModel<BLEModelStatus> cbm3 = new ComboBoxInfoModel<BLEModelStatus>
            {
                Key = BLEModelStatus.bindConnect,
                DisplayName = SingletonInfo.GetInstance().globalresdic["BLE_BindedConnected"].ToString()
            };
            dataList.Add(cbm3);
            return dataList;
        }
        /// <summary>
        /// Key 0 is YES and key 1 is NO, so a key cast to bool would read YES as false; compare
        /// keys instead.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetYesNoList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>();
            ComboBoxInfoModel<int> cbm = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["YES"].ToString()
            };
            ComboBoxInfoModel<int> cbm2 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NO"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Time format choices: CustomTime first, UnixTime second.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<RealTimeType>> GetRealTimeList()
        {
            ObservableCollection<ComboBoxInfoModel<RealTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<RealTimeType>>();
            ComboBoxInfoModel<RealTimeType> cbm = new ComboBoxInfoModel<RealTimeType>
            {
                Key = RealTimeType.CustomTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["CustomTime"].ToString()
            };
            ComboBoxInfoModel<RealTimeType> cbm2 = new ComboBoxInfoModel<RealTimeType>
            {
                Key = RealTimeType.UnixTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["UnixTime"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Low-power switch choices: key 0 carries the CloseLowPower text and key 1 the
        /// OpenLowPower text.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetEnabledLowPowerList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>();
            ComboBoxInfoModel<int> cbm = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["CloseLowPower"].ToString()
            };
            ComboBoxInfoModel<int> cbm2 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["OpenLowPower"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Same 0-off, 1-on layout as GetEnabledLowPowerList, using the CloseModuleCalc and
        /// OpenModuleCalc texts.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<int>> GetEnabledSystemCalcList()
        {
            ObservableCollection<ComboBoxInfoModel<int>> dataList = new ObservableCollection<ComboBoxInfoModel<int>>();
            ComboBoxInfoModel<int> cbm = new ComboBoxInfoModel<int>
            {
                Key = 0,
                DisplayName = SingletonInfo.GetInstance().globalresdic["CloseModuleCalc"].ToString()
            };
            ComboBoxInfoModel<int> cbm2 = new ComboBoxInfoModel<int>
            {
                Key = 1,
                DisplayName = SingletonInfo.GetInstance().globalresdic["OpenModuleCalc"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Work mode choices: ModuleWorkModel.MCUandModule shown with the WifiModeCo text, then
        /// ModuleSigle shown with WifiModeSf.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<ModuleWorkModel>> GetWorkModeList()
        {
            ObservableCollection<ComboBoxInfoModel<ModuleWorkModel>> dataList = new ObservableCollection<ComboBoxInfoModel<ModuleWorkModel>>();
            ComboBoxInfoModel<ModuleWorkModel> cbm = new ComboBoxInfoModel<ModuleWorkModel>
            {
                Key = ModuleWorkModel.MCUandModule,
                DisplayName = SingletonInfo.GetInstance().globalresdic["WifiModeCo"].ToString()
            };
            ComboBoxInfoModel<ModuleWorkModel> cbm2 = new ComboBoxInfoModel<ModuleWorkModel>
            {
                Key = ModuleWorkModel.ModuleSigle,
                DisplayName = SingletonInfo.GetInstance().globalresdic["WifiModeSf"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Report type choices: AsyncModel first, SyncModel second.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<ReportModel>> GetReportTypeList()
        {
            ObservableCollection<ComboBoxInfoModel<ReportModel>> dataList = new ObservableCollection<ComboBoxInfoModel<ReportModel>>();
            ComboBoxInfoModel<ReportModel> cbm = new ComboBoxInfoModel<ReportModel>
            {
                Key = ReportModel.AsyncModel,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ReportAsyn"].ToString()
            };
            ComboBoxInfoModel<ReportModel> cbm2 = new ComboBoxInfoModel<ReportModel>
            {
                Key = ReportModel.SyncModel,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ReportSync"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Report method choices: Active, then Passive.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<ReportMode>> GetReportMethodList()
        {
            ObservableCollection<ComboBoxInfoModel<ReportMode>> dataList = new ObservableCollection<ComboBoxInfoModel<ReportMode>>();
            ComboBoxInfoModel<ReportMode> cbm = new ComboBoxInfoModel<ReportMode>
            {
                Key = ReportMode.Active,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Active"].ToString()
            };
            ComboBoxInfoModel<ReportMode> cbm2 = new ComboBoxInfoModel<ReportMode>
            {
                Key = ReportMode.Passive,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Passive"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Processing choices: Accumulation shown with the ContinueToAccumulate text, then ClearID
        /// shown with ClearId.
        /// </summary>
        protected ObservableCollection<ComboBoxInfoModel<ProcessingMode>> GetProcessingModeList()
        {
            ObservableCollection<ComboBoxInfoModel<ProcessingMode>> dataList = new ObservableCollection<ComboBoxInfoModel<ProcessingMode>>();
            ComboBoxInfoModel<ProcessingMode> cbm = new ComboBoxInfoModel<ProcessingMode>
            {
                Key = ProcessingMode.Accumulation,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ContinueToAccumulate"].ToString()
            };
            ComboBoxInfoModel<ProcessingMode> cbm2 = new ComboBoxInfoModel<ProcessingMode>
            {
                Key = ProcessingMode.ClearID,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ClearId"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// 获取每包数据大小列表
        /// </summary>
        /// <param name="isAdd128"></param>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<GetPackageSize>> GetEveryPackageSizeList(bool isAdd128 = false)
        {
            // Package size choices. The 256, 512 and 1024 entries always appear. isAdd128 puts a
            // 128 entry in front, which makes four entries and moves 256 from position 0 to
            // position 1.
            ObservableCollection<ComboBoxInfoModel<GetPackageSize>> dataList = new ObservableCollection<ComboBoxInfoModel<GetPackageSize>>();
            if (isAdd128)
            {
                // The size labels are literal digits, not resource lookups, so they read the same
                // in every language.
                ComboBoxInfoModel<GetPackageSize> cbm = new ComboBoxInfoModel<GetPackageSize>
                {
                    Key = GetPackageSize.Byte128,
                    DisplayName = "128"
                };
                dataList.Add(cbm);
            }
            ComboBoxInfoModel<GetPackageSize> cbm2 = new ComboBoxInfoModel<GetPackageSize>
            {
                Key = GetPackageSize.Byte256,
                DisplayName = "256"
            };
            ComboBoxInfoModel<GetPackageSize> cbm3 = new ComboBoxInfoModel<GetPackageSize>
            {
                Key = GetPackageSize.Byte512,
                DisplayName = "512"
            };
            ComboBoxInfoModel<GetPackageSize> cbm4 = new ComboBoxInfoModel<GetPackageSize>
            {
                Key = GetPackageSize.Byte1024,
                DisplayName = "1024"
            };
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            return dataList;
        }
        /// <summary>
        /// 获取设备网络状态数据
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<DevNetStatus>> GetDevNetStatusList()
        {
            // Six network status entries in fixed order, EZ through LowPower. They are paired in
            // turn with the resources GateWay_DevicesNetStatus1 to GateWay_DevicesNetStatus6.
            ObservableCollection<ComboBoxInfoModel<DevNetStatus>> dataList = new ObservableCollection<ComboBoxInfoModel<DevNetStatus>>
            {
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.EZ,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus1"].ToString()
                },
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.AP,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus2"].ToString()
                },
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.NotConnectedRoute,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus3"].ToString()
                },
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.ConnectedRoute,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus4"].ToString()
                },
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.ConnectedCloud,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus5"].ToString()
                },
                new ComboBoxInfoModel<DevNetStatus>
                {
                    Key = DevNetStatus.LowPower,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["GateWay_DevicesNetStatus6"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取天气测试错误原因列表
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<OpenWeatherErrType>> GetOpenWeatherErrList()
        {
            // Two error choices for the weather test: IllegalData, then AbnormalErr.
            ObservableCollection<ComboBoxInfoModel<OpenWeatherErrType>> dataList = new ObservableCollection<ComboBoxInfoModel<OpenWeatherErrType>>
            {
                new ComboBoxInfoModel<OpenWeatherErrType>
                {
                    Key = OpenWeatherErrType.IllegalData,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["IllegalData"].ToString()
                },
                new ComboBoxInfoModel<OpenWeatherErrType>
                {
                    Key = OpenWeatherErrType.AbnormalErr,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["AbnormalErr"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取天气信息发送错误原因列表
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<SendWeatherErrType>> GetSendWeatherErrList()
        {
            // A single choice: NoAuthority.
            ObservableCollection<ComboBoxInfoModel<SendWeatherErrType>> dataList = new ObservableCollection<ComboBoxInfoModel<SendWeatherErrType>>
            {
                new ComboBoxInfoModel<SendWeatherErrType>
                {
                    Key = SendWeatherErrType.NoAuthority,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["NoAuthority"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取串口网络结果数据
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<SerialPortNetType>> GetSerialPortNetResultList()
        {
            // Four result choices, ReceivedSuccess first and OtherErr last; the collection
            // initializer shows them in the order written.
            ObservableCollection<ComboBoxInfoModel<SerialPortNetType>> dataList = new ObservableCollection<ComboBoxInfoModel<SerialPortNetType>>
            {
                new ComboBoxInfoModel<SerialPortNetType>
                {
                    Key = SerialPortNetType.ReceivedSuccess,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["DataReceivedSuc"].ToString()
                },
                new ComboBoxInfoModel<SerialPortNetType>
                {
                    Key = SerialPortNetType.NotInNet,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["NotInNetwork"].ToString()
                },
                new ComboBoxInfoModel<SerialPortNetType>
                {
                    Key = SerialPortNetType.JsonDataErr,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["JsonDataErr"].ToString()
                },
                new ComboBoxInfoModel<SerialPortNetType>
                {
                    Key = SerialPortNetType.OtherErr,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["OtherErr"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取功能测试类型数据
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<FuncTestType>> GetFuncTestTypeList()
        {
            // Two function test types: ScanSpecifiedRoutes, then ConnectSpecifiedRoutes.
            ObservableCollection<ComboBoxInfoModel<FuncTestType>> dataList = new ObservableCollection<ComboBoxInfoModel<FuncTestType>>
            {
                new ComboBoxInfoModel<FuncTestType>
                {
                    Key = FuncTestType.ScanSpecifiedRoutes,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["ScanSpecifiedRoutes"].ToString()
                },
                new ComboBoxInfoModel<FuncTestType>
                {
                    Key = FuncTestType.ConnectSpecifiedRoutes,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["ConnectSpecifiedRoutes"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取红外转发器状态数据
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<InfraredStatus>> GetInfraredStatusList()
        {
            // Four status choices in order: AtSend, EndSend, StartLearn, EndLearn.
            ObservableCollection<ComboBoxInfoModel<InfraredStatus>> dataList = new ObservableCollection<ComboBoxInfoModel<InfraredStatus>>
            {
                new ComboBoxInfoModel<InfraredStatus>
                {
                    Key = InfraredStatus.AtSend,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["InfraredSending"].ToString()
                },
                new ComboBoxInfoModel<InfraredStatus>
                {
                    Key = InfraredStatus.EndSend,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["InfraredEnd"].ToString()
                },
                new ComboBoxInfoModel<InfraredStatus>
                {
                    Key = InfraredStatus.StartLearn,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["InfraredStartLearn"].ToString()
                },
                new ComboBoxInfoModel<InfraredStatus>
                {
                    Key = InfraredStatus.EndLearn,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["InfraredEndLearn"].ToString()
                }
            };
            return dataList;
        }
        /// <summary>
        /// 获取数据通道网络结果数据
        /// </summary>
        /// <returns></returns>
        protected ObservableCollection<ComboBoxInfoModel<StreamResultType>> GetTransStreamResultList(bool isTrans = false)
        {
            // Result choices in this order: Success, NoFunc, NoConnect, TimeOut. All four appear
            // whatever isTrans is.
            ObservableCollection<ComboBoxInfoModel<StreamResultType>> dataList = new ObservableCollection<ComboBoxInfoModel<StreamResultType>>
            {
                new ComboBoxInfoModel<StreamResultType>
                {
                    Key = StreamResultType.Success,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["Success"].ToString()
                }
            };
            ComboBoxInfoModel<StreamResultType> cbm2 = new ComboBoxInfoModel<StreamResultType>
            {
                Key = StreamResultType.NoFunc,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NoStreamFunc"].ToString()
            };
            dataList.Add(cbm2);
            ComboBoxInfoModel<StreamResultType> cbm3 = new ComboBoxInfoModel<StreamResultType>
            {
                Key = StreamResultType.NoConnect,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NoConnectSever"].ToString()
            };
            dataList.Add(cbm3);
            ComboBoxInfoModel<StreamResultType> cbm4 = new ComboBoxInfoModel<StreamResultType>
            {
                Key = StreamResultType.TimeOut,
                DisplayName = SingletonInfo.GetInstance().globalresdic["SendTimeOut"].ToString()
            };
            dataList.Add(cbm4);
            // Only with isTrans is LenError appended, as a fifth entry, so it never shifts the
            // positions of the first four.
            if (isTrans)
            {
                ComboBoxInfoModel<StreamResultType> cbm5 = new ComboBoxInfoModel<StreamResultType>
                {
                    Key = StreamResultType.LenError,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["TransLenErr"].ToString()
                };
                dataList.Add(cbm5);
            }
            return dataList;
        }
        /// <summary>
        /// Builds fifteen ExceptionType choices with None first. Unlike most of the list builders
        /// above, this method is public.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ExceptionType>> GetExceptionTypeListList()
        {
            ObservableCollection<ComboBoxInfoModel<ExceptionType>> dataList = new ObservableCollection<ComboBoxInfoModel<ExceptionType>>();
            ComboBoxInfoModel<ExceptionType> cbm = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.None,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NoErr"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm2 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.Header,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXHeader"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm3 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.Version,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXVersion"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm4 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.Cmd,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXCmd"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm5 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.DataLen,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXDataLen"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm6 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.DataId,
                DisplayName = SingletonInfo.GetInstance().globalresdic["DpIdErr"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm7 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.DataType,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXDataType"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm8 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.FuncLen,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FuncLenErr"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm9 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.FuncCmd,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FuncCmdErr"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm10 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.CheckSum,
                DisplayName = SingletonInfo.GetInstance().globalresdic["debug_EXCheckSum"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm11 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.AddRandom,
                DisplayName = SingletonInfo.GetInstance().globalresdic["AddRandom"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm12 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.AppendRandom,
                DisplayName = SingletonInfo.GetInstance().globalresdic["AppendRandom"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm13 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.FrontAdd,
                DisplayName = SingletonInfo.GetInstance().globalresdic["FrontAdd"].ToString()
            };
            // ExceptionType.Double is labelled with the LackOfCheckSum resource, not with one
            // named after Double.
            ComboBoxInfoModel<ExceptionType> cbm14 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.Double,
                DisplayName = SingletonInfo.GetInstance().globalresdic["LackOfCheckSum"].ToString()
            };
            ComboBoxInfoModel<ExceptionType> cbm15 = new ComboBoxInfoModel<ExceptionType>
            {
                Key = ExceptionType.Random256,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Random256"].ToString()
            };
            // Display order follows this Add sequence, which runs from cbm to cbm15, that is, from
            // None to Random256.
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            dataList.Add(cbm5);
            dataList.Add(cbm6);
            dataList.Add(cbm7);
            dataList.Add(cbm8);
            dataList.Add(cbm9);
            dataList.Add(cbm10);
            dataList.Add(cbm11);
            dataList.Add(cbm12);
            dataList.Add(cbm13);
            dataList.Add(cbm14);
            dataList.Add(cbm15);
            return dataList;
        }
        /// <summary>
        /// Data-point kinds: Normal labelled with NoRecordType, then Record labelled with
        /// RecordType.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DpDataType>> GetDpTypeList()
        {
            ObservableCollection<ComboBoxInfoModel<DpDataType>> dataList = new ObservableCollection<ComboBoxInfoModel<DpDataType>>();
            ComboBoxInfoModel<DpDataType> cbm = new ComboBoxInfoModel<DpDataType>
            {
                Key = DpDataType.Normal,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NoRecordType"].ToString()
            };
            ComboBoxInfoModel<DpDataType> cbm2 = new ComboBoxInfoModel<DpDataType>
            {
                Key = DpDataType.Record,
                DisplayName = SingletonInfo.GetInstance().globalresdic["RecordType"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Time source choices: MCUReport, then GetWay with the GetwayTime text.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DpTimeType>> GetTimeTypeList()
        {
            ObservableCollection<ComboBoxInfoModel<DpTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<DpTimeType>>();
            ComboBoxInfoModel<DpTimeType> cbm = new ComboBoxInfoModel<DpTimeType>
            {
                Key = DpTimeType.MCUReport,
                DisplayName = SingletonInfo.GetInstance().globalresdic["MCUReport"].ToString()
            };
            ComboBoxInfoModel<DpTimeType> cbm2 = new ComboBoxInfoModel<DpTimeType>
            {
                Key = DpTimeType.GetWay,
                DisplayName = SingletonInfo.GetInstance().globalresdic["GetwayTime"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Three time choices: None with the Null text, then Local, then Green.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<WiFiDoorLockDpTimeType>> GetTimeTypeExList()
        {
            ObservableCollection<ComboBoxInfoModel<WiFiDoorLockDpTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<WiFiDoorLockDpTimeType>>();
            ComboBoxInfoModel<WiFiDoorLockDpTimeType> cbm = new ComboBoxInfoModel<WiFiDoorLockDpTimeType>
            {
                Key = WiFiDoorLockDpTimeType.None,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Null"].ToString()
            };
            ComboBoxInfoModel<WiFiDoorLockDpTimeType> cbm2 = new ComboBoxInfoModel<WiFiDoorLockDpTimeType>
            {
                Key = WiFiDoorLockDpTimeType.Local,
                DisplayName = SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString()
            };
            ComboBoxInfoModel<WiFiDoorLockDpTimeType> cbm3 = new ComboBoxInfoModel<WiFiDoorLockDpTimeType>
            {
                Key = WiFiDoorLockDpTimeType.Green,
                DisplayName = SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            return dataList;
        }
        /// <summary>
        /// Time choices with ModuleReport first and McuReport last. isSingle drops the None entry,
        /// so the list shrinks from three entries to two and McuReport moves from position 2 to
        /// position 1.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<BleDoorLockDpTimeType>> GetBleDoorLockDpTimeList(bool isSingle = false)
        {
            ObservableCollection<ComboBoxInfoModel<BleDoorLockDpTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<BleDoorLockDpTimeType>>();
            ComboBoxInfoModel<BleDoorLockDpTimeType> cbm = new ComboBoxInfoModel<BleDoorLockDpTimeType>
            {
                Key = BleDoorLockDpTimeType.ModuleReport,
                DisplayName = SingletonInfo.GetInstance().globalresdic["ModuleTime"].ToString()
            };
            dataList.Add(cbm);
            if (!isSingle)
            {
                ComboBoxInfoModel<BleDoorLockDpTimeType> cbm2 = new ComboBoxInfoModel<BleDoorLockDpTimeType>
                {
                    Key = BleDoorLockDpTimeType.None,
                    DisplayName = SingletonInfo.GetInstance().globalresdic["NullTime"].ToString()
                };
                dataList.Add(cbm2);
            }
            ComboBoxInfoModel<BleDoorLockDpTimeType> cbm3 = new ComboBoxInfoModel<BleDoorLockDpTimeType>
            {
                Key = BleDoorLockDpTimeType.McuReport,
                DisplayName = SingletonInfo.GetInstance().globalresdic["MCUTime"].ToString()
            };
            dataList.Add(cbm3);
            return dataList;
        }
        /// <summary>
        /// Two choices: NoWithLocalTime, then WithLocalTime.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<WiFiLowPowerDpTimeType>> GetWiFiLowPowerDpTimeList()
        {
            ObservableCollection<ComboBoxInfoModel<WiFiLowPowerDpTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<WiFiLowPowerDpTimeType>>();
            ComboBoxInfoModel<WiFiLowPowerDpTimeType> cbm = new ComboBoxInfoModel<WiFiLowPowerDpTimeType>
            {
                Key = WiFiLowPowerDpTimeType.NoWithLocalTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NoWithLocalTime"].ToString()
            };
            ComboBoxInfoModel<WiFiLowPowerDpTimeType> cbm2 = new ComboBoxInfoModel<WiFiLowPowerDpTimeType>
            {
                Key = WiFiLowPowerDpTimeType.WithLocalTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["WithLocalTime"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Four time choices: NoTime with the NullTime text, then LocalTime, GreenTime and
        /// Timestamp.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GatewayDpTimeType>> GetGatewayDpTimeList()
        {
            ObservableCollection<ComboBoxInfoModel<GatewayDpTimeType>> dataList = new ObservableCollection<ComboBoxInfoModel<GatewayDpTimeType>>();
            ComboBoxInfoModel<GatewayDpTimeType> cbm = new ComboBoxInfoModel<GatewayDpTimeType>
            {
                Key = GatewayDpTimeType.NoTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NullTime"].ToString()
            };
            ComboBoxInfoModel<GatewayDpTimeType> cbm2 = new ComboBoxInfoModel<GatewayDpTimeType>
            {
                Key = GatewayDpTimeType.LocalTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["LocalTime"].ToString()
            };
            ComboBoxInfoModel<GatewayDpTimeType> cbm3 = new ComboBoxInfoModel<GatewayDpTimeType>
            {
                Key = GatewayDpTimeType.GreenTime,
                DisplayName = SingletonInfo.GetInstance().globalresdic["GreenTime"].ToString()
            };
            ComboBoxInfoModel<GatewayDpTimeType> cbm4 = new ComboBoxInfoModel<GatewayDpTimeType>
            {
                Key = GatewayDpTimeType.Timestamp,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Timestamp"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            return dataList;
        }
        /// <summary>
        /// Connection choices: NotConnected first, Connected second.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ModuleNetStatus>> GetModuleNetStatusList()
        {
            ObservableCollection<ComboBoxInfoModel<ModuleNetStatus>> dataList = new ObservableCollection<ComboBoxInfoModel<ModuleNetStatus>>();
            ComboBoxInfoModel<ModuleNetStatus> cbm = new ComboBoxInfoModel<ModuleNetStatus>
            {
                Key = ModuleNetStatus.NotConnected,
                DisplayName = SingletonInfo.GetInstance().globalresdic["NotConnected"].ToString()
            };
            ComboBoxInfoModel<ModuleNetStatus> cbm2 = new ComboBoxInfoModel<ModuleNetStatus>
            {
                Key = ModuleNetStatus.Connected,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Connected"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            return dataList;
        }
        /// <summary>
        /// Sub-device kinds in the order ZigBee, Ble, Infrared, Other, using the Dict_ resource
        /// texts.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<SubDevType>> GetSubDevTypeList()
        {
            ObservableCollection<ComboBoxInfoModel<SubDevType>> dataList = new ObservableCollection<ComboBoxInfoModel<SubDevType>>();
            ComboBoxInfoModel<SubDevType> cbm = new ComboBoxInfoModel<SubDevType>
            {
                Key = SubDevType.ZigBee,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_ZigBee"].ToString()
            };
            ComboBoxInfoModel<SubDevType> cbm2 = new ComboBoxInfoModel<SubDevType>
            {
                Key = SubDevType.Ble,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_Ble"].ToString()
            };
            ComboBoxInfoModel<SubDevType> cbm3 = new ComboBoxInfoModel<SubDevType>
            {
                Key = SubDevType.Infrared,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_Infrared"].ToString()
            };
            ComboBoxInfoModel<SubDevType> cbm4 = new ComboBoxInfoModel<SubDevType>
            {
                Key = SubDevType.Other,
                DisplayName = SingletonInfo.GetInstance().globalresdic["Dict_Other"].ToString()
            };
            dataList.Add(cbm);
            dataList.Add(cbm2);
            dataList.Add(cbm3);
            dataList.Add(cbm4);
            return dataList;
        }
        /// <summary>
        /// Sends byte commands through the given handler on a background task, choosing single or
        /// timed sending from sendDataSetModel.DataSendmode. The method returns at once; failures
        /// inside the task are logged and shown through Messenger, not thrown to the caller. If the
        /// settings are missing or name another mode, nothing is sent and nothing is logged.
        /// </summary>
        protected void SendHexCmdInfo(List<byte[]> data, SendHexCmdHandler sendHexCmdHandler)
        {
            // A null or empty list is ignored without a log entry.
            if (data == null || data.Count <= 0)
            {
                return;
            }
            // A missing handler is only logged as a warning; no message reaches the UI.
            if (sendHexCmdHandler == null)
            {
                CommonPara.Log.Warn($"{CommonPara.DebugMcuName}-发送HexCmd数据，发送方法未注册");
                return;
            }
            // Read once on the calling thread, so changing the setting during a run does not
            // change the gap this run uses.
            int interval = GetInterval();
            //发送单次
            if (sendDataSetModel?.DataSendmode == DataSendMode.Single)
            {
                // Single mode makes one pass over data and sleeps interval milliseconds after each
                // command, including the last. Example: three commands with a 100 ms interval take
                // about 300 ms.
                Task.Run(() =>
                {
                    try
                    {
                        foreach (byte[] item in data)
                        {
                            // Checked before every command, so a stop takes effect between
                            // commands instead of only after the pass.
                            if (isStopSend)
                            {
                                return;
                            }
                            // The handler's bool result is not read, so a false return does not
                            // end the pass.
                            sendHexCmdHandler(item);
                            Thread.Sleep(interval);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonPara.Log.Error($"{CommonPara.DebugMcuName}-发送HexCmd的分段数据失败：{ex}");
                        // Only the exception text goes to the UI through the SendCommonMessageShow
                        // token; the full exception goes to the log.
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                });
                return;
            }
            //发送定时
            if (sendDataSetModel?.DataSendmode == DataSendMode.Timing)
            {
                // Timed mode repeats the whole list until stopped. It sleeps interval milliseconds
                // after each command and timeing milliseconds after each full pass.
                Task.Run(() =>
                {
                    // Read inside the task, unlike interval. A bad TimingTime falls back to
                    // CommonPara.DefaultSendTiming.
                    int timeing = GetTiming();
                    try
                    {
                        // Both isStopSend and the shared timeingsendflag must allow sending. If
                        // the flag is already false when the task starts, no command goes out.
                        while (!isStopSend && SingletonInfo.GetInstance().timeingsendflag)
                        {
                            // No stop condition is checked inside this pass. A stop request lets
                            // the current pass and the following timeing sleep finish before the
                            // loop ends.
                            foreach (byte[] item in data)
                            {
                                sendHexCmdHandler(item);
                                Thread.Sleep(interval);
                            }
                            Thread.Sleep(timeing);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any handler exception ends the timed loop for good; sending resumes only
                        // through a new call.
                        CommonPara.Log.Error($"{CommonPara.DebugMcuName}-发送HexCmd的组合数据失败：{ex}");
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                });
            }
        }
        /// <summary>
        /// Reports data-point commands through the handler on a background task. With Subsection
        /// format the handler gets each DPCmdInfo in turn; with Combination it gets one byte array
        /// joining every DpCmdBytes. The send mode decides whether one pass runs or passes repeat
        /// every GetTiming milliseconds. tType, dType and devId reach each handler call unchanged.
        /// </summary>
        protected void ReportDpInfo(List<DPCmdInfo> dpInfo, ReportDpInfoHandler reportDpInfoHandler, int tType = 0, DpDataType dType = DpDataType.Normal, string devId = "")
        {
            // Only one report run at a time. A second call shows the Reporting text and is
            // dropped, not queued.
            if (isReporting)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Reporting"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            // Set before Task.Run, so the guard is already in place when this method returns. The
            // task's finally block clears it.
            isReporting = true;
            // Captured by the lambdas so that only the first pass writes current values through
            // SetCurrentDpValue. Later passes in timed mode resend the same data without rewriting
            // them.
            bool first = true;
            // Both gaps are read here, before the task starts, and stay fixed for the whole run.
            int interval = GetInterval();
            int timein = GetTiming();
            //发送分段
            if (sendDataSetModel?.Dataformat == DataFormat.Subsection)
            {
                // Subsection format hands each DP to the handler separately and sleeps interval
                // milliseconds after each one.
                Task.Run(() =>
                {
                    try
                    {
                        // isStopSend is checked only at the top of each pass. List.ForEach has no
                        // early exit, so a stop request lets the current pass finish.
                        while (!isStopSend)
                        {
                            dpInfo.ForEach(p =>
                            {
                                reportDpInfoHandler(p, dType, tType, devId);
                                // On the first pass, each item's value is copied to dataPoint
                                // right after its own send, in list order.
                                if (first)
                                {
                                    SetCurrentDpValue(p);
                                }
                                Thread.Sleep(interval);
                            });
                            // Cleared after the whole first pass, not after the first item, so
                            // every item of that pass is recorded.
                            first = false;
                            // Single mode stops after one pass; Timing or any other value keeps
                            // looping. sendDataSetModel is non-null here, because the Dataformat
                            // check above passed.
                            if (sendDataSetModel.DataSendmode == DataSendMode.Single)
                            {
                                break;
                            }
                            // Gap between passes, added to the interval already slept after the
                            // last item. Example: with interval 100 and timing 1000, the last DP
                            // of one pass and the first DP of the next are about 1100 ms apart.
                            Thread.Sleep(timein);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonPara.Log.Error($"{CommonPara.DebugMcuName}-发送DP的分段数据失败：{ex}");
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                    finally
                    {
                        // Runs on every exit path, including a handler exception, so a failed run
                        // never leaves reporting blocked.
                        isReporting = false;
                    }
                });
                return;
            }
            if (sendDataSetModel?.Dataformat == DataFormat.Combination)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The combined payload is built once, before the loop, by joining
                        // DpCmdBytes in list order. Example: DPs of 5 and 8 bytes give one 13-byte
                        // array, sent on every pass.
                        List<byte> list = new List<byte>();
                        dpInfo.ForEach(p =>
                        {
                            list.AddRange(p.DpCmdBytes);
                        });
                        // This branch has no interval sleep. Each pass is one handler call, and
                        // only timein separates passes.
                        while (!isStopSend)
                        {
                            // ToArray makes a new array each pass, so a handler that keeps or
                            // changes the array it receives does not affect the next pass.
                            reportDpInfoHandler(list.ToArray(), dType, tType, devId);
                            if (first)
                            {
                                // On the first pass, current values for all DPs are written after
                                // the one combined handler call returns.
                                dpInfo.ForEach(p =>
                                {
                                    SetCurrentDpValue(p);
                                });
                            }
                            first = false;
                            if (sendDataSetModel.DataSendmode == DataSendMode.Single)
                            {
                                break;
                            }
                            Thread.Sleep(timein);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonPara.Log.Error($"{CommonPara.DebugMcuName}-发送DP的组合数据失败：{ex}");
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                    finally
                    {
                        isReporting = false;
                    }
                });
                return;
            }
            // Reached when the settings are missing or Dataformat is neither value. The flag is
            // cleared here because no task was started.
            CommonPara.Log.Warn($"{CommonPara.DebugMcuName}-上报DP点条件错误：{sendDataSetModel?.Dataformat}");
            isReporting = false;
        }
        /// <summary>
        /// Sends data-point commands through the down handler. It follows the same format and mode
        /// rules as ReportDpInfo, but passes only devId along and records no current values.
        /// </summary>
        protected void DownDpInfo(List<DPCmdInfo> dpInfo, DownDpInfoHandler downDpInfoHandler, string devId = "")
        {
            // Separate from isReporting, so a report run and a down run can go on at the same
            // time, but two down runs cannot.
            if (isDowning)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Downing"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            isDowning = true;
            int interval = GetInterval();
            // As in ReportDpInfo, both gaps keep the values read here for the whole run.
            int timein = GetTiming();
            //下发分段
            if (sendDataSetModel?.Dataformat == DataFormat.Subsection)
            {
                // Subsection format hands each DPCmdInfo object to the handler and sleeps interval
                // milliseconds after each one.
                Task.Run(() =>
                {
                    try
                    {
                        while (!isStopSend)
                        {
                            dpInfo.ForEach(p =>
                            {
                                downDpInfoHandler(p, devId);
                                Thread.Sleep(interval);
                            });
                            // Only Single ends after one pass. Other modes repeat after timein
                            // milliseconds until isStopSend is set.
                            if (sendDataSetModel.DataSendmode == DataSendMode.Single)
                            {
                                break;
                            }
                            Thread.Sleep(timein);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Entries on this path are tagged with DebugCloudName, while the report
                        // path uses DebugMcuName, which tells the two apart in the log.
                        CommonPara.Log.Error($"{CommonPara.DebugCloudName}-发送DP的分段数据失败：{ex}");
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                    finally
                    {
                        isDowning = false;
                    }
                });
                return;
            }
            if (sendDataSetModel?.Dataformat == DataFormat.Combination)
            {
                Task.Run(() =>
                {
                    try
                    {
                        // The combined array is built once from every DpCmdBytes, in order, and
                        // resent unchanged on each pass.
                        List<byte> list = new List<byte>();
                        dpInfo.ForEach(p =>
                        {
                            list.AddRange(p.DpCmdBytes);
                        });
                        while (!isStopSend)
                        {
                            // The handler receives a byte array here but a DPCmdInfo in the
                            // Subsection branch, so it must accept both through its object
                            // parameter.
                            downDpInfoHandler(list.ToArray(), devId);
                            if (sendDataSetModel.DataSendmode == DataSendMode.Single)
                            {
                                break;
                            }
                            Thread.Sleep(timein);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonPara.Log.Error($"{CommonPara.DebugCloudName}-发送DP的组合数据失败：{ex}");
                        Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                    }
                    finally
                    {
                        // Cleared on every exit, so a failed or stopped run never blocks the next
                        // DownDpInfo call.
                        isDowning = false;
                    }
                });
                return;
            }
            // Missing settings or an unknown format end here without starting a task, so the flag
            // is released at once.
            CommonPara.Log.Warn($"{CommonPara.DebugCloudName}-下发DP点条件错误：{sendDataSetModel?.Dataformat}");
            isDowning = false;
        }
        /// <summary>
        /// 发送DP上下行异常指令
        /// </summary>
        /// <param name="dpList">异常命令</param>
        /// <param name="sendHexCmdHandler">发送16进制指令的委托</param>
        protected void SendDpExceptionCmd(List<string> dpList, SendHexCmdHandler sendHexCmdHandler)
        {
            // Converts each hex string with Function.HexStringToBytesEx and sends it through the
            // handler on a background task. It runs once, or repeatedly until stopped or until the
            // Specified duration runs out. Unlike the other send methods, it sleeps only between
            // rounds, never between items. A call made while a run is active shows the Sending
            // text and returns.
            if (isAtSendDpException)
            {
                Messenger.Default.Send(SingletonInfo.GetInstance().globalresdic["Sending"].ToString(), MessengerCmd.SendCommonMessageShow);
                return;
            }
            Task.Run(() =>
             {
                 try
                 {
                     // Set and cleared within the task; the finally block releases it on every
                     // exit.
                     isAtSendDpException = true;
                     // Resetting here means a StopSendDpExceptionCmd call made before this task
                     // starts does not cancel the new run.
                     isStopDpException = false;
                     // Holds elapsed time in milliseconds, grown by timeing each round, for the
                     // Specified duration check below.
                     long continueHours = 0;
                     // Read once per run. A bad or missing TimingTime falls back to the default.
                     int timeing = GetTiming();
                     while (true)
                     {
                         // Checked at the start of each round. Either the dedicated stop or the
                         // general isStopSend ends the run.
                         if (isStopDpException || isStopSend)
                         {
                             return;
                         }
                         dpList.ForEach(p =>
                         {
                             // This return leaves only the lambda for the current item. ForEach
                             // continues, but each remaining item hits the same check and is
                             // skipped, and the outer check then ends the loop.
                             if (isStopDpException || isStopSend)
                             {
                                 return;
                             }
                             // Each string is converted again on every round. An exception from
                             // the conversion or from the handler ends the run through the catch
                             // below.
                             sendHexCmdHandler(Function.HexStringToBytesEx(p));
                         });
                         // Any mode other than Timing, Single included, stops after one round.
                         // With sendDataSetModel null, this line throws after the first round has
                         // been sent, and the catch logs it.
                         if (sendDataSetModel.DataSendmode != DataSendMode.Timing)
                         {
                             return;
                         }
                         // Any other Duration value keeps repeating until a stop flag is set.
                         if (sendDataSetModel.Duration == DurationType.Specified)
                         {
                             continueHours += timeing;
                             // The limit is (hours times 60 plus minutes) times 60,000
                             // milliseconds. Example: 1 hour 30 minutes gives 5,400,000 ms, so
                             // with a 1000 ms timing the run stops right after the 5400th round.
                             // With both values zero the limit is 0, and the run ends after one
                             // round.
                             if (continueHours >= (sendDataSetModel.ContinueHours * 60 + sendDataSetModel.ContinueMinutes) * 60 * 1000)
                             {
                                 return;
                             }
                         }
                         // The pause comes after the duration check, so the final round is not
                         // followed by a wait.
                         Thread.Sleep(timeing);
                     }
                 }
                 catch (Exception ex)
                 {
                     CommonPara.Log.Error($"{CommonPara.DebugMcuName}-发送DP的异常数据失败：{ex}");
                     Messenger.Default.Send(ex.Message, MessengerCmd.SendCommonMessageShow);
                 }
                 finally
                 {
                     // Released on every exit, normal or exceptional, so the next
                     // SendDpExceptionCmd call can start.
                     isAtSendDpException = false;
                 }
             });
        }
        /// <summary>
        /// Decodes the value in a command just sent and stores it as text in the matching dataPoint
        /// entry's CurrentVal. Value bytes are read from offset 4 of DpCmdBytes. The decoding
        /// depends on the entry's Type and, for obj entries, on the command's property type.
        /// </summary>
        private void SetCurrentDpValue(DPCmdInfo dpInfo)
        {
            // Any missing link in this chain, or an empty definition list, makes the call a silent
            // no-op.
            if (dpInfo == null || dpInfo.DpCmd == null || dpInfo.DpCmd.DataItem == null || dataPoint == null || dataPoint.Dp_Data == null || dataPoint.Dp_Data.Count <= 0)
            {
                return;
            }
            int dpId = dpInfo.DpCmd.DataItem.Id;
            // Matched by Id. If several entries share an Id, only the first is updated; an Id with
            // no entry is skipped.
            DpDataItem dpDataItem = dataPoint.Dp_Data.FirstOrDefault(p => p.Id == dpId);
            if (dpDataItem == null)
            {
                return;
            }
            // Only obj and raw entries are handled; any other Type leaves CurrentVal untouched.
            if (dpDataItem.Type == "obj")
            {
                // Property types other than these five leave CurrentVal unchanged.
                switch (dpInfo.DpCmd.DataItem.Property.Type)
                {
                    case "bool":
                        // Takes the single byte at offset 4 and formats it in decimal: 0x01 gives
                        // "1" and 0x0A gives "10". If DpCmdBytes has four bytes or fewer, the [0]
                        // index throws, and the calling report task ends through its catch.
                        dpDataItem.CurrentVal = Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), 1).ToArray()[0].ToString("d");
                        break;
                    case "value":
                        // Hands Function.BytetoIn32 up to four bytes starting at offset 4 and
                        // stores the resulting number as text. Any bytes after those four are
                        // ignored.
                        dpDataItem.CurrentVal = Function.BytetoIn32(Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), 4).ToArray()).ToString();
                        break;
                    case "string":
                        // Skip 4, then Take Length minus 4, covers every remaining byte, which is
                        // decoded as UTF-8. Example: trailing bytes 6F 6E give "on".
                        dpDataItem.CurrentVal = Encoding.UTF8.GetString(Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), dpInfo.DpCmdBytes.Length - 4).ToArray());
                        break;
                    case "enum":
                        // Same single-byte decimal form as bool, with the same failure when no
                        // byte exists at offset 4.
                        dpDataItem.CurrentVal = Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), 1).ToArray()[0].ToString("d");
                        break;
                    case "bitmap":
                        // Every byte after offset 4 is rendered by Function.ByteToHexStr, with
                        // leading and trailing whitespace trimmed.
                        dpDataItem.CurrentVal = Function.ByteToHexStr(Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), dpInfo.DpCmdBytes.Length - 4).ToArray()).Trim();
                        break;
                }
            }
            else if (dpDataItem.Type == "raw")
            {
                // raw entries use the same hex rendering as bitmap, but without Trim, and the
                // command's property type is not consulted.
                dpDataItem.CurrentVal = Function.ByteToHexStr(Enumerable.Take(Enumerable.Skip(dpInfo.DpCmdBytes, 4), dpInfo.DpCmdBytes.Length - 4).ToArray());
            }
        }

        /// <summary>
        /// 获取间隔时间
        /// </summary>
        /// <returns></returns>
        public int GetInterval()
        {
            // Returns the per-item gap in milliseconds, parsed from sendDataSetModel.IntervalTime.
            // It starts from CommonPara.DefaultSendInterval, which stays in place if parsing
            // throws: on null settings, a null or non-numeric string, or a number outside int
            // range. Example: "200" gives 200, "-5" gives 0, and "abc" gives the default.
            int interval = CommonPara.DefaultSendInterval;
            try
            {
                interval = int.Parse(sendDataSetModel.IntervalTime);
                // Negative values are clamped to 0, because Thread.Sleep treats -1 as an infinite
                // wait and rejects other negative values.
                if (interval < 0)
                {
                    interval = 0;
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged; the caller gets the default instead of an exception.
                CommonPara.Log.Error($"由于获取间隔时间错误，将采用默认：{CommonPara.DefaultSendInterval}，错误信息：{ex}");
            }
            return interval;
        }
        /// <summary>
        /// 获取定时间隔
        /// </summary>
        /// <returns></returns>
        public int GetTiming()
        {
            // Applies GetInterval's parse, clamp and fallback rules to TimingTime, with
            // CommonPara.DefaultSendTiming as the fallback. The result is the pause between rounds
            // in timed sending.
            int timing = CommonPara.DefaultSendTiming;
            try
            {
                timing = int.Parse(sendDataSetModel.TimingTime);
                if (timing < 0)
                {
                    // A TimingTime of "-1000" becomes 0, so rounds run back to back instead of
                    // Thread.Sleep blocking forever or throwing.
                    timing = 0;
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the default set before the try is what gets returned.
                CommonPara.Log.Error($"由于获取定时间隔错误，将采用默认：{CommonPara.DefaultSendTiming}，错误信息：{ex}");
            }
            return timing;
        }
        /// <summary>
        /// 发送16进制指令
        /// </summary>
        /// <param name="data">16进制指令</param>
        /// <returns></returns>
        public delegate bool SendHexCmdHandler(byte[] data);
        /// <summary>
        /// 上报DP命令
        /// </summary>
        /// <param name="data">要上报的DP命令</param>
        /// <param name="dType">DP命令数据类型</param>
        /// <param name="tType">物模型类型</param>
        /// <param name="devId">设备ID</param>
        /// <returns></returns>
        public delegate bool ReportDpInfoHandler(object data, DpDataType dType, int tType, string devId);
        /// <summary>
        /// 下发DP命令
        /// </summary>
        /// <param name="data">要下发的DP命令</param>
        /// <param name="devId">设备ID</param>
        /// <returns></returns>
        public delegate bool DownDpInfoHandler(object data, string devId);
    }
}
