/*
 * Defines the bindable state for a door lock in MCU-driven mode and the per-user credential record
 * it lists. BLEDoorLockMCUModel adds to the shared BLE model a work mode, GPIO pins, a status
 * string, report-type and effect-count choices, open passwords, a fingerprint count and a hardware
 * number. It holds credentials as an observable collection of BLE_UserIssuiModel. Each item
 * property raises its own notification, so editing an item refreshes bindings for that item, while
 * the collection itself reports additions and removals.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System;
using System.Collections.ObjectModel;

namespace DebugHelper.Ble.Model
{
    /// <summary>
    /// MCU驱动模式 -- 門锁
    /// </summary>
    public class BLEDoorLockMCUModel : BLEBaseModel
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
        /// Status is plain text here, not the BLEModelStatus enum that the cloud model uses.
        /// </summary>
        private string _moduleWorkStatus;

        public string ModuleWorkStatus
        {
            get
            {
                return this._moduleWorkStatus;
            }
            set
            {
                this._moduleWorkStatus = value;
                RaisePropertyChanged(() => ModuleWorkStatus);
            }
        }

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

        /// <summary>
        /// Starts null, so a new collection must be assigned before any items can be added.
        /// Reassigning it notifies, and additions or removals are reported by ObservableCollection.
        /// </summary>
        private ObservableCollection<BLE_UserIssuiModel> _Ble_PwdModels;

        public ObservableCollection<BLE_UserIssuiModel> Ble_PwdModels
        {
            get { return _Ble_PwdModels; }
            set
            {
                _Ble_PwdModels = value;
                RaisePropertyChanged(() => Ble_PwdModels);
            }
        }

        private ObservableCollection<string> _reportTypeList;

        public ObservableCollection<string> reportTypeList
        {
            get { return _reportTypeList; }
            set
            {
                _reportTypeList = value;
                RaisePropertyChanged(() => reportTypeList);
            }
        }
        /// <summary>
        /// An auto-property with no notification; setting it from code will not move a bound
        /// selection.
        /// </summary>
        public string selectReportType { get; set; }

        /// <summary>
        /// Effect counts are offered as strings, while BLE_UserIssuiModel.effectTimes is an int, so
        /// a chosen entry must be converted before it can fill that field.
        /// </summary>
        private ObservableCollection<string> _effectTimesList;

        public ObservableCollection<string> effectTimesList
        {
            get { return _effectTimesList; }
            set
            {
                _effectTimesList = value;
                RaisePropertyChanged(() => effectTimesList);
            }
        }

        public string selectEffectTimes { get; set; }

        /// <summary>
        /// Both open passwords are kept as text exactly as entered, with no length or format check
        /// here.
        /// </summary>
        private string _openPassword;
        public string openPassword
        {
            get
            {
                return this._openPassword;
            }
            set
            {
                this._openPassword = value;
                RaisePropertyChanged(() => openPassword);
            }
        }

        private string _openDyPassword;
        public string openDyPassword
        {
            get
            {
                return this._openDyPassword;
            }
            set
            {
                this._openDyPassword = value;
                RaisePropertyChanged(() => openDyPassword);
            }
        }

        /// <summary>
        /// Starts at 2 rather than the int default of 0, so a new model already reports two
        /// presses.
        /// </summary>
        private int _fringerTimes = 2;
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
        /// Hardware number is text here, while each credential record stores hardwareID as an int.
        /// </summary>
        private string _hardwareNo;
        public string HardwareNo 
        {
            get => _hardwareNo;
            set
            {
                _hardwareNo = value;
                RaisePropertyChanged(() => HardwareNo);
            }
        }
    }

    /// <summary>
    /// Derives from ObservableObject directly rather than from the shared BLE model, so it carries
    /// none of the OTA or status settings.
    /// </summary>
    public class BLE_UserIssuiModel : GalaSoft.MvvmLight.ObservableObject
    {
        /// <summary>
        /// Stored as a raw int; no range or set of allowed values is enforced here.
        /// </summary>
        private int _type;

        //用户类型
        public int type
        {
            get { return this._type; }
            set
            {
                this._type = value;
                RaisePropertyChanged(() => type);
            }
        }

        private string _pwd;
        /// <summary>
        /// 密码/指纹特征值
        /// </summary>
        public string pwd
        {
            get { return this._pwd; }
            set
            {
                this._pwd = value;
                RaisePropertyChanged(() => pwd);
            }
        }

        private int _mark;
        /// <summary>
        /// 用户编号
        /// </summary>
        public int mark
        {
            get { return this._mark; }
            set
            {
                this._mark = value;
                RaisePropertyChanged(() => mark);
            }
        }

        /// <summary>
        /// Kept apart from mark, so one user number can appear with different unique IDs; nothing
        /// here checks either for duplicates.
        /// </summary>
        private int _markID;
        /// <summary>
        /// 用户唯一ID
        /// </summary>
        public int markID
        {
            get { return this._markID; }
            set
            {
                this._markID = value;
                RaisePropertyChanged(() => markID);
            }
        }

        private int _hardwareID;
        /// <summary>
        /// 硬件编号
        /// </summary>
        public int hardwareID
        {
            get { return this._hardwareID; }
            set
            {
                this._hardwareID = value;
                RaisePropertyChanged(() => hardwareID);
            }
        }

        private int _effectTimes;
        /// <summary>
        /// 生效次数
        /// </summary>
        public int effectTimes
        {
            get { return this._effectTimes; }
            set
            {
                this._effectTimes = value;
                RaisePropertyChanged(() => effectTimes);
            }
        }

        /// <summary>
        /// Both times default to DateTime.MinValue, and nothing here requires overtime to fall
        /// after starttime.
        /// </summary>
        private DateTime _starttime;
        /// <summary>
        /// 生效时间
        /// </summary>
        public DateTime starttime
        {
            get { return this._starttime; }
            set
            {
                this._starttime = value;
                RaisePropertyChanged(() => starttime);
            }
        }

        private DateTime _overtime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime overtime
        {
            get { return this._overtime; }
            set
            {
                this._overtime = value;
                RaisePropertyChanged(() => overtime);
            }
        }

        /// <summary>
        /// Holds 0 only because that is the int default; any assigned value is stored and notified
        /// like the others.
        /// </summary>
        private int _frozenStatus;

        /// <summary>
        /// 冷冻状态，固定为0，预留字段
        /// </summary>
        public int frozenStatus
        {
            get { return this._frozenStatus; }
            set
            {
                this._frozenStatus = value;
                RaisePropertyChanged(() => frozenStatus);
            }
        }
    }
}
