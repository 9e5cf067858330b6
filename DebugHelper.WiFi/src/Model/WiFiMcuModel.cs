/*
 * Holds bindable settings and status values for a user interface to bind to: version strings,
 * status texts, option lists with their selected items, credentials, transfer sizes and a list of
 * map rows. Each public property except MapFileCommand follows one pattern: the setter stores the
 * value in its backing field and then raises a property-changed notification, so bound controls
 * refresh. No setter compares the old and new values or validates input. Option lists and their
 * selected items are separate properties, and nothing here keeps a selection inside its list.
 * MultiMapModel describes one map row and offers a command that opens a file browser and writes
 * the chosen path onto the row passed as the command parameter.
 */
#region

using System.Collections.ObjectModel;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight;

#endregion

namespace DebugHelper.WiFi.Model
{
    /// <summary>
    ///     wifi mcu module model
    /// </summary>
    public class WiFiMcuModel : BaseDataModel
    {
        #region --字段--

        /// <summary>
        ///     当前固件升级版本
        /// </summary>
        private string _currentVer = "1.0.0";

        /// <summary>
        ///     升级固件升级版本
        /// </summary>
        private string _upagdeVer = "2.0.0";

        /// <summary>
        /// A plain int that defaults to 0; the setter accepts any value, including negatives, with
        /// no range check.
        /// </summary>
        private int _ledPort;
        private int _resetPort;
        /// <summary>
        /// Option list for the connection-type picker; it stays null until assigned, so bindings
        /// see no items until a caller fills it.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<NetConnectType>> _netConnectTypesList;
        /// <summary>
        /// Selected item for that picker; it stays null until set, and nothing checks that it is
        /// one of the entries in the list above.
        /// </summary>
        private ComboBoxInfoModel<NetConnectType> _netConnectType;
        /// <summary>
        /// Candidate packet sizes; like the other lists here it starts null.
        /// </summary>
        private ObservableCollection<int> _mcuPackageSizeList;
        /// <summary>
        /// The default of 256 matches the defaults of _transEveryLen and MultiMapModel._everyLen,
        /// but the three are independent fields and changing one does not update the others; the
        /// value also need not appear in McuPackageSizeList.
        /// </summary>
        private int _mcuPackageSize = 256;

        /// <summary>
        /// Read from the shared SingletonInfo resource dictionary once, when each instance is
        /// constructed; the string is captured then, so a later change to that dictionary entry
        /// does not reach this field until the property is set again.
        /// </summary>
        private string _rssiStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();

        private string _memoryInfo = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
        /// <summary>
        /// Same one-time lookup as _rssiStatus; all four status texts start identical and diverge
        /// only when their setters are called.
        /// </summary>
        private string _moduleStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();
        private string _infraredStatus = SingletonInfo.GetInstance().globalresdic["Unknown"].ToString();

        /// <summary>
        /// 云平台对应的流水号格式
        /// </summary>
        private string _flowId = "123";

        /// <summary>
        /// Null until a path is assigned; nothing here checks that the path exists.
        /// </summary>
        private string _flowFilePath;

        /// <summary>
        ///     每次传输多少包
        /// </summary>
        private int _transEveryLen = 256;

        /// <summary>
        ///     能否传输数据
        /// </summary>
        private bool _isCanTransFlow = true;

        /// <summary>
        /// These credential values are held as plain strings in memory and exposed through ordinary
        /// bindable properties; all three start null.
        /// </summary>
        private string _sSID;
        private string _token;
        private string _password;
        private ObservableCollection<ComboBoxInfoModel<ReportModel>> _reportTypeList;
        private ComboBoxInfoModel<ReportModel> _reportType;
        private ObservableCollection<ComboBoxInfoModel<ModuleWorkModel>> _workModelList;
        private ComboBoxInfoModel<ModuleWorkModel> _workModel;
        /// <summary>
        /// Nullable, so the default null stays distinct from an explicit session id of 0.
        /// </summary>
        private int? _sessionId;
        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        private int _mapSeverVer;

        #endregion

        #region --属性--

        /// <summary>
        /// 红外编号
        /// </summary>
        public int LedPort
        {
            get => _ledPort;
            set
            {
                // Store first, then notify: handlers receive the event after the field already
                // holds the new value. Assigning the same value again still raises the event,
                // because no equality check is made; every setter below follows this order.
                _ledPort = value;
                // The expression form lets MvvmLight take the property name from the lambda, so
                // renaming the property keeps the notification name in step with it.
                RaisePropertyChanged(() => LedPort);
            }
        }

        /// <summary>
        /// 睡眠编号
        /// </summary>
        public int ResetPort
        {
            get => _resetPort;
            set
            {
                _resetPort = value;
                RaisePropertyChanged(() => ResetPort);
            }
        }

