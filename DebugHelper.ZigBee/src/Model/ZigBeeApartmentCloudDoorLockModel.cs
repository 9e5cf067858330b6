/*
 * Holds the editable state of a ZigBee door lock debugging screen as bindable properties: pick
 * lists with their selected entries, text inputs, and date ranges. Every property follows one
 * pattern, where the setter stores the value in its backing field and then calls
 * RaisePropertyChanged from BaseDataModel with a lambda naming that property, so a bound view can
 * refresh. No setter validates, compares or links values, so callers may write the properties in
 * any order. Collections, selections and strings start as null, while the four DateTime fields
 * start at the time of construction.
 */
using System;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace DebugHelper.ZigBee.Model
{
    /// <summary>
    /// Declares no constructor and no methods; beyond the initial dates, every behaviour here is
    /// storing a value and raising the change notification inherited from BaseDataModel.
    /// </summary>
    public class ZigBeeApartmentCloudDoorLockModel : BaseDataModel
    {
        /// <summary>
        /// Null until a caller assigns a collection, so a view bound to it shows nothing before
        /// then.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _stateNoticeList;
        public ObservableCollection<ComboBoxInfoModel<int>> StateNoticeList
        {
            get { return _stateNoticeList; }
            // The notification fires on every assignment, even when the same reference is set
            // again; swapping the whole collection notifies here, while adding or removing items
            // relies on ObservableCollection's own change events instead.
            set { _stateNoticeList = value; RaisePropertyChanged(() => StateNoticeList); }
        }

        private ComboBoxInfoModel<int> _stateNotice;
        /// <summary>
        /// The chosen entry is never checked against StateNoticeList, so it may be null or an item
        /// that is not in the list.
        /// </summary>
        public ComboBoxInfoModel<int> StateNotice
        {
            get { return _stateNotice; }
            set { _stateNotice = value; RaisePropertyChanged(() => StateNotice); }
        }

        /// <summary>
        /// Text fields keep exactly what was assigned, with no format or length checks, so any
        /// consumer must parse and validate them itself.
        /// </summary>
        private string _dynamicPassword;
        public string DynamicPassword
        {
            get { return _dynamicPassword; }
            set { _dynamicPassword = value; RaisePropertyChanged(() => DynamicPassword); }
        }

        private string _offLinePassword;
        public string OffLinePassword
        {
            get { return _offLinePassword; }
            set { _offLinePassword = value; RaisePropertyChanged(() => OffLinePassword); }
        }

        private string _otaPid;
        public string OtaPid
        {
            get { return _otaPid; }
            set { _otaPid = value; RaisePropertyChanged(() => OtaPid); }
        }

        private string _upgradeVer;
        public string UpgradeVer
        {
            get { return _upgradeVer; }
            set { _upgradeVer = value; RaisePropertyChanged(() => UpgradeVer); }
        }

        /// <summary>
        /// Held as a string rather than a number, so a value such as "abc" is accepted here and
        /// only fails where it is converted.
        /// </summary>
        private string _firmwareSize;
        public string FirmwareSize
        {
            get { return _firmwareSize; }
            set { _firmwareSize = value; RaisePropertyChanged(() => FirmwareSize); }
        }

        private string _firmwareChecksums;
        public string FirmwareChecksums
        {
            get { return _firmwareChecksums; }
            set { _firmwareChecksums = value; RaisePropertyChanged(() => FirmwareChecksums); }
        }

        /// <summary>
        /// The pick list for SelectedAdminMember; like the other lists, it is null until assigned.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _adminMemberList;
        public ObservableCollection<ComboBoxInfoModel<int>> AdminMemberList
        {
            get { return _adminMemberList; }
            set { _adminMemberList = value; RaisePropertyChanged(() => AdminMemberList); }
        }

        private ComboBoxInfoModel<int> _selectedAdminMember;
        /// <summary>
        /// As with every selection in this model, setting it does not reset or update any other
        /// property.
        /// </summary>
        public ComboBoxInfoModel<int> SelectedAdminMember
        {
            get { return _selectedAdminMember; }
            set { _selectedAdminMember = value; RaisePropertyChanged(() => SelectedAdminMember); }
        }

        /// <summary>
        /// Its backing field is capitalised differently from the others, but it follows the same
        /// store-then-notify pattern.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _AdminOperationList;
        public ObservableCollection<ComboBoxInfoModel<int>> AdminOperationList
        {
            get { return _AdminOperationList; }
            set { _AdminOperationList = value; RaisePropertyChanged(() => AdminOperationList); }
        }

        private ComboBoxInfoModel<int> _selectedAdminOperation;
        public ComboBoxInfoModel<int> SelectedAdminOperation
        {
            get { return _selectedAdminOperation; }
            set { _selectedAdminOperation = value; RaisePropertyChanged(() => SelectedAdminOperation); }
        }

        /// <summary>
        /// Stored as text like the other inputs, even though the name suggests a number.
        /// </summary>
        private string _AdminPasswordNo;
        public string AdminPasswordNo
        {
            get { return _AdminPasswordNo; }
            set { _AdminPasswordNo = value; RaisePropertyChanged(() => AdminPasswordNo); }
        }

        private string _adminPassword;
        public string AdminPassword
        {
            get { return _adminPassword; }
            set { _adminPassword = value; RaisePropertyChanged(() => AdminPassword); }
        }

        private string _calrebexNo;
        public string CalrebexNo
        {
            get { return _calrebexNo; }
            set { _calrebexNo = value; RaisePropertyChanged(() => CalrebexNo); }
        }

        private string _serverNO;
        public string ServerNO
        {
            get { return _serverNO; }
            set { _serverNO = value; RaisePropertyChanged(() => ServerNO); }
        }

        private string _clockfactoryNO;
        public string ClockfactoryNO
        {
            get { return _clockfactoryNO; }
            set { _clockfactoryNO = value; RaisePropertyChanged(() => ClockfactoryNO); }
        }

        /// <summary>
        /// The pick list for SelectedDisposable, which likewise has no link to it beyond sharing
        /// the item type.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _disposableList;
        public ObservableCollection<ComboBoxInfoModel<int>> DisposableList
        {
            get { return _disposableList; }
            set { _disposableList = value; RaisePropertyChanged(() => DisposableList); }
        }

        private ComboBoxInfoModel<int> _selectedDisposable;
        public ComboBoxInfoModel<int> SelectedDisposable
        {
            get { return _selectedDisposable; }
            set { _selectedDisposable = value; RaisePropertyChanged(() => SelectedDisposable); }
        }

        /// <summary>
        /// Set once when the model is constructed, so StartTime and EndTime begin equal; for
        /// example, a model built at 10:00 reads 10:00 for both. Nothing keeps EndTime after
        /// StartTime.
        /// </summary>
        private DateTime _startTime = DateTime.Now;
        public DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; RaisePropertyChanged(() => StartTime); }
        }

        private DateTime _endTime = DateTime.Now;
        public DateTime EndTime
        {
            get { return _endTime; }
            set { _endTime = value; RaisePropertyChanged(() => EndTime); }
        }

        private string _tempPassword;
        public string TempPassword
        {
            get { return _tempPassword; }
            set { _tempPassword = value; RaisePropertyChanged(() => TempPassword); }
        }

        private string _cardNo;
        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; RaisePropertyChanged(() => CardNo); }
        }

        /// <summary>
        /// The pick list for SelectedCardType, which is null until assigned.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _cardTypeList;
        public ObservableCollection<ComboBoxInfoModel<int>> CardTypeList
        {
            get { return _cardTypeList; }
            set { _cardTypeList = value; RaisePropertyChanged(() => CardTypeList); }
        }

        private ComboBoxInfoModel<int> _selectedCardType;
        public ComboBoxInfoModel<int> SelectedCardType
        {
            get { return _selectedCardType; }
            set { _selectedCardType = value; RaisePropertyChanged(() => SelectedCardType); }
        }

        private string _cardData;
        public string CardData
        {
            get { return _cardData; }
            set { _cardData = value; RaisePropertyChanged(() => CardData); }
        }

        /// <summary>
        /// Like StartTime, this is set at construction, so both card dates begin at the same
        /// instant and their order is never checked.
        /// </summary>
        private DateTime _cardStartTime = DateTime.Now;
        public DateTime CardStartTime
        {
            get { return _cardStartTime; }
            set { _cardStartTime = value; RaisePropertyChanged(() => CardStartTime); }
        }

        private DateTime _cardEndTime = DateTime.Now;
        public DateTime CardEndTime
        {
            get { return _cardEndTime; }
            set { _cardEndTime = value; RaisePropertyChanged(() => CardEndTime); }
        }

        /// <summary>
        /// Stored exactly as assigned, like the other text fields, with no check of its content.
        /// </summary>
        private string _otaBinFile;
        public string OtaBinFile
        {
            get { return _otaBinFile; }
            set { _otaBinFile = value; RaisePropertyChanged(() => OtaBinFile); }
        }
    }
}
