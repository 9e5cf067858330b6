/*
 * Holds the bindable settings that every BLE model below inherits. These are a work status and an
 * OTA protocol version, each paired with the list of choices it is picked from, plus the OTA file
 * path and two packet lengths kept as text. Each setter stores the value and then raises a change
 * notification for that property. There is no equality check, so assigning the same value again
 * still notifies bindings.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.Model
{
    public class BLEBaseModel : BaseDataModel
    {
        /// <summary>
        /// Backing list of the selectable work statuses. Replacing it does not clear or reset
        /// WorkStatus, and nothing here requires WorkStatus to be one of its entries.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<BLEModelStatus>> _workStatusList;

        public ObservableCollection<ComboBoxInfoModel<BLEModelStatus>> WorkStatusList
        {
            get
            {
                return this._workStatusList;
            }
            set
            {
                this._workStatusList = value;
                // The lambda form takes the property name from the expression itself, so renaming
                // the property keeps the notified name in step with it.
                RaisePropertyChanged(() => WorkStatusList);
            }
        }

        private ComboBoxInfoModel<BLEModelStatus> _workStatus;

        public ComboBoxInfoModel<BLEModelStatus> WorkStatus
        {
            get
            {
                return this._workStatus;
            }
            set
            {
                this._workStatus = value;
                RaisePropertyChanged(() => WorkStatus);
            }
        }

        /// <summary>
        /// Version choices carry an int value, so the selected entry in OtaProtocolVer yields a
        /// number rather than a label.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _otaProtocolVerList;

        public ObservableCollection<ComboBoxInfoModel<int>> OtaProtocolVerList
        {
            get
            {
                return this._otaProtocolVerList;
            }
            set
            {
                this._otaProtocolVerList = value;
                RaisePropertyChanged(() => OtaProtocolVerList);
            }
        }

        private ComboBoxInfoModel<int> _otaProtocolVer;

        public ComboBoxInfoModel<int> OtaProtocolVer
        {
            get
            {
                return this._otaProtocolVer;
            }
            set
            {
                this._otaProtocolVer = value;
                RaisePropertyChanged(() => OtaProtocolVer);
            }
        }

        private string _otaFilePath;

        public string OtaFilePath
        {
            get
            {
                return this._otaFilePath;
            }
            set
            {
                this._otaFilePath = value;
                RaisePropertyChanged(() => OtaFilePath);
            }
        }

        /// <summary>
        /// Kept as text, so nothing here checks that it is numeric or positive; null, empty or
        /// non-numeric input must be handled wherever it is parsed.
        /// </summary>
        private string _otaTransEveryLen;

        public string OtaTransEveryLen
        {
            get
            {
                return this._otaTransEveryLen;
            }
            set
            {
                this._otaTransEveryLen = value;
                RaisePropertyChanged(() => OtaTransEveryLen);
            }
        }

        /// <summary>
        /// Like OtaTransEveryLen, stored as an unvalidated string, so a value such as "300" is
        /// accepted here as readily as "256" or "512".
        /// </summary>
        private string _maxSinglePackageLen;

        /// <summary>
        /// 单包数据最大长度(256/512)
        /// </summary>
        public string MaxSinglePackageLen
        {
            get { return this._maxSinglePackageLen; }
            set
            {
                this._maxSinglePackageLen = value;
                RaisePropertyChanged(() => MaxSinglePackageLen);
            }
        }
    }
}
