/*
 * Keeps the bindable state of a gateway MCU debugging screen: capability flags, pin and port
 * numbers, network and upgrade settings, time and Wi-Fi readouts, and the product-to-subdevice
 * relations. Almost every property setter stores its value in a backing field and then calls
 * RaisePropertyChanged, so bound views refresh on each assignment. The setters never compare the
 * old and new values, so assigning the same value still raises a notification. The only setter
 * with extra logic is curGatewayProkey: it filters subdevicesDPList by the chosen main product
 * key, refills subdevicesSubidList with the matching subids and selects the first one. The smaller
 * classes hold per-row data for subdevice lists, imported DP files and selectable data points;
 * GateWaySubdevicesModel is the only one that raises no notifications.
 */
namespace DebugHelper.GateWay.Model
{
    using DebugHelper.Common.Enum;
    using DebugHelper.Common.Model;
    using DebugHelper.GateWay.ViewModel;
    using GalaSoft.MvvmLight;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// RaisePropertyChanged is reached through BaseDataModel. Many backing fields here are public,
    /// and writing one of them directly changes the value without notifying bound views; only
    /// assigning the property notifies.
    /// </summary>
    public class GateWayMcuModel : BaseDataModel
    {

        private string _proVer_Upagde;
        public string ProVer_Upagde
        {
            get { return _proVer_Upagde; }
            set
            {
                this._proVer_Upagde = value;
                this.RaisePropertyChanged(() => this.ProVer_Upagde);
            }
        }

        /// <summary>
        /// 设备下线时，控制界面不可交互的属性
        /// </summary>
        private bool _controlIsEnable;

        /// <summary>
        /// Only stores the flag; nothing in this class changes it when the device status changes,
        /// so the code that tracks the device going offline must assign it.
        /// </summary>
        public bool ControlIsEnable
        {
            get { return _controlIsEnable; }
            set
            {
                this._controlIsEnable = value;
                this.RaisePropertyChanged(() => this.ControlIsEnable);
            }
        }

        /// <summary>
        /// The cap_ flags are independent booleans that start as false; this class never derives
        /// one flag from another.
        /// </summary>
        private bool _cap_LocalGroup;

        public bool cap_LocalGroup
        {
            get { return _cap_LocalGroup; }
            set
            {
                this._cap_LocalGroup = value;
                this.RaisePropertyChanged(() => this.cap_LocalGroup);
            }
        }

        private bool _cap_LocalScene;

        public bool cap_LocalScene
        {
            get { return _cap_LocalScene; }
            set
            {
                this._cap_LocalScene = value;
                this.RaisePropertyChanged(() => this.cap_LocalScene);
            }
        }

        private bool _cap_GatewayWithDP;

        public bool cap_GatewayWithDP
        {
            get { return _cap_GatewayWithDP; }
            set
            {
                this._cap_GatewayWithDP = value;
                this.RaisePropertyChanged(() => this.cap_GatewayWithDP);
            }
        }

        /// <summary>
        /// Unlike the cap_ backing fields, this one is public, so writing _canAddSundevices
        /// directly skips the canAddSundevices notification.
        /// </summary>
        public bool _canAddSundevices;

        public bool canAddSundevices
        {
            get { return _canAddSundevices; }
            set
            {
                this._canAddSundevices = value;
                this.RaisePropertyChanged(() => this.canAddSundevices);
            }
        }

        private bool _cap_isSigmesh;

        public bool cap_isSigmesh
        {
            get { return _cap_isSigmesh; }
            set
            {
                this._cap_isSigmesh = value;
                this.RaisePropertyChanged(() => this.cap_isSigmesh);
            }
        }

        private bool _cap_MCUSupportUpgrade;

        public bool cap_MCUSupportUpgrade
        {
            get { return _cap_MCUSupportUpgrade; }
            set
            {
                this._cap_MCUSupportUpgrade = value;
                this.RaisePropertyChanged(() => this.cap_MCUSupportUpgrade);
            }
        }

        private bool _cap_CmdWithSubId;

        public bool cap_CmdWithSubId
        {
            get { return _cap_CmdWithSubId; }
            set
            {
                this._cap_CmdWithSubId = value;
                this.RaisePropertyChanged(() => this.cap_CmdWithSubId);
            }
        }