        /// <summary>
        ///     当前固件升级版本
        /// </summary>
        public string CurrentVer
        {
            // Defaults to "1.0.0" from the field initializer; any string, including null, is
            // accepted.
            get => _currentVer;
            set
            {
                _currentVer = value;
                RaisePropertyChanged(() => CurrentVer);
            }
        }


        /// <summary>
        ///     升级固件升级版本
        /// </summary>
        public string UpagdeVer
        {
            // Defaults to "2.0.0"; no comparison with CurrentVer is made here, so an upgrade
            // version equal to or lower than the current one is accepted.
            get => _upagdeVer;
            set
            {
                _upagdeVer = value;
                RaisePropertyChanged(() => UpagdeVer);
            }
        }

        /// <summary>
        /// 网络连接方式
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<NetConnectType>> NetConnectTypesList
        {
            // Replacing the whole collection raises this notification; adding or removing items on
            // the existing collection is reported by ObservableCollection itself instead.
            get => _netConnectTypesList;
            set
            {
                _netConnectTypesList = value;
                RaisePropertyChanged(() => NetConnectTypesList);
            }
        }

        /// <summary>
        /// 当前的模块连接方式
        /// </summary>
        public ComboBoxInfoModel<NetConnectType> NetConnectType
        {
            get => _netConnectType;
            set
            {
                _netConnectType = value;
                RaisePropertyChanged(() => NetConnectType);
            }
        }

        /// <summary>
        /// mcu设定的包长
        /// </summary>
        public ObservableCollection<int> McuPackageSizeList
        {
            get => _mcuPackageSizeList;
            set
            {
                _mcuPackageSizeList = value;
                RaisePropertyChanged(() => McuPackageSizeList);
            }
        }
        /// <summary>
        /// mcu设定的包长
        /// </summary>
        public int McuPackageSize
        {
            get => _mcuPackageSize;
            set
            {
                _mcuPackageSize = value;
                RaisePropertyChanged(() => McuPackageSize);
            }
        }

        /// <summary>
        ///     所有天气预报选择
        /// </summary>
        public ObservableCollection<string> _allWeather;


        /// <summary>
        ///     选中的天气预报
        /// </summary>
        public ObservableCollection<string> _selectedWeather;

        /// <summary>
        ///     所有天气预报选择
        /// </summary>
        public ObservableCollection<string> AllWeather
        {
            // The backing field _allWeather is public, so code that assigns the field directly
            // skips this notification and bound controls keep showing the old collection.
            get => _allWeather;
            set
            {
                _allWeather = value;
                RaisePropertyChanged(() => AllWeather);
            }
        }

        /// <summary>
        ///     选中的天气预报
        /// </summary>
        public ObservableCollection<string> SelectedWeather
        {
            get => _selectedWeather;
            set
            {
                // As with AllWeather, direct writes to the public _selectedWeather bypass this
                // setter's event, and nothing requires the selected entries to come from
                // AllWeather.
                _selectedWeather = value;
                RaisePropertyChanged(() => SelectedWeather);
            }
        }


        /// <summary>
        ///     GPRS信号状态描述
        /// </summary>
        public string RssiStatus
        {
            // Starts as the "Unknown" resource text captured at construction; callers overwrite it
            // with a status description.
            get => _rssiStatus;
            set
            {
                _rssiStatus = value;
                RaisePropertyChanged(() => RssiStatus);
            }
        }

        /// <summary>
        ///     存储空间信息
        /// </summary>
        public string MemoryInfo
        {
            get => _memoryInfo;
            set
            {
                _memoryInfo = value;
                RaisePropertyChanged(() => MemoryInfo);
            }
        }

        /// <summary>
        ///     模块状态
        /// </summary>
        public string ModuleStatus
        {
            get => _moduleStatus;
            set
            {
                _moduleStatus = value;
                RaisePropertyChanged(() => ModuleStatus);
            }
        }

        /// <summary>
        ///     红外状态
        /// </summary>
        public string InfraredStatus
        {
            get => _infraredStatus;
            set
            {
                _infraredStatus = value;
                RaisePropertyChanged(() => InfraredStatus);
            }
        }



        /// <summary>
        /// 云平台对应的流水号格式
        /// </summary>
        public string FlowId
        {
            // Defaults to "123"; the value is not checked against any format here.
            get => _flowId;
            set
            {
                _flowId = value;
                RaisePropertyChanged(() => FlowId);
            }
        }

        /// <summary>
        /// 音频文件地址
        /// </summary>
        public string FlowFilePath
        {
            get => _flowFilePath;
            set
            {
                _flowFilePath = value;
                RaisePropertyChanged(() => FlowFilePath);
            }
        }


