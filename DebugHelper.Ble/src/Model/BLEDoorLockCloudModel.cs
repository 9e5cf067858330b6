/*
 * Defines the bindable state for a door lock in cloud-driven mode, plus three plain data classes
 * for user records. BLEDoorLockCloudModel extends the shared BLE model with a work mode, GPIO pin
 * numbers, dynamic password text and validity window, fingerprint progress, user and alias choice
 * lists, and an OTA version. Most of its properties raise a change notification, but the selection
 * strings and UsersList are auto-properties that raise none. ImportUserListItem fixes its JSON
 * keys, AdminsMessage extends it with password and validity fields, and BLE_DoorLock_UserListModel
 * wraps a list of those items.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.Model
{
    /// <summary>
    /// 云驱动模式 -- 門锁
    /// </summary>
    public class BLEDoorLockCloudModel : BLEBaseModel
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

        private bool _controlIsEnable;

        public bool ControlIsEnable
        {
            get
            {
                return this._controlIsEnable;
            }
            set
            {
                this._controlIsEnable = value;
                RaisePropertyChanged(() => ControlIsEnable);
            }
        }

        /// <summary>
        /// Pin numbers default to 0 until assigned, so an unset pin cannot be told apart from pin
        /// 0.
        /// </summary>
        private int _GPIO_LED;

        public int GPIO_LED
        {
            get
            {
                return this._GPIO_LED;
            }
            set
            {
                this._GPIO_LED = value;
                RaisePropertyChanged(() => GPIO_LED);
            }
        }

        private int _GPIO_Reset;
        public int GPIO_Reset
        {
            get
            {
                return this._GPIO_Reset;
            }
            set
            {
                this._GPIO_Reset = value;
                RaisePropertyChanged(() => GPIO_Reset);
            }
        }

        private string _DyPWD;

        public string DyPWD
        {
            get
            {
                return this._DyPWD;
            }
            set
            {
                this._DyPWD = value;
                RaisePropertyChanged(() => DyPWD);
            }
        }

        /// <summary>
        /// The effect time is free text here, while the creation window below uses DateTime values.
        /// </summary>
        private string _DyPWDEffectTime;
        public string DyPWDEffectTime
        {
            get
            {
                return this._DyPWDEffectTime;
            }
            set
            {
                this._DyPWDEffectTime = value;
                RaisePropertyChanged(() => DyPWDEffectTime);
            }
        }

        /// <summary>
        /// The status is an enum here, whereas the MCU door lock model keeps its module status as a
        /// plain string.
        /// </summary>
        private BLEModelStatus _BleModelStatus;
        public BLEModelStatus BleModelStatus
        {
            get
            {
                return this._BleModelStatus;
            }
            set
            {
                this._BleModelStatus = value;
                RaisePropertyChanged(() => BleModelStatus);
            }
        }

        /// <summary>
        /// Defaults to 0 in this model, unlike the MCU door lock model, which starts it at 2.
        /// </summary>
        private int _fringerTimes;
        public int fringerTimes
        {
            get
            {
                return this._fringerTimes;
            }
            set
            {
                this._fringerTimes = value;
                RaisePropertyChanged(() => fringerTimes);
            }
        }

        /// <summary>
        /// The only property in this class with an initial value, so a freshly created model
        /// already reports "256" before any binding writes to it.
        /// </summary>
        private string _everyPackageSize = "256";
        /// <summary>
        /// 达成分包字节数（256/512）
        /// </summary>
        public string EveryPackageSize
        {
            get
            {
                return this._everyPackageSize;
            }
            set
            {
                this._everyPackageSize = value;
                RaisePropertyChanged(() => EveryPackageSize);
            }
        }

        /// <summary>
        /// Both ends of the creation window start at DateTime.MinValue until set, and nothing here
        /// checks that the end falls after the start.
        /// </summary>
        private DateTime _CreatePWDStime;
        public DateTime CreatePWDStime
        {
            get
            {
                return this._CreatePWDStime;
            }
            set
            {
                this._CreatePWDStime = value;
                RaisePropertyChanged(() => CreatePWDStime);
            }
        }

        private DateTime _CreatePWDEtime;
        public DateTime CreatePWDEtime
        {
            get
            {
                return this._CreatePWDEtime;
            }
            set
            {
                this._CreatePWDEtime = value;
                RaisePropertyChanged(() => CreatePWDEtime);
            }
        }

        /// <summary>
        /// Starts null, so a bound list shows nothing until a collection is assigned.
        /// </summary>
        private ObservableCollection<string> _userNameLists;

        public ObservableCollection<string> userNameLists
        {
            get { return _userNameLists; }
            set
            {
                _userNameLists = value;
                RaisePropertyChanged(() => userNameLists);
            }
        }
        /// <summary>
        /// An auto-property, so changing it from code does not refresh a bound control; only
        /// binding writes reach it reliably.
        /// </summary>
        public string selectUserName { get; set; }

        /// <summary>
        /// Separate from Ble_DoorLock_UserListModel.UsersList; nothing keeps the two lists in step.
        /// </summary>
        public List<ImportUserListItem> UsersList { get; set; }

        public string selectAlias_pwd {get;set;}
        /// <summary>
        /// The backing field is public, and assigning through it skips the change notification, so
        /// assign through selectAliasLists_pwd when bindings must refresh.
        /// </summary>
        public ObservableCollection<string> _selectAliasLists_pwd;
        public ObservableCollection<string> selectAliasLists_pwd
        {
            get { return _selectAliasLists_pwd; }
            set
            {
                _selectAliasLists_pwd = value;
                RaisePropertyChanged(() => selectAliasLists_pwd);
            }
        }

        private string _addPassword;
        public string addPassword
        {
            get
            {
                return this._addPassword;
            }
            set
            {
                this._addPassword = value;
                RaisePropertyChanged(() => addPassword);
            }
        }

        public string selectAlias_card { get; set; }
        public ObservableCollection<string> _selectAliasLists_card;
        public ObservableCollection<string> selectAliasLists_card
        {
            get { return _selectAliasLists_card; }
            set
            {
                _selectAliasLists_card = value;
                RaisePropertyChanged(() => selectAliasLists_card);
            }
        }

        public string selectAlias_fingerprint { get; set; }
        public ObservableCollection<string> _selectAliasLists_fingerprint;
        public ObservableCollection<string> selectAliasLists_fingerprint
        {
            get { return _selectAliasLists_fingerprint; }
            set
            {
                _selectAliasLists_fingerprint = value;
                RaisePropertyChanged(() => selectAliasLists_fingerprint);
            }
        }

        /// <summary>
        /// An int that is stored as given, with no bounds applied here.
        /// </summary>
        private int _process_fingerprint;
        public int process_fingerprint
        {
            get
            {
                return this._process_fingerprint;
            }
            set
            {
                this._process_fingerprint = value;
                RaisePropertyChanged(() => process_fingerprint);
            }
        }

        /// <summary>
        /// Another auto-property with no notification, holding the chosen entry from
        /// CreatePWDEffectTimes as text.
        /// </summary>
        public string selectedEffectTimes { get; set; }

        public ObservableCollection<string> _CreatePWDEffectTimes;

        public ObservableCollection<string> CreatePWDEffectTimes
        {
            get { return _CreatePWDEffectTimes; }
            set
            {
                _CreatePWDEffectTimes = value;
                RaisePropertyChanged(() => CreatePWDEffectTimes);
            }
        }

        /// <summary>
        /// Replacing the wrapper notifies, but adding to its inner List does not, because
        /// List&lt;T&gt; raises no change events.
        /// </summary>
        private BLE_DoorLock_UserListModel _Ble_DoorLock_UserListModel;

        public BLE_DoorLock_UserListModel Ble_DoorLock_UserListModel
        {
            get { return _Ble_DoorLock_UserListModel; }
            set
            {
                _Ble_DoorLock_UserListModel = value;
                RaisePropertyChanged(() => Ble_DoorLock_UserListModel);
            }
        }

        /// <summary>
        /// OTA版本
        /// </summary>
        private string _otaVer;
        /// <summary>
        /// An expression-bodied getter, with the same notify-on-set pattern as the other
        /// properties.
        /// </summary>
        public string OtaVer 
        {
            get => _otaVer;
            set
            {
                _otaVer = value;
                RaisePropertyChanged(() => OtaVer);
            }
        }
    }

    /// <summary>
    /// Inherits Mark, UserName and UserID with fixed JSON keys. Its own properties have no
    /// JsonProperty attribute, so Newtonsoft uses their member names, such as hardwareID, as keys.
    /// Its DateTime members default to DateTime.MinValue when absent from the JSON.
    /// </summary>
    public class AdminsMessage : ImportUserListItem
    {
        public int hardwareID { get; set; }

        public DateTime stime { get; set; }

        public DateTime etime { get; set; }

        public string pwd { get; set; }

        public string effectType { get; set; }

        public string alias { get; set; }
    }

    /// <summary>
    /// Derives from ObservableObject, yet its UsersList is an auto-property, so reassigning the
    /// list raises no notification.
    /// </summary>
    public class BLE_DoorLock_UserListModel : ObservableObject
    {
        public List<ImportUserListItem> UsersList { get; set; }
    }

    public class ImportUserListItem
    {
        /// <summary>
        /// The explicit keys match the current property names, which keeps the JSON format fixed
        /// even if a property is later renamed.
        /// </summary>
        [JsonProperty("Mark")]
        public int Mark { get; set; }
        [JsonProperty("UserName")]
        public string UserName { get; set; }
        [JsonProperty("UserID")]
        public int UserID { get; set; }
    }
}