        /// <summary>
        /// The LED and key pin and port values start at 0 and accept any int; there is no range
        /// check here.
        /// </summary>
        private int _led_pin;

        public int led_pin
        {
            get { return _led_pin; }
            set
            {
                this._led_pin = value;
                this.RaisePropertyChanged(() => this.led_pin);
            }
        }

        private int _led_port;

        public int led_port
        {
            get { return _led_port; }
            set
            {
                this._led_port = value;
                this.RaisePropertyChanged(() => this.led_port);
            }
        }

        private int _key_pin;

        public int key_pin
        {
            get { return _key_pin; }
            set
            {
                this._key_pin = value;
                this.RaisePropertyChanged(() => this.key_pin);
            }
        }

        private int _key_port;

        public int key_port
        {
            get { return _key_port; }
            set
            {
                this._key_port = value;
                this.RaisePropertyChanged(() => this.key_port);
            }
        }

        /// <summary>
        /// 模块的工作模式
        /// </summary>
        private ModuleWorkModel _gatewayMuduleWorkModel;

        /// <summary>
        /// Starts at the enum's zero value until assigned.
        /// </summary>
        public ModuleWorkModel gatewayMuduleWorkModel
        {
            get { return _gatewayMuduleWorkModel; }
            set
            {
                this._gatewayMuduleWorkModel = value;
                this.RaisePropertyChanged(() => this.gatewayMuduleWorkModel);
            }
        }

        private NetConnectType _gatewayNetConnectType;

        /// <summary>
        /// The chosen connect type is not checked against gateWayNetConnectTypesList, so any enum
        /// value can be stored.
        /// </summary>
        public NetConnectType gatewayNetConnectType
        {
            get { return _gatewayNetConnectType; }
            set
            {
                this._gatewayNetConnectType = value;
                this.RaisePropertyChanged(() => this.gatewayNetConnectType);
            }
        }

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        private GetPackageSize _gatewayNetPackageSize;

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        public GetPackageSize gatewayNetPackageSize
        {
            get { return _gatewayNetPackageSize; }
            set
            {
                this._gatewayNetPackageSize = value;
                this.RaisePropertyChanged(() => this.gatewayNetPackageSize);
            }
        }


        /// <summary>
        /// 所有的网络连接方式
        /// </summary>
        public ObservableCollection<NetConnectType> _gateWayNetConnectTypesList;

        public ObservableCollection<NetConnectType> gateWayNetConnectTypesList
        {
            get { return _gateWayNetConnectTypesList; }
            set
            {
                this._gateWayNetConnectTypesList = value;
                this.RaisePropertyChanged(() => this.gateWayNetConnectTypesList);
            }
        }


        /// <summary>
        /// 所有的支持的单包大小
        /// </summary>
        public ObservableCollection<GetPackageSize> _gateWayNetPackageSizeList;

        /// <summary>
        /// Like gateWayNetConnectTypesList, this only holds options; gatewayNetPackageSize is not
        /// validated against it.
        /// </summary>
        public ObservableCollection<GetPackageSize> gateWayNetPackageSizeList
        {
            get { return _gateWayNetPackageSizeList; }
            set
            {
                this._gateWayNetPackageSizeList = value;
                this.RaisePropertyChanged(() => this.gateWayNetPackageSizeList);
            }
        }

        /// <summary>
        /// 数据点列表
        /// </summary>
        public List<DpModel> _gatewayDPList;

        /// <summary>
        /// 数据点列表
        /// </summary>
        public List<DpModel> gatewayDPList
        {
            // A plain List, so adding or removing items raises nothing; bound views refresh only
            // when the whole list is replaced through this setter.
            get { return _gatewayDPList; }
            set
            {
                this._gatewayDPList = value;
                this.RaisePropertyChanged(() => this.gatewayDPList);
            }
        }

        /// <summary>
        /// 主产品的产品ID列表
        /// </summary>
        public ObservableCollection<string> _gatewayProkeyList;

        /// <summary>
        /// 主产品的产品ID列表
        /// </summary>
        public ObservableCollection<string> gatewayProkeyList
        {
            // Besides listing the main products, a non-null value here enables the subid rebuild
            // in the curGatewayProkey setter; while it is null, choosing a key only stores and
            // announces it.
            get { return _gatewayProkeyList; }
            set
            {
                this._gatewayProkeyList = value;
                this.RaisePropertyChanged(() => this.gatewayProkeyList);
            }
        }