        /// <summary>
        ///     每次传输多少包
        /// </summary>
        public int TransEveryLen
        {
            // No validation: zero or negative values are stored and announced like any other.
            get => _transEveryLen;
            set
            {
                _transEveryLen = value;
                RaisePropertyChanged(() => TransEveryLen);
            }
        }


        /// <summary>
        ///     能否传输数据
        /// </summary>
        public bool IsCanTransFlow
        {
            // Starts true, so transfer counts as allowed until a caller sets it false.
            get => _isCanTransFlow;
            set
            {
                _isCanTransFlow = value;
                RaisePropertyChanged(() => IsCanTransFlow);
            }
        }
        /// <summary>
        /// myssid
        /// </summary>
        public string SSID
        {
            get => _sSID;
            set
            {
                _sSID = value;
                RaisePropertyChanged(() => SSID);
            }
        }
        /// <summary>
        /// mytoken
        /// </summary>
        public string Token
        {
            // Stored and announced as given; an empty or null token is accepted.
            get => _token;
            set
            {
                _token = value;
                RaisePropertyChanged(() => Token);
            }
        }
        /// <summary>
        /// mypassword
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        /// <summary>
        /// 上报方式
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ReportModel>> ReportTypeList
        {
            get => _reportTypeList;
            set
            {
                _reportTypeList = value;
                RaisePropertyChanged(() => ReportTypeList);
            }
        }

        /// <summary>
        /// 当前的上报方式
        /// </summary>
        public ComboBoxInfoModel<ReportModel> ReportType
        {
            get => _reportType;
            set
            {
                _reportType = value;
                RaisePropertyChanged(() => ReportType);
            }
        }
        /// <summary>
        /// 工作模式
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ModuleWorkModel>> WorkModelList
        {
            get => _workModelList;
            set
            {
                _workModelList = value;
                RaisePropertyChanged(() => WorkModelList);
            }
        }

        /// <summary>
        ///模块工作模式
        /// </summary>
        public ComboBoxInfoModel<ModuleWorkModel> WorkModel
        {
            get => _workModel;
            set
            {
                _workModel = value;
                RaisePropertyChanged(() => WorkModel);
            }
        }
        /// <summary>
        /// 自定义SessionId
        /// </summary>
        public int? SessionId
        {
            // Assigning null raises the event too, which lets bindings clear the displayed value.
            get => _sessionId;
            set
            {
                _sessionId = value;
                RaisePropertyChanged(() => SessionId);
            }
        }
        /// <summary>
        /// 语音地图版本
        /// </summary>
        public int MapSeverVer
        {
            get => _mapSeverVer;
            set
            {
                _mapSeverVer = value;
                RaisePropertyChanged(() => MapSeverVer);
            }
        }

        /// <summary>
        /// 模块保存的地图表
        /// </summary>
        private ObservableCollection<MultiMapModel> _multiMapList;
        /// <summary>
        /// 模块保存的地图表
        /// </summary>
        public ObservableCollection<MultiMapModel> MultiMapList
        {
            // Starts null; each MultiMapModel in it carries its own file path, processing mode and
            // per-transfer length.
            get => _multiMapList;
            set
            {
                _multiMapList = value;
                RaisePropertyChanged(() => MultiMapList);
            }
        }

        /// <summary>
        /// 模块获取分包长度
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<GetPackageSize>> _packageSizeList;
        public ObservableCollection<ComboBoxInfoModel<GetPackageSize>> PackageSizeList
        {
            // Option list for GetPackageSize choices, paired with PackageSize below; as with the
            // other pickers, the selection is not tied to this list.
            get => _packageSizeList;
            set
            {
                _packageSizeList = value;
                RaisePropertyChanged(() => PackageSizeList);
            }
        }

        /// <summary>
        /// 模块获取分包长度
        /// </summary>
        private ComboBoxInfoModel<GetPackageSize> _packageSize;

        /// <summary>
        /// 模块获取分包长度
        /// </summary>
        public ComboBoxInfoModel<GetPackageSize> PackageSize
        {
            get => _packageSize;
            set
            {
                _packageSize = value;
                RaisePropertyChanged(() => PackageSize);
            }
        }

        /// <summary>
        /// 功能测试列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<FuncTestType>> _funcTestTypeList;
        public ObservableCollection<ComboBoxInfoModel<FuncTestType>> FuncTestTypeList
        {
            // Option list for FuncTestType choices, paired with FuncTestType below and likewise
            // not enforced as containing it.
            get => _funcTestTypeList;
            set
            {
                _funcTestTypeList = value;
                RaisePropertyChanged(() => FuncTestTypeList);
            }
        }

