/*
 * Holds bindable MCU-side state for ZigBee tests: report mode, firmware upgrade parameters,
 * channel value and key counters. Each setter stores the value and calls RaisePropertyChanged with
 * a lambda naming the property. Offset and packet size are ints, with defaults of 0 and 100, while
 * firmware size and channel are strings. No setter checks ranges or ties one field to another, so
 * callers must keep offset, size and key indexes consistent.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;

namespace DebugHelper.ZigBee.Model
{
    public class ZigbeeMcuModel : BaseDataModel
    {
        /// <summary>
        /// 上报模式
        /// </summary>
        private ReportMode _reportMode;
        /// <summary>
        /// The public name is spelled Reportmode, and the lambda passes that exact name, so
        /// bindings must use it. The field begins at the enum's zero value.
        /// </summary>
        public ReportMode Reportmode
        {
            get => _reportMode;
            set
            {
                _reportMode = value;
                this.RaisePropertyChanged(() => Reportmode);
            }
        }

        /// <summary>
        /// 固件号
        /// </summary>
        private string _firmwarePid;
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
        /// Starts as "1.0.0", so an upgrade version is present before any input.
        /// </summary>
        private string _upgradeVer = "1.0.0";
        /// <summary>
        /// 升级版本
        /// </summary>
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
        private int _packageOffset;
        /// <summary>
        /// Starts at 0 and is not checked against PackageSize or FirmwareSize, and negative values
        /// are accepted.
        /// </summary>
        public int PackageOffset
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
        private int _packageSize = 100;
        /// <summary>
        /// Defaults to 100 and any int is accepted, including zero or a negative number.
        /// </summary>
        public int PackageSize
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
        /// <summary>
        /// A string, unlike the int offset and packet size, so comparing them needs parsing first.
        /// </summary>
        public string FirmwareSize
        {
            get => _firmwareSize;
            set
            {
                _firmwareSize = value;
                this.RaisePropertyChanged(() => FirmwareSize);
            }
        }

        /// <summary>
        /// 信道值
        /// </summary>
        private string _channelValue;
        /// <summary>
        /// Stored as text, not as the int channel used in ZigBeeApartmentDoorLockModel.
        /// </summary>
        public string ChannelValue
        {
            get => _channelValue;
            set
            {
                _channelValue = value;
                this.RaisePropertyChanged(() => ChannelValue);
            }
        }

        /// <summary>
        /// 总键值对数量
        /// </summary>
        private int _totalKeys;
        /// <summary>
        /// Starts at 0 and is only changed by callers.
        /// </summary>
        public int TotalKeys
        {
            get => _totalKeys;
            set
            {
                _totalKeys = value;
                this.RaisePropertyChanged(() => TotalKeys);
            }
        }

        private int _keyId = 1;
        /// <summary>
        /// Starts at 1, and no check keeps it within TotalKeys.
        /// </summary>
        public int KeyId
        {
            get => _keyId;
            set
            {
                _keyId = value;
                this.RaisePropertyChanged(() => KeyId);
            }
        }

    }
}