        /// <summary>
        /// 当前选择的主产品
        /// </summary>
        private string _curGatewayProkey;

        /// <summary>
        /// Choosing a main product also drives the subdevice choice: the setter refills
        /// subdevicesSubidList from subdevicesDPList and moves curSubID to the first match.
        /// </summary>
        public string curGatewayProkey
        {
            get { return _curGatewayProkey; }
            set
            {
                this._curGatewayProkey = value;
                // The key's own notification is raised before the subid list is rebuilt, so
                // listeners on curGatewayProkey still see the old subid list.
                this.RaisePropertyChanged(() => this.curGatewayProkey);
                if (null != this.gatewayProkeyList)
                {
                    // The list is created on first use through the property setter, so that one
                    // time bound views get a subdevicesSubidList notification.
                    if (null == this.subdevicesSubidList)
                    {
                        this.subdevicesSubidList = new ObservableCollection<string>();
                    }
                    // Clearing and refilling keeps the same collection instance, so views already
                    // bound to it update through its collection-change events.
                    this.subdevicesSubidList.Clear();
                    // subdevicesDPList must be assigned before a key is chosen while
                    // gatewayProkeyList is non-null, because FindAll is called on it without a
                    // null check. Matching uses string ==, which is exact and case-sensitive.
                    var subdevicesListInfos = this.subdevicesDPList.FindAll(subl => subl.mainDevicesProKey == this.curGatewayProkey);
                    if (null != subdevicesListInfos)
                    {
                        foreach (var subdevicesListInfo in subdevicesListInfos)
                        {
                            this.subdevicesSubidList.Add(subdevicesListInfo.subid);
                        }
                        // Example: with relations (A, s1), (A, s2), (B, s3), choosing A fills the
                        // list with s1 and s2 in that order and sets curSubID to s1. Choosing a
                        // key with no relations leaves the list empty, and curSubID keeps its
                        // previous value.
                        if (subdevicesListInfos.Count > 0)
                        {
                            curSubID = subdevicesListInfos[0].subid;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 当前选择的子产品的subID
        /// </summary>
        private string _curSubID;

        /// <summary>
        /// 当前选择的子产品的subID
        /// </summary>
        public string curSubID
        {
            // Only stores the value; it is not checked against subdevicesSubidList, so it can hold
            // a subid that is not in the current list.
            get { return _curSubID; }
            set
            {
                this._curSubID = value;
                this.RaisePropertyChanged(() => this.curSubID);
            }
        }

        /// <summary>
        /// 主子关系列表
        /// </summary>
        public List<GateWaySubdevicesModel> _subdevicesDPList;
        /// <summary>
        /// Read only when curGatewayProkey is assigned. Replacing or editing this list later does
        /// not rebuild subdevicesSubidList until a key is assigned again.
        /// </summary>
        public List<GateWaySubdevicesModel> subdevicesDPList
        {
            get { return _subdevicesDPList; }
            set
            {
                this._subdevicesDPList = value;
                this.RaisePropertyChanged(() => this.subdevicesDPList);
            }
        }

        /// <summary>
        /// 子设备subid的列表
        /// </summary>
        public ObservableCollection<string> _subdevicesSubidList;
        /// <summary>
        /// 子设备subid的列表
        /// </summary>
        public ObservableCollection<string> subdevicesSubidList
        {
            // Holds only subid strings copied out of subdevicesDPList, in the order they appear
            // there.
            get { return _subdevicesSubidList; }
            set
            {
                this._subdevicesSubidList = value;
                this.RaisePropertyChanged(() => this.subdevicesSubidList);
            }
        }

        /// <summary>
        /// 模组当前的系统时间
        /// </summary>
        private string _sysTime;
        /// <summary>
        /// Kept as display text; this class neither parses nor checks sysTime or localTime.
        /// </summary>
        public string sysTime
        {
            get { return _sysTime; }
            set
            {
                this._sysTime = value;
                this.RaisePropertyChanged(() => this.sysTime);
            }
        }

        /// <summary>
        /// 模组当前的本地时间
        /// </summary>
        private string _localTime;

        public string localTime
        {
            get { return _localTime; }
            set
            {
                this._localTime = value;
                this.RaisePropertyChanged(() => this.localTime);
            }
        }

        private string _wifiSSID;

        /// <summary>
        /// wifiSSID and SSID are separate fields; nothing here keeps them in step.
        /// </summary>
        public string wifiSSID
        {
            get { return _wifiSSID; }
            set
            {
                this._wifiSSID = value;
                this.RaisePropertyChanged(() => this.wifiSSID);
            }
        }

        private string _wifiStatus;

        public string wifiStatus
        {
            get { return _wifiStatus; }
            set
            {
                this._wifiStatus = value;
                this.RaisePropertyChanged(() => this.wifiStatus);
            }
        }

        private string _freeMemory;

        /// <summary>
        /// freeMemory, wifiStatus and moduleStatus are display strings with no format enforced in
        /// this class.
        /// </summary>
        public string freeMemory
        {
            get { return _freeMemory; }
            set
            {
                this._freeMemory = value;
                this.RaisePropertyChanged(() => this.freeMemory);
            }
        }

        private string _moduleStatus;

        public string moduleStatus
        {
            get { return _moduleStatus; }
            set
            {
                this._moduleStatus = value;
                this.RaisePropertyChanged(() => this.moduleStatus);
            }
        }

        private string _sSID;

        public string SSID
        {
            get { return _sSID; }
            set
            {
                this._sSID = value;
                this.RaisePropertyChanged(() => this.SSID);
            }
        }

        private string _token;

        /// <summary>
        /// Token and Password are plain strings held in memory and raise notifications like the
        /// other properties.
        /// </summary>
        public string Token
        {
            get { return _token; }
            set
            {
                this._token = value;
                this.RaisePropertyChanged(() => this.Token);
            }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set
            {
                this._password = value;
                this.RaisePropertyChanged(() => this.Password);
            }
        }

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GetPackageSize>> _mainUpgradeEveryLenList;

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GetPackageSize>> MainUpgradeEveryLenList
        {
            // The main and sub upgrade lists are separate collections. Choosing an entry in one
            // does not change the other.
            get { return _mainUpgradeEveryLenList; }
            set
            {
                this._mainUpgradeEveryLenList = value;
                this.RaisePropertyChanged(() => this.MainUpgradeEveryLenList);
            }
        }

        public ComboBoxInfoModel<GetPackageSize> _mainUpgradeEveryLen;

        /// <summary>
        /// The selected entry is not required to be a member of MainUpgradeEveryLenList.
        /// </summary>
        public ComboBoxInfoModel<GetPackageSize> MainUpgradeEveryLen
        {
            get { return _mainUpgradeEveryLen; }
            set
            {
                this._mainUpgradeEveryLen = value;
                this.RaisePropertyChanged(() => this.MainUpgradeEveryLen);
            }
        }

        /// <summary>
        /// 主设备文件大小：len bin1-bin2
        /// </summary>
        public string _mainFileSize;

        public string MainFileSize
        {
            get { return _mainFileSize; }
            set
            {
                this._mainFileSize = value;
                this.RaisePropertyChanged(() => this.MainFileSize);
            }
        }

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GetPackageSize>> _subUpgradeEveryLenList;

        /// <summary>
        /// 升级时的单包大小
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<GetPackageSize>> SubUpgradeEveryLenList
        {
            get { return _subUpgradeEveryLenList; }
            set
            {
                this._subUpgradeEveryLenList = value;
                this.RaisePropertyChanged(() => this.SubUpgradeEveryLenList);
            }
        }

        public ComboBoxInfoModel<GetPackageSize> _subUpgradeEveryLen;

        /// <summary>
        /// Independent of MainUpgradeEveryLen; the main-device and subdevice upgrades each keep
        /// their own packet-size choice.
        /// </summary>
        public ComboBoxInfoModel<GetPackageSize> SubUpgradeEveryLen
        {
            get { return _subUpgradeEveryLen; }
            set
            {
                this._subUpgradeEveryLen = value;
                this.RaisePropertyChanged(() => this.SubUpgradeEveryLen);
            }
        }

        public string _subDevVersion;

        public string SubDevVersion
        {
            get { return _subDevVersion; }
            set
            {
                this._subDevVersion = value;
                this.RaisePropertyChanged(() => this.SubDevVersion);
            }
        }

        public string _subDevUpgradeVersion = "1.0.1";

        /// <summary>
        /// Reads "1.0.1" until assigned. It is the only GateWayMcuModel field given a starting
        /// value, so every other property starts at its type's default.
        /// </summary>
        public string SubDevUpgradeVersion
        {
            get { return _subDevUpgradeVersion; }
            set
            {
                this._subDevUpgradeVersion = value;
                this.RaisePropertyChanged(() => this.SubDevUpgradeVersion);
            }
        }

        public string _upgradeSubId;

        /// <summary>
        /// Nothing in this class ties UpgradeSubId to curSubID or OtaSubId; each subid selection is
        /// stored on its own.
        /// </summary>
        public string UpgradeSubId
        {
            get { return _upgradeSubId; }
            set
            {
                this._upgradeSubId = value;
                this.RaisePropertyChanged(() => this.UpgradeSubId);
            }
        }

        public string _subFileSize;

        public string SubFileSize
        {
            get { return _subFileSize; }
            set
            {
                this._subFileSize = value;
                this.RaisePropertyChanged(() => this.SubFileSize);
            }
        }

        public SelectType _selectedType;

        public SelectType SelectedType
        {
            get { return _selectedType; }
            set
            {
                this._selectedType = value;
                this.RaisePropertyChanged(() => this.SelectedType);
            }
        }


        public NetConnectStatus _netConnectStatus;

        /// <summary>
        /// Starts at the enum's zero value, unlike GateWaySubdevicesModel.Status, which starts as
        /// Online.
        /// </summary>
        public NetConnectStatus NetConnectStatus
        {
            get { return _netConnectStatus; }
            set
            {
                this._netConnectStatus = value;
                this.RaisePropertyChanged(() => this.NetConnectStatus);
            }
        }


        public ObservableCollection<SubDevNetInfoModel> _subDevNetInfoList;

        /// <summary>
        /// 子设备入网获取时的状态数据列表
        /// </summary>
        public ObservableCollection<SubDevNetInfoModel> SubDevNetInfoList
        {
            get { return _subDevNetInfoList; }
            set
            {
                this._subDevNetInfoList = value;
                this.RaisePropertyChanged(() => this.SubDevNetInfoList);
            }
        }



        /// <summary>
        /// 如果返回的消息没有回应的pid，但是有返回的dp数据，则先进行保存，plid收到再进行创建使用
        /// </summary>
        private string _noDpPid;

        /// <summary>
        /// Only stores and announces the value; the holding and later use described above happen
        /// outside this class.
        /// </summary>
        public string NoDpPid
        {
            get { return _noDpPid; }
            set
            {
                this._noDpPid = value;
                this.RaisePropertyChanged(()=> this.NoDpPid);
            }

        }


        public ObservableCollection<ComboBoxInfoModel<SubDevType>> _subDevTypeList;

        /// <summary>
        /// 子设备升级时设备类型数据
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<SubDevType>> SubDevTypeList
        {
            get { return _subDevTypeList; }
            set
            {
                this._subDevTypeList = value;
                this.RaisePropertyChanged(() => this.SubDevTypeList);
            }
        }


        public ComboBoxInfoModel<SubDevType> _subDevType;

        /// <summary>
        /// Holds the chosen entry from SubDevTypeList and is not validated against that list.
        /// </summary>
        public ComboBoxInfoModel<SubDevType> SubDevType
        {
            get { return _subDevType; }
            set
            {
                this._subDevType = value;
                this.RaisePropertyChanged(() => this.SubDevType);
            }
        }


        public ObservableCollection<ComboBoxInfoModel<string>> _otaSubIdList;

        public ObservableCollection<ComboBoxInfoModel<string>> OtaSubIdList
        {
            get { return _otaSubIdList; }
            set
            {
                this._otaSubIdList = value;
                this.RaisePropertyChanged(() => this.OtaSubIdList);
            }
        }
        public ComboBoxInfoModel<string> _otaSubId;

        /// <summary>
        /// The selected OTA subid entry. Like the other selections, it may hold an entry that is
        /// not in OtaSubIdList.
        /// </summary>
        public ComboBoxInfoModel<string> OtaSubId
        {
            get { return _otaSubId; }
            set
            {
                this._otaSubId = value;
                this.RaisePropertyChanged(() => this.OtaSubId);
            }
        }

    }

    /// <summary>
    /// 下面子设备列表的数据，存储入网时日志区域的数据
    /// </summary>
    public class SubDevNetInfoModel : ObservableObject
    {


        #region 内部变量
        /// <summary>
        /// These backing fields are public, so writing them directly bypasses IsChecked, RowIndex
        /// and SubId notifications.
        /// </summary>
        public bool _isChecked;

        public int _rowIndex;

        public string _subId;


        #endregion

        #region 外部属性


        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                this._isChecked = value;
                this.RaisePropertyChanged(() => this.IsChecked);
            }
        }

        /// <summary>
        /// The row index is whatever the caller assigns; nothing here renumbers rows when entries
        /// are added or removed.
        /// </summary>
        public int RowIndex
        {
            get { return _rowIndex; }
            set
            {
                this._rowIndex = value;
                this.RaisePropertyChanged(() => this.RowIndex);
            }
        }

        public string SubId
        {
            get { return _subId; }
            set
            {
                this._subId = value;
                this.RaisePropertyChanged(() => this.SubId);
            }
        }
        #endregion

    }

    /// <summary>
    /// A plain relation record with auto-properties and no change notification, so editing an entry
    /// does not refresh bound views. Entries are matched to a main product through
    /// mainDevicesProKey.
    /// </summary>
    public class GateWaySubdevicesModel
    {
        /// <summary>
        /// Compared with curGatewayProkey using exact, case-sensitive string equality when the
        /// subid list is rebuilt.
        /// </summary>
        public string mainDevicesProKey { get; set; }

        /// <summary>
        /// Copied into subdevicesSubidList when its main product key is selected.
        /// </summary>
        public string subid { get; set; }

        public int heartBeats { get; set; }

        public int pk_type { get; set; }

        public string devkey { get; set; }

        public string mac { get; set; }

        public string Ver { get; set; }

        /// <summary>
        /// DpFilePath and dpModel are separate values; setting one does not load or update the
        /// other.
        /// </summary>
        public string DpFilePath { get; set; }

        public DpModel dpModel { get; set; }

        /// <summary>
        /// A new entry reports NetConnectStatus.Online until its status is assigned.
        /// </summary>
        public NetConnectStatus Status { get; set; } = NetConnectStatus.Online;
    }

    /// <summary>
    /// 单个子设备的DP
    /// </summary>
    public class ImportDpFileInfo : ObservableObject
    {

        #region 内部变量
        /// <summary>
        /// Unlike SubDevNetInfoModel, the backing fields here are private, so every change goes
        /// through a setter and raises its notification.
        /// </summary>
        private string _subId;
        private string _dpFilePath;

        private string _devName;

        #endregion

        #region 外部属性
        public string SubId
        {
            get { return _subId; }
            set
            {
                this._subId = value;
                this.RaisePropertyChanged(() => this.SubId);
            }
        }

        public string DpFilePath
        {
            get { return _dpFilePath; }
            set
            {
                this._dpFilePath = value;
                this.RaisePropertyChanged(() => this.DpFilePath);
            }
        }

        public string DevName
        {
            get { return _devName; }
            set
            {
                this._devName = value;
                this.RaisePropertyChanged(() => this.DevName);
            }
        }

        #endregion

    }

    /// <summary>
    /// One selectable data-point row; its four bindable fields notify on every assignment, while
    /// DpId does not.
    /// </summary>
    public class SelectDevDpModel : ObservableObject
    {

        #region 内部变量

        private bool _isChecked;

        private string _dpName;

        private string _dataType;

        private string _sendMode;

        #endregion

        #region 外部属性

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                this._isChecked = value;
                this.RaisePropertyChanged(() => this.IsChecked);
            }
        }

        public string DpName
        {
            get { return _dpName; }
            set
            {
                this._dpName = value;
                this.RaisePropertyChanged(() => this.DpName);
            }
        }

        public string DataType
        {
            get { return _dataType; }
            set
            {
                this._dataType = value;
                this.RaisePropertyChanged(() => this.DataType);
            }
        }

        public string SendMode
        {
            get { return _sendMode; }
            set
            {
                this._sendMode = value;
                this.RaisePropertyChanged(() => this.SendMode);
            }
        }

        /// <summary>
        /// An auto-property with no notification, so a changed DpId is not pushed to bound views.
        /// </summary>
        public int DpId { get; set; }
        #endregion
    }

}
