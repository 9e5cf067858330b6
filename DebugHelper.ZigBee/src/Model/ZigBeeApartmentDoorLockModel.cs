/*
 * Holds the bindable settings and readouts for a ZigBee apartment door lock debug view: OTA
 * support choice, network status, offline password, channel, firmware upgrade fields and several
 * report ID strings. Each setter stores the new value and then calls the inherited
 * RaisePropertyChanged with a lambda naming the property, so bound controls can refresh. Setters
 * do not compare against the old value, and no input is validated or parsed. No collection is
 * created here, so the lists stay null until a caller assigns one.
 */
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.ZigBee.Model
{
    public class ZigBeeApartmentDoorLockModel : BaseDataModel
    {
        // 动态密码解锁上报ID
        private string _dynamicPwdUnlock = "ZigBeeDynamicPwdUnlock";

        /// <summary>
        /// 是否支持OTA专用锁
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _supportOtaList;
        /// <summary>
        /// Assigning a new collection raises a change for this property, while adding items to the
        /// current collection is reported through ObservableCollection's own change events.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> SupportOtaList
        {
            get => _supportOtaList;
            set
            {
                _supportOtaList = value;
                this.RaisePropertyChanged(() => SupportOtaList);
            }
        }

        /// <summary>
        /// 是否支持OTA专用锁索引
        /// </summary>
        private ComboBoxInfoModel<int> _supportOtaValue;
        /// <summary>
        /// Stored as a separate reference; nothing here checks that the chosen item belongs to
        /// SupportOtaList.
        /// </summary>
        public ComboBoxInfoModel<int> SupportOtaValue
        {
            get => _supportOtaValue;
            set
            {
                _supportOtaValue = value;
                this.RaisePropertyChanged(() => SupportOtaValue);
            }
        }

        /// <summary>
        /// 连接状态
        /// </summary>
        private string _netWorkStatus;
        public string NetWorkStatus
        {
            get => _netWorkStatus;
            set
            {
                _netWorkStatus = value;
                this.RaisePropertyChanged(() => NetWorkStatus);
            }
        }

        /// <summary>
        /// 动态密码解锁上报ID
        /// </summary>
        public string DynamicPwdUnlock
        {
            // Starts with the fixed text in its field, so a report ID exists before anyone sets
            // it, and callers may overwrite it.
            get => _dynamicPwdUnlock;
            set
            {
                _dynamicPwdUnlock = value;
                this.RaisePropertyChanged(() => DynamicPwdUnlock);
            }
        }

        /// <summary>
        /// 离线密码
        /// </summary>
        private string _outLinePwd;
        public string OutLinePwd
        {
            get => _outLinePwd;
            set
            {
                _outLinePwd = value;
                this.RaisePropertyChanged(() => OutLinePwd);
            }
        }

        /// <summary>
        /// 信道列表
        /// </summary>
        private ObservableCollection<int> _channelList;
        /// <summary>
        /// Null until assigned, so a view bound to it shows no channels until a list is supplied.
        /// </summary>
        public ObservableCollection<int> ChannelList
        {
            get => _channelList;
            set
            {
                _channelList = value;
                this.RaisePropertyChanged(() => ChannelList);
            }
        }

        /// <summary>
        /// 信道
        /// </summary>
        private int _selectedChannel = 11;
        /// <summary>
        /// Starts at 11 from its field; any int is accepted and is not checked against ChannelList.
        /// </summary>
        public int SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                _selectedChannel = value;
                this.RaisePropertyChanged(() => SelectedChannel);
            }
        }

        /// <summary>
        /// 固件号
        /// </summary>
        private string _firmwarePid;
        /// <summary>
        /// Kept as free text; no format is enforced.
        /// </summary>
        public string FirmwarePid
        {
            get => _firmwarePid;
            set
            {
                _firmwarePid = value;
                this.RaisePropertyChanged(() => FirmwarePid);
            }
        }

        /// <summary>
        /// 升级版本
        /// </summary>
        private string _upgradeVer;
        public string UpgradeVer
        {
            get => _upgradeVer;
            set
            {
                _upgradeVer = value;
                this.RaisePropertyChanged(() => UpgradeVer);
            }
        }

        /// <summary>
        /// 包偏移
        /// </summary>
        private string _packageOffset;
        /// <summary>
        /// Offset, size and firmware size are strings here, unlike the int offset and size in
        /// ZigbeeMcuModel, so whoever reads them must parse them.
        /// </summary>
        public string PackageOffset
        {
            get => _packageOffset;
            set
            {
                _packageOffset = value;
                this.RaisePropertyChanged(() => PackageOffset);
            }
        }

        /// <summary>
        /// 包大小
        /// </summary>
        private string _packageSize;
        public string PackageSize
        {
            get => _packageSize;
            set
            {
                _packageSize = value;
                this.RaisePropertyChanged(() => PackageSize);
            }
        }

        /// <summary>
        /// 固件大小
        /// </summary>
        private string _firmwareSize;
        public string FirmwareSize
        {
            get => _firmwareSize;
            set
            {
                _firmwareSize = value;
                this.RaisePropertyChanged(() => FirmwareSize);
            }
        }

        // 密码管理内部ID
        private string _packageSizePasswordManagementId = "ZigBeePasswordManagementReport";
        /// <summary>
        /// 密码管理内部ID
        /// </summary>
        public string PackageSizePasswordManagementId
        {
            // Defaults to a fixed report ID string, and assigning a value replaces it.
            get => _packageSizePasswordManagementId;
            set
            {
                _packageSizePasswordManagementId = value;
                this.RaisePropertyChanged(() => PackageSizePasswordManagementId);
            }
        }

        /// <summary>
        /// Another fixed default ID that is used until a caller assigns a different one.
        /// </summary>
        private string _tempPasswordManagementId = "ZigBeeTempPasswordManagement";
        public string TempPasswordManagementId
        {
            get => _tempPasswordManagementId;
            set
            {
                _tempPasswordManagementId = value;
                this.RaisePropertyChanged(() => TempPasswordManagementId);
            }
        }

        /// <summary>
        /// Same pattern: a fixed default ID that can be replaced.
        /// </summary>
        private string _cardManagementId = "ZigBeeCardManagement";
        public string CardManagementId
        {
            get => _cardManagementId;
            set
            {
                _cardManagementId = value;
                this.RaisePropertyChanged(() => CardManagementId);
            }
        }
    }
}