        /// <summary>
        /// 功能测试类型
        /// </summary>
        private ComboBoxInfoModel<FuncTestType> _funcTestType;

        /// <summary>
        /// 功能测试类型
        /// </summary>
        public ComboBoxInfoModel<FuncTestType> FuncTestType
        {
            get => _funcTestType;
            set
            {
                _funcTestType = value;
                RaisePropertyChanged(() => FuncTestType);
            }
        }

        /// <summary>
        ///     SSID
        /// </summary>
        private string _funcTestSsid;

        /// <summary>
        ///     SSID
        /// </summary>
        public string FuncTestSsid
        {
            // Kept separate from SSID and Password, so the test credentials and the configured
            // credentials can differ.
            get => _funcTestSsid;
            set
            {
                _funcTestSsid = value;
                RaisePropertyChanged(() => FuncTestSsid);
            }
        }

        /// <summary>
        ///     PWD
        /// </summary>
        private string _funcTestPwd;

        /// <summary>
        ///     PWD
        /// </summary>
        public string FuncTestPwd
        {
            get => _funcTestPwd;
            set
            {
                _funcTestPwd = value;
                RaisePropertyChanged(() => FuncTestPwd);
            }
        }
        #endregion
    }

    /// <summary>
    /// 地图model
    /// </summary>
    public class MultiMapModel : ObservableObject
    {
        #region ---字段---

        /// <summary>
        /// Per-row transfer length with a default of 256; each row keeps its own value, independent
        /// of the parent model's TransEveryLen.
        /// </summary>
        private int _everyLen = 256;

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// 地图ID
        /// </summary>
        private int? _mapId;
        /// <summary>
        /// 数据处理方式
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ProcessingMode>> _processingModeList;
        /// <summary>
        /// 数据处理方式
        /// </summary>
        private ComboBoxInfoModel<ProcessingMode> _processingMode;
        /// <summary>
        /// 文件地址
        /// </summary>
        private string _filePath;

        /// <summary>
        /// 置地图的命令
        /// </summary>
        private RelayCommand<object> _mapFileCommand;
        #endregion

        #region ---属性---

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            // Notifies on each assignment, so a bound check box also reflects a selection made in
            // code.
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
        /// <summary>
        /// 地图ID
        /// </summary>
        public int? MapId
        {
            // Nullable, so the default null stays distinct from a map ID of 0.
            get => _mapId;
            set
            {
                _mapId = value;
                RaisePropertyChanged(() => MapId);
            }
        }

        /// <summary>
        /// 数据处理方式
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ProcessingMode>> ProcessingModeList
        {
            // Each row holds its own option list instance; nothing here shares one list across
            // rows.
            get => _processingModeList;
            set
            {
                _processingModeList = value;
                RaisePropertyChanged(() => ProcessingModeList);
            }
        }

        /// <summary>
        /// 数据处理方式
        /// </summary>
        public ComboBoxInfoModel<ProcessingMode> ProcessingMode
        {
            get => _processingMode;
            set
            {
                _processingMode = value;
                RaisePropertyChanged(() => ProcessingMode);
            }
        }

        /// <summary>
        ///    每次传输数据长度度
        /// </summary>
        public int EveryLen
        {
            get => _everyLen;
            set
            {
                _everyLen = value;
                RaisePropertyChanged(() => EveryLen);
            }
        }

        /// <summary>
        /// 文件地址
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                RaisePropertyChanged(() => FilePath);
            }
        }


        /// <summary>
        /// 置地图的命令
        /// </summary>
        public RelayCommand<object> MapFileCommand
        {
            // When no command has been assigned, each read builds a fresh RelayCommand bound to
            // ImportMapFile without storing it in the field, so two reads return different
            // instances; once a command is assigned through the setter, that same instance is
            // returned every time.
            get => _mapFileCommand ?? new RelayCommand<object>(ImportMapFile);
            // Assigning raises no property-changed event, so a binding that has already read the
            // command keeps its old instance.
            set => _mapFileCommand = value;
        }

        /// <summary>
        /// 选中地图文件
        /// </summary>
        /// <param name="obj"></param>
        private void ImportMapFile(object obj)
        {
            // BrowseFilePath comes from FileHelp; a null or empty result is treated as no
            // selection and leaves the row unchanged.
            var filePath = FileHelp.BrowseFilePath();
            // The path is written to the command parameter, not necessarily to this instance. The
            // parameter must be a MultiMapModel: any other object makes the as-cast yield null,
            // and the assignment then throws a NullReferenceException. Example: a button in row A
            // that passes row A as its parameter sets A.FilePath.
            if (!string.IsNullOrEmpty(filePath))
            {
                (obj as MultiMapModel).FilePath = filePath;
            }
        }
        #endregion
    }
}
