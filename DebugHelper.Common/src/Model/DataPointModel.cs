/*
 * Holds the bindable state of a data-point command screen and the records built from it.
 * DataPointModel pairs each choice list with a property for the selected item. The pairs cover
 * commands, properties and data type. They also cover a general time type, separate time types for
 * WiFi door locks, BLE door locks, WiFi low-power devices and gateways, and device ids.
 * DPCmdInfoList holds DPCmdInfo entries, and each entry keeps a chosen property and command beside
 * their display strings and the bytes to send. ReportDpInfo<T> gathers a time type of any type T,
 * a data type, a device id and such an entry list into one plain object that raises no change
 * events.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：DataPointModel
    /// </summary>
    public class DataPointModel : ObservableObject
    {
        /// <summary>
        /// Backing field for the free-text command box. It starts null, so a bound text box shows
        /// empty until something assigns it.
        /// </summary>
        private string _txtCmd;
        /// <summary>
        /// 指令框
        /// </summary>
        public string TxtCmd
        {
            get
            {
                return this._txtCmd;
            }
            set
            {
                this._txtCmd = value;
                // The lambda overload of RaisePropertyChanged reads the property name from the
                // expression, so renaming TxtCmd keeps the event name correct. Like every setter
                // in this file, it raises the event on each assignment, even when the new value
                // equals the old one.
                RaisePropertyChanged(() => this.TxtCmd);
            }
        }
        /// <summary>
        /// The selected command entry. The setter does not check that the value is an item of
        /// DpCmdList, so any object, or null, can be assigned.
        /// </summary>
        private ComboboxInfoModel_DP _dpCmd;
        /// <summary>
        /// dp指令
        /// </summary>
        public ComboboxInfoModel_DP DpCmd
        {
            get
            {
                return _dpCmd;
            }
            set
            {
                _dpCmd = value;
                RaisePropertyChanged(() => this.DpCmd);
            }
        }

        /// <summary>
        /// Assigning a new collection raises PropertyChanged through this setter. Adding or
        /// removing items raises the collection's own CollectionChanged instead, so both ways
        /// update a bound list.
        /// </summary>
        private ObservableCollection<ComboboxInfoModel_DP> _dpCmdList;
        /// <summary>
        /// dp指令列表
        /// </summary>
        public ObservableCollection<ComboboxInfoModel_DP> DpCmdList
        {
            get
            {
                return this._dpCmdList;
            }
            set
            {
                this._dpCmdList = value;
                RaisePropertyChanged(() => this.DpCmdList);
            }
        }

        /// <summary>
        /// Property and DpCmd are separate selections. Setting one here neither changes nor clears
        /// the other.
        /// </summary>
        private ComboboxInfoModel_DP _property;
        /// <summary>
        /// dp属性
        /// </summary>
        public ComboboxInfoModel_DP Property
        {
            get
            {
                return this._property;
            }
            set
            {
                this._property = value;
                RaisePropertyChanged(() => this.Property);
            }
        }

        private ObservableCollection<ComboboxInfoModel_DP> _propertyList;
        /// <summary>
        /// 属性列表
        /// </summary>
        public ObservableCollection<ComboboxInfoModel_DP> PropertyList
        {
            get
            {
                return this._propertyList;
            }
            set
            {
                this._propertyList = value;
                RaisePropertyChanged(() => this.PropertyList);
            }
        }

        /// <summary>
        /// Starts null like the other collections here. A collection must be assigned before
        /// DPCmdInfo entries are added, or Add throws NullReferenceException.
        /// </summary>
        private ObservableCollection<DPCmdInfo> _dpCmdInfoList;
        /// <summary>
        /// DP指令集合
        /// </summary>
        public ObservableCollection<DPCmdInfo> DPCmdInfoList
        {
            get
            {
                return _dpCmdInfoList;
            }
            set
            {
                _dpCmdInfoList = value;
                RaisePropertyChanged(() => this.DPCmdInfoList);
            }
        }

        /// <summary>
        /// List of data-type choices. Its selected entry lives in DpType and is stored
        /// independently of it.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<DpDataType>> _dpTypeList;
        /// <summary>
        /// Dp数据类型
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DpDataType>> DpTypeList
        {
            get
            {
                return _dpTypeList;
            }
            set
            {
                _dpTypeList = value;
                RaisePropertyChanged(() => this.DpTypeList);
            }
        }

        /// <summary>
        /// Nothing in this class reacts to a new data type, so changing it leaves the command and
        /// property selections as they were.
        /// </summary>
        private ComboBoxInfoModel<DpDataType> _dpType;
        /// <summary>
        /// Dp数据类型
        /// </summary>
        public ComboBoxInfoModel<DpDataType> DpType
        {
            get
            {
                return _dpType;
            }
            set
            {
                _dpType = value;
                RaisePropertyChanged(() => this.DpType);
            }
        }

        /// <summary>
        /// General time-type pair. The four category-specific pairs below use different enum types,
        /// so each keeps its own selection, and none is derived from another or from this one.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<DpTimeType>> _dpTimeList;
        /// <summary>
        /// Dp时间类型 (适用所有品类)
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DpTimeType>> DpTimeList
        {
            get
            {
                return _dpTimeList;
            }
            set
            {
                _dpTimeList = value;
                RaisePropertyChanged(() => this.DpTimeList);
            }
        }

        /// <summary>
        /// Setting this does not reset or sync any of the category-specific time types.
        /// </summary>
        private ComboBoxInfoModel<DpTimeType> _timeType;
        /// <summary>
        /// Dp时间类型 (适用所有品类)
        /// </summary>
        public ComboBoxInfoModel<DpTimeType> TimeType
        {
            get
            {
                return _timeType;
            }
            set
            {
                _timeType = value;
                RaisePropertyChanged(() => this.TimeType);
            }
        }

        /// <summary>
        /// WiFi door lock pair. Its list and selection start null, like the others.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<WiFiDoorLockDpTimeType>> _wifiDoorLockDpTimeList;
        /// <summary>
        /// Dp时间类型 (wifi门锁)
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<WiFiDoorLockDpTimeType>> WiFiDoorLockDpTimeList
        {
            get
            {
                return _wifiDoorLockDpTimeList;
            }
            set
            {
                _wifiDoorLockDpTimeList = value;
                RaisePropertyChanged(() => this.WiFiDoorLockDpTimeList);
            }
        }

        private ComboBoxInfoModel<WiFiDoorLockDpTimeType> _wifiDoorLockTimeType;
        /// <summary>
        /// Dp时间类型 (wifi门锁)
        /// </summary>
        public ComboBoxInfoModel<WiFiDoorLockDpTimeType> WiFiDoorLockTimeType
        {
            get
            {
                return _wifiDoorLockTimeType;
            }
            set
            {
                _wifiDoorLockTimeType = value;
                RaisePropertyChanged(() => this.WiFiDoorLockTimeType);
            }
        }


        /// <summary>
        /// BLE door lock pair. It is stored and notified exactly like the WiFi pair but holds a
        /// separate enum type.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<BleDoorLockDpTimeType>> _bleDoorLockDpTimeList;
        /// <summary>
        /// Dp时间类型 (ble门锁)
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<BleDoorLockDpTimeType>> BleDoorLockDpTimeList
        {
            get
            {
                return _bleDoorLockDpTimeList;
            }
            set
            {
                _bleDoorLockDpTimeList = value;
                RaisePropertyChanged(() => this.BleDoorLockDpTimeList);
            }
        }

        private ComboBoxInfoModel<BleDoorLockDpTimeType> _bleDoorLockTimeType;
        /// <summary>
        /// Dp时间类型 (ble门锁)
        /// </summary>
        public ComboBoxInfoModel<BleDoorLockDpTimeType> BleDoorLockTimeType
        {
            get
            {
                return _bleDoorLockTimeType;
            }
            set
            {
                _bleDoorLockTimeType = value;
                RaisePropertyChanged(() => this.BleDoorLockTimeType);
            }
        }


        /// <summary>
        /// WiFi low-power pair. Its values are kept apart from the door lock pairs even when both
        /// are set.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<WiFiLowPowerDpTimeType>> _wifiLowPowerDpTimeList;
        /// <summary>
        /// Dp时间类型 (wifi低功耗品类)
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<WiFiLowPowerDpTimeType>> WiFiLowPowerDpTimeList
        {
            get
            {
                return _wifiLowPowerDpTimeList;
            }
            set
            {
                _wifiLowPowerDpTimeList = value;
                RaisePropertyChanged(() => this.WiFiLowPowerDpTimeList);
            }
        }

        private ComboBoxInfoModel<WiFiLowPowerDpTimeType> _wifiLowPowerTimeType;
        /// <summary>
        /// Dp时间类型 (wifi低功耗品类)
        /// </summary>
        public ComboBoxInfoModel<WiFiLowPowerDpTimeType> WiFiLowPowerTimeType
        {
            get
            {
                return _wifiLowPowerTimeType;
            }
            set
            {
                _wifiLowPowerTimeType = value;
                RaisePropertyChanged(() => this.WiFiLowPowerTimeType);
            }
        }


        /// <summary>
        /// Starts as a complete display text showing 100%, not as a number. Whatever updates it
        /// must supply the whole label string, because no percentage value is stored or formatted
        /// here.
        /// </summary>
        private string _showPercentage = "显示百分比:100%";
        /// <summary>
        /// 显示百分比
        /// </summary>
        public string ShowPercentage
        {
            get
            {
                return _showPercentage;
            }
            set
            {
                _showPercentage = value;
                RaisePropertyChanged(() => this.ShowPercentage);
            }
        }

        /// <summary>
        /// Gateway pair. It is the last of the per-category time-type selections.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<GatewayDpTimeType>> _gatewayDpTimeList;
        /// <summary>
        /// Dp时间类型 (网关)
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GatewayDpTimeType>> GatewayDpTimeList
        {
            get
            {
                return _gatewayDpTimeList;
            }
            set
            {
                _gatewayDpTimeList = value;
                RaisePropertyChanged(() => this.GatewayDpTimeList);
            }
        }

        private ComboBoxInfoModel<GatewayDpTimeType> _gatewayTimeType;
        /// <summary>
        /// Dp时间类型 (网关)
        /// </summary>
        public ComboBoxInfoModel<GatewayDpTimeType> GatewayTimeType
        {
            get
            {
                return _gatewayTimeType;
            }
            set
            {
                _gatewayTimeType = value;
                RaisePropertyChanged(() => this.GatewayTimeType);
            }
        }

        /// <summary>
        /// Device id choices, each wrapping a string value. Starts null until a list is assigned.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<string>> _devIdList;
        /// <summary>
        /// 设备Id列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<string>> DevIdList
        {
            get
            {
                return this._devIdList;
            }
            set
            {
                this._devIdList = value;
                this.RaisePropertyChanged(() => this.DevIdList);
            }
        }

        /// <summary>
        /// The chosen device id entry. As with the other selections, it need not be an item of
        /// DevIdList.
        /// </summary>
        private ComboBoxInfoModel<string> _DevId;
        /// <summary>
        /// 选中的设备Id
        /// </summary>
        public ComboBoxInfoModel<string> DevId
        {
            get
            {
                return this._DevId;
            }
            set
            {
                this._DevId = value;
                this.RaisePropertyChanged(() => this.DevId);
            }
        }
    }

    /// <summary>
    /// One queued data-point command row. It keeps the chosen property and command objects next to
    /// strings shown for them, and the bytes to send. Only the notifying members update a bound
    /// grid when changed.
    /// </summary>
    public class DPCmdInfo : ObservableObject
    {
        /// <summary>
        /// Row number. It is only stored, so removing a row from a list does not renumber the rows
        /// after it.
        /// </summary>
        private int _index;
        /// <summary>
        /// 序号
        /// </summary>
        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
                RaisePropertyChanged(() => this.Index);
            }
        }

        private ComboboxInfoModel_DP _property;
        /// <summary>
        /// dp属性
        /// </summary>
        public ComboboxInfoModel_DP Property
        {
            get
            {
                return this._property;
            }
            set
            {
                this._property = value;
                RaisePropertyChanged(() => this.Property);
            }
        }

        /// <summary>
        /// Display text for Property, set independently. Assigning Property does not refresh this
        /// string, so the two can differ.
        /// </summary>
        private string _propertyShow;
        /// <summary>
        /// dp属性显示
        /// </summary>
        public string PropertyShow
        {
            get
            {
                return _propertyShow;
            }
            set
            {
                _propertyShow = value;
                RaisePropertyChanged(() => this.PropertyShow);
            }
        }

        private ComboboxInfoModel_DP _dpCmd;
        /// <summary>
        /// dp指令
        /// </summary>
        public ComboboxInfoModel_DP DpCmd
        {
            get
            {
                return _dpCmd;
            }
            set
            {
                _dpCmd = value;
                RaisePropertyChanged(() => this.DpCmd);
            }
        }

        /// <summary>
        /// Display text for DpCmd. Like PropertyShow, it is not derived from the object it
        /// describes.
        /// </summary>
        private string _dpCmdShow;
        /// <summary>
        /// dp指令显示
        /// </summary>
        public string DpCmdShow
        {
            get
            {
                return _dpCmdShow;
            }
            set
            {
                _dpCmdShow = value;
                RaisePropertyChanged(() => this.DpCmdShow);
            }
        }

        /// <summary>
        /// 发送的指令
        /// </summary>
        public byte[] DpCmdBytes { get; set; }

        /// <summary>
        /// Unlike DpCmdBytes above, which is a plain auto-property that raises no change event,
        /// IsChecked notifies, so a bound check box follows changes made in code.
        /// </summary>
        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => this.IsChecked);
            }
        }
    }

    /// <summary>
    /// 功能类型：创建
    /// 功    能：ReportDpInfo
    /// </summary>
    public class ReportDpInfo<T>
    {
        /// <summary>
        /// 指令类型
        /// </summary>
        public T TimeType { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public DpDataType DataType { get; set; }
        /// <summary>
        /// 指令
        /// </summary>
        public string DevId { get; set; }
        /// <summary>
        /// 指令集合
        /// </summary>
        public ObservableCollection<DPCmdInfo> DPCmdInfoList { get; set; }
    }
}
