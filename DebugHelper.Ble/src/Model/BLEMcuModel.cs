/*
 * Holds the bindable settings for the BLE module in MCU-driven mode, on top of the shared BLE
 * model. These are a work mode, LED and reset GPIO numbers, and choice-list pairs for real-time
 * type, low-power enable, system-calculation enable and OTA support. It also keeps the broadcast
 * interval, hardware version and OTA maximum length as text. Each pair has a list of
 * ComboBoxInfoModel options and a separately set selection, and nothing here requires the
 * selection to come from its list.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.Model
{
    public class BLEMcuModel : BLEBaseModel
    {
        private ModuleWorkModel _workModel;

        public ModuleWorkModel WorkModel
        {
            get
            {
                return this._workModel;
            }
            set
            {
                this._workModel = value;
                RaisePropertyChanged(() => WorkModel);
            }
        }

        /// <summary>
        /// Named GpioLed here, whereas the door lock models use GPIO_LED, so bindings must use the
        /// name of the model they target.
        /// </summary>
        private int _gpioLed;

        public int GpioLed
        {
            get
            {
                return this._gpioLed;
            }
            set
            {
                this._gpioLed = value;
                RaisePropertyChanged(() => GpioLed);
            }
        }

        private int _gpioReset;

        public int GpioReset
        {
            get
            {
                return this._gpioReset;
            }
            set
            {
                this._gpioReset = value;
                RaisePropertyChanged(() => GpioReset);
            }
        }

        /// <summary>
        /// Options carry a RealTimeType value, so the RealTime selection yields the enum rather
        /// than its display text.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<RealTimeType>> _realTimeList;

        public ObservableCollection<ComboBoxInfoModel<RealTimeType>> RealTimeList
        {
            get
            {
                return this._realTimeList;
            }
            set
            {
                this._realTimeList = value;
                RaisePropertyChanged(() => RealTimeList);
            }
        }

        private ComboBoxInfoModel<RealTimeType> _realTime;

        public ComboBoxInfoModel<RealTimeType> RealTime
        {
            get
            {
                return this._realTime;
            }
            set
            {
                this._realTime = value;
                RaisePropertyChanged(() => RealTime);
            }
        }

        /// <summary>
        /// Enable flags are int-valued choices; what each number means is carried by the entries
        /// placed in the list, not by this class.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _enabledLowPowerList;

        public ObservableCollection<ComboBoxInfoModel<int>> EnabledLowPowerList
        {
            get
            {
                return this._enabledLowPowerList;
            }
            set
            {
                this._enabledLowPowerList = value;
                RaisePropertyChanged(() => EnabledLowPowerList);
            }
        }

        private ComboBoxInfoModel<int> _enabledLowPower;

        public ComboBoxInfoModel<int> EnabledLowPower
        {
            get
            {
                return this._enabledLowPower;
            }
            set
            {
                this._enabledLowPower = value;
                RaisePropertyChanged(() => EnabledLowPower);
            }
        }

        /// <summary>
        /// Kept as text with no unit or range applied, so an empty or non-numeric interval is
        /// accepted here.
        /// </summary>
        private string _broadcastInterval;

        public string BroadcastInterval
        {
            get
            {
                return this._broadcastInterval;
            }
            set
            {
                this._broadcastInterval = value;
                RaisePropertyChanged(() => BroadcastInterval);
            }
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _enabledSystemCalcList;

        public ObservableCollection<ComboBoxInfoModel<int>> EnabledSystemCalcList
        {
            get
            {
                return this._enabledSystemCalcList;
            }
            set
            {
                this._enabledSystemCalcList = value;
                RaisePropertyChanged(() => EnabledSystemCalcList);
            }
        }

        private ComboBoxInfoModel<int> _enabledSystemCalc;

        public ComboBoxInfoModel<int> EnabledSystemCalc
        {
            get
            {
                return this._enabledSystemCalc;
            }
            set
            {
                this._enabledSystemCalc = value;
                RaisePropertyChanged(() => EnabledSystemCalc);
            }
        }

        /// <summary>
        /// A version string stored as given, with no parsing or format check.
        /// </summary>
        private string _hardwareVer;

        public string HardwareVer
        {
            get { return this._hardwareVer; }
            set
            {
                this._hardwareVer = value;
                RaisePropertyChanged(() => HardwareVer);
            }
        }

        /// <summary>
        /// OTA support uses the same int-valued choice pattern as the low-power and
        /// system-calculation flags.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _otaSupportList;

        public ObservableCollection<ComboBoxInfoModel<int>> OtaSupportList
        {
            get
            {
                return this._otaSupportList;
            }
            set
            {
                this._otaSupportList = value;
                RaisePropertyChanged(() => OtaSupportList);
            }
        }

        private ComboBoxInfoModel<int> _otaSupport;

        public ComboBoxInfoModel<int> OtaSupport
        {
            get
            {
                return this._otaSupport;
            }
            set
            {
                this._otaSupport = value;
                RaisePropertyChanged(() => OtaSupport);
            }
        }

        /// <summary>
        /// Separate from MaxSinglePackageLen in the shared BLE model; nothing links the two lengths
        /// or checks that one fits within the other.
        /// </summary>
        private string _otaMaxLen;

        public string OtaMaxLen
        {
            get { return this._otaMaxLen; }
            set
            {
                this._otaMaxLen = value;
                RaisePropertyChanged(() => OtaMaxLen);
            }
        }
    }
}
