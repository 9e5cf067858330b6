/*
 * Holds the editable state of a Wi-Fi debugging screen as properties that announce their changes,
 * layered on the door-lock cloud model it derives from. Most settings come in pairs: an
 * ObservableCollection of ComboBoxInfoModel entries that supplies the choices, and a single
 * ComboBoxInfoModel that holds the current pick, both typed by one enum. A few plain values sit
 * beside them: two paths, a nullable memory size and a signal strength. No setter reads or changes
 * another property, so they can be set in any order. Filling the lists and choosing defaults is
 * left to whatever code owns an instance.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// Adds only properties to DoorLockCloudModel and has no constructor of its own. Every
    /// collection, selection, path and MemorySize therefore starts as null, and SignalStrength is
    /// the only field given a starting value.
    /// </summary>
    public class WiFiCloudModel : DoorLockCloudModel
    {
        #region 属性

        /// <summary>
        /// Nothing here creates the collection, so a bound control has no choices until one is
        /// assigned.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<DevNetStatus>> _devNetStatusList;
        /// <summary>
        /// 设备断网状态下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DevNetStatus>> DevNetStatusList
        {
            get => _devNetStatusList;
            set
            {
                // Each setter stores first and notifies second, so a listener that reads the
                // property in its handler gets the new value. There is no equality check, so
                // assigning the same value again still raises a notification.
                _devNetStatusList = value;
                // The lambda names the property in code rather than as a string, so renaming the
                // property also changes the name that is passed.
                RaisePropertyChanged(() => DevNetStatusList);
            }
        }

        /// <summary>
        /// The selection is not checked against DevNetStatusList. Any instance is accepted and
        /// announced, including null or one that is not in the list.
        /// </summary>
        private ComboBoxInfoModel<DevNetStatus> _devNetStatus;
        /// <summary>
        /// 设备断网状态
        /// </summary>
        public ComboBoxInfoModel<DevNetStatus> DevNetStatus
        {
            get => _devNetStatus;
            set
            {
                _devNetStatus = value;
                RaisePropertyChanged(() => DevNetStatus);
            }
        }

        /// <summary>
        /// Kept apart from FilePath, which holds where a transfer stream is stored. Neither setter
        /// checks that its path exists or is well formed.
        /// </summary>
        private string _upgradeFilePath;
        /// <summary>
        /// 升级文件路径
        /// </summary>
        public string UpgradeFilePath
        {
            get => _upgradeFilePath;
            set
            {
                _upgradeFilePath = value;
                RaisePropertyChanged(() => UpgradeFilePath);
            }
        }

        /// <summary>
        /// Nullable, so a size that has not been entered stays distinct from zero. As an int it
        /// holds at most int.MaxValue bytes, just under 2 GiB, and negative values are not
        /// rejected.
        /// </summary>
        private int? _memorySize;
        /// <summary>
        /// 模组内存大小,字节
        /// </summary>
        public int? MemorySize
        {
            get => _memorySize;
            set
            {
                _memorySize = value;
                RaisePropertyChanged(() => MemorySize);
            }
        }

        /// <summary>
        /// The open-weather, send-weather and signal-strength results each have their own
        /// ResultType field and notification. Assigning one list raises a change only for that
        /// property.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _openWeatherResultList;
        /// <summary>
        /// 打开天气监听监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> OpenWeatherResultList
        {
            get => _openWeatherResultList;
            set
            {
                _openWeatherResultList = value;
                RaisePropertyChanged(() => OpenWeatherResultList);
            }
        }

        /// <summary>
        /// Stored independently of OpenWeatherErr, so choosing a result neither clears nor limits
        /// the chosen error type.
        /// </summary>
        private ComboBoxInfoModel<ResultType> _openWeatherResult;
        /// <summary>
        /// 打开天气监听监听结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> OpenWeatherResult
        {
            get => _openWeatherResult;
            set
            {
                _openWeatherResult = value;
                RaisePropertyChanged(() => OpenWeatherResult);
            }
        }

        /// <summary>
        /// Typed by OpenWeatherErrType rather than SendWeatherErrType, so the open and send error
        /// lists cannot be swapped without a compile error.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<OpenWeatherErrType>> _openWeatherErrList;
        /// <summary>
        /// 打开天气监听模式下错误类型下列列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<OpenWeatherErrType>> OpenWeatherErrList
        {
            get => _openWeatherErrList;
            set
            {
                _openWeatherErrList = value;
                RaisePropertyChanged(() => OpenWeatherErrList);
            }
        }

        private ComboBoxInfoModel<OpenWeatherErrType> _openWeatherErr;
        /// <summary>
        /// 打开天气监听模式下错误类型
        /// </summary>
        public ComboBoxInfoModel<OpenWeatherErrType> OpenWeatherErr
        {
            get => _openWeatherErr;
            set
            {
                _openWeatherErr = value;
                RaisePropertyChanged(() => OpenWeatherErr);
            }
        }

        /// <summary>
        /// Assigning a new collection raises a change for this property. Adding to or removing from
        /// the existing ObservableCollection reaches bindings through its own collection-changed
        /// events instead, with no call from here.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _sendWeatherResultList;
        /// <summary>
        /// 发送天气监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> SendWeatherResultList
        {
            get => _sendWeatherResultList;
            set
            {
                _sendWeatherResultList = value;
                RaisePropertyChanged(() => SendWeatherResultList);
            }
        }

        private ComboBoxInfoModel<ResultType> _sendWeatherResult;
        /// <summary>
        /// 发送天气监听结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> SendWeatherResult
        {
            get => _sendWeatherResult;
            set
            {
                _sendWeatherResult = value;
                RaisePropertyChanged(() => SendWeatherResult);
            }
        }

        private ObservableCollection<ComboBoxInfoModel<SendWeatherErrType>> _sendWeatherErrList;
        /// <summary>
        /// 发送天气监听模式下错误类型下列列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<SendWeatherErrType>> SendWeatherErrList
        {
            get => _sendWeatherErrList;
            set
            {
                _sendWeatherErrList = value;
                RaisePropertyChanged(() => SendWeatherErrList);
            }
        }

        private ComboBoxInfoModel<SendWeatherErrType> _sendWeatherErr;
        /// <summary>
        /// 发送天气监听模式下错误类型
        /// </summary>
        public ComboBoxInfoModel<SendWeatherErrType> SendWeatherErr
        {
            get => _sendWeatherErr;
            set
            {
                _sendWeatherErr = value;
                RaisePropertyChanged(() => SendWeatherErr);
            }
        }

        /// <summary>
        /// Results for the signal-strength check. The strength value itself lives in SignalStrength
        /// and is not derived from the chosen result.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _signalStrengthResultList;
        /// <summary>
        /// 信号强度检查监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> SignalStrengthResultList
        {
            get => _signalStrengthResultList;
            set
            {
                _signalStrengthResultList = value;
                RaisePropertyChanged(() => SignalStrengthResultList);
            }
        }

        private ComboBoxInfoModel<ResultType> _signalStrengthResult;
        /// <summary>
        /// 信号强度检查监听结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> SignalStrengthResult
        {
            get => _signalStrengthResult;
            set
            {
                _signalStrengthResult = value;
                RaisePropertyChanged(() => SignalStrengthResult);
            }
        }

        /// <summary>
        /// The chosen SerialPortNetType is only stored here, and nothing else in this class reacts
        /// to it.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<SerialPortNetType>> _serialPortNetResultList;
        /// <summary>
        /// 判断当前是串口还是网络下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<SerialPortNetType>> SerialPortNetResultList
        {
            get => _serialPortNetResultList;
            set
            {
                _serialPortNetResultList = value;
                RaisePropertyChanged(() => SerialPortNetResultList);
            }
        }

        private ComboBoxInfoModel<SerialPortNetType> _serialPortNetResult;
        /// <summary>
        /// 判断当前是串口还是网络
        /// </summary>
        public ComboBoxInfoModel<SerialPortNetType> SerialPortNetResult
        {
            get => _serialPortNetResult;
            set
            {
                _serialPortNetResult = value;
                RaisePropertyChanged(() => SerialPortNetResult);
            }
        }

        /// <summary>
        /// Starts at -0x3C, which is -60 in decimal, so a bound control shows a negative number
        /// before anything is set. The setter accepts any int without a range check.
        /// </summary>
        private int _signalStrength = -0x3C;
        /// <summary>
        /// 信号强度
        /// </summary>
        public int SignalStrength
        {
            get => _signalStrength;
            set
            {
                _signalStrength = value;
                RaisePropertyChanged(() => SignalStrength);
            }
        }



        /// <summary>
        /// Infrared choices follow the same list-and-selection pattern, typed by InfraredStatus.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<InfraredStatus>> _infraredStatusList;
        /// <summary>
        /// 红外状态下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<InfraredStatus>> InfraredStatusList
        {
            get => _infraredStatusList;
            set
            {
                _infraredStatusList = value;
                RaisePropertyChanged(() => InfraredStatusList);
            }
        }

        /// <summary>
        /// This property has the same name as the InfraredStatus enum, as DevNetStatus does above.
        /// C# resolves ComboBoxInfoModel&lt;InfraredStatus&gt; to the enum because a type is
        /// expected there, so renaming either one means checking both uses.
        /// </summary>
        private ComboBoxInfoModel<InfraredStatus> _infraredStatus;
        /// <summary>
        /// 红外状态
        /// </summary>
        public ComboBoxInfoModel<InfraredStatus> InfraredStatus
        {
            get => _infraredStatus;
            set
            {
                _infraredStatus = value;
                RaisePropertyChanged(() => InfraredStatus);
            }
        }

        /// <summary>
        /// The open, transfer and close stream stages each keep their own StreamResultType list and
        /// selection. A result can therefore be set for one stage without touching the other two.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<StreamResultType>> _openTransStreamResultList;
        /// <summary>
        /// 打开传输流监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<StreamResultType>> OpenTransStreamResultList
        {
            get => _openTransStreamResultList;
            set
            {
                _openTransStreamResultList = value;
                RaisePropertyChanged(() => OpenTransStreamResultList);
            }
        }

        private ComboBoxInfoModel<StreamResultType> _openTransStreamResult;
        /// <summary>
        /// 打开传输流监听结果
        /// </summary>
        public ComboBoxInfoModel<StreamResultType> OpenTransStreamResult
        {
            get => _openTransStreamResult;
            set
            {
                _openTransStreamResult = value;
                RaisePropertyChanged(() => OpenTransStreamResult);
            }
        }

        /// <summary>
        /// The middle stage, between opening and closing the transfer stream, has the same shape as
        /// the other two and is likewise unlinked from them.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<StreamResultType>> _transStreamResultList;
        /// <summary>
        /// 传输流监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<StreamResultType>> TransStreamResultList
        {
            get => _transStreamResultList;
            set
            {
                _transStreamResultList = value;
                RaisePropertyChanged(() => TransStreamResultList);
            }
        }

        private ComboBoxInfoModel<StreamResultType> _transStreamResult;
        /// <summary>
        /// 传输流监听结果
        /// </summary>
        public ComboBoxInfoModel<StreamResultType> TransStreamResult
        {
            get => _transStreamResult;
            set
            {
                _transStreamResult = value;
                RaisePropertyChanged(() => TransStreamResult);
            }
        }

        /// <summary>
        /// The close-stage list can hold different entries from the open-stage list even though
        /// both use StreamResultType, since each is assigned separately.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<StreamResultType>> _endTransStreamResultList;
        /// <summary>
        /// 关闭传输流监听结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<StreamResultType>> EndTransStreamResultList
        {
            get => _endTransStreamResultList;
            set
            {
                _endTransStreamResultList = value;
                RaisePropertyChanged(() => EndTransStreamResultList);
            }
        }

        private ComboBoxInfoModel<StreamResultType> _endTransStreamResult;
        /// <summary>
        /// 关闭传输流监听结果
        /// </summary>
        public ComboBoxInfoModel<StreamResultType> EndTransStreamResult
        {
            get => _endTransStreamResult;
            set
            {
                _endTransStreamResult = value;
                RaisePropertyChanged(() => EndTransStreamResult);
            }
        }

        /// <summary>
        /// Only the path string is stored here. The class neither creates nor writes any file at
        /// it.
        /// </summary>
        private string _filePath;
        /// <summary>
        /// 传输流存储路径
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
        #endregion
    }
}
