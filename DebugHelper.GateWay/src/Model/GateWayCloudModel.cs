/*
 * Data model for the gateway cloud-side debug page. On top of the base product and button state it
 * adds bindable fields for pairing status, function-test result, error and signal strength, memory
 * size, the product-query option, upgrade file paths and sub-device lists. Each choice pairs an
 * options collection with the chosen entry, and both raise change notifications on every set.
 * SubDevDpList is a plain list with no notification, so replacing it or editing it does not
 * refresh bindings.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DebugHelper.GateWay.Model
{
    /// <summary>
    /// 网关模块端（Cloud）界面和模块绑定的数据
    /// </summary>
    public class GateWayCloudModel : BaseDataModel
    {
        /// <summary>
        /// The options and the selection are separate properties. Replacing this list does not
        /// clear or re-pick DevNetStatus, so a selection taken from an earlier list can remain.
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<DevNetStatus>> _devNetStatusList;
        /// <summary>
        /// 网关配网状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<DevNetStatus>> DevNetStatusList
        {
            get => _devNetStatusList;
            set { _devNetStatusList = value; RaisePropertyChanged(() => DevNetStatusList); }
        }

        /// <summary>
        /// The entry is keyed by DevNetStatus, so the chosen status is read from its Key.
        /// </summary>
        private ComboBoxInfoModel<DevNetStatus> _devNetStatus;
        /// <summary>
        /// 网关配网状态
        /// </summary>
        public ComboBoxInfoModel<DevNetStatus> DevNetStatus
        {
            get => _devNetStatus;
            set { _devNetStatus = value; RaisePropertyChanged(() => DevNetStatus); }
        }

        private ObservableCollection<ComboBoxInfoModel<ResultType>> _funcResultList;
        /// <summary>
        /// 功能测试结果列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> FuncResultList
        {
            get => _funcResultList;
            set { _funcResultList = value; RaisePropertyChanged(() => FuncResultList); }
        }

        /// <summary>
        /// Replacing FuncResultList does not reset this selection either.
        /// </summary>
        private ComboBoxInfoModel<ResultType> _funcResult;
        /// <summary>
        /// 功能测试结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> FuncResult
        {
            get => _funcResult;
            set { _funcResult = value; RaisePropertyChanged(() => FuncResult); }
        }

        private ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> _funcErrorList;
        /// <summary>
        /// 功能测试错误列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> FuncErrorList
        {
            get => _funcErrorList;
            set { _funcErrorList = value; RaisePropertyChanged(() => FuncErrorList); }
        }

        private ComboBoxInfoModel<FuncTestErrType> _funcError;
        /// <summary>
        /// 功能测试错误
        /// </summary>
        public ComboBoxInfoModel<FuncTestErrType> FuncError
        {
            get => _funcError;
            set { _funcError = value; RaisePropertyChanged(() => FuncError); }
        }

        /// <summary>
        /// A plain int that stays 0 until a value is set.
        /// </summary>
        private int _rssiValue;
        /// <summary>
        /// 功能测试成功时应答的信号强度
        /// </summary>
        public int RssiValue
        {
            get => _rssiValue;
            set { _rssiValue = value; RaisePropertyChanged(() => RssiValue); }
        }

        /// <summary>
        /// Also 0 until a value is set.
        /// </summary>
        private int _memorySize;
        /// <summary>
        /// 模块总内存
        /// </summary>
        public int MemorySize
        {
            get => _memorySize;
            set { _memorySize = value; RaisePropertyChanged(() => MemorySize); }
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _needPidTypeList;
        /// <summary>
        /// 查询产品信息是否需要PID的列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> NeedPidTypeList
        {
            get => _needPidTypeList;
            set { _needPidTypeList = value; RaisePropertyChanged(() => NeedPidTypeList); }
        }

        private ComboBoxInfoModel<int> _needPidType;
        /// <summary>
        /// 查询产品信息是否需要PID（作为查询帧的版本号）
        /// </summary>
        public ComboBoxInfoModel<int> NeedPidType
        {
            get => _needPidType;
            set { _needPidType = value; RaisePropertyChanged(() => NeedPidType); }
        }

        /// <summary>
        /// Declares an OtaUpgradeFilePath with the same name as the base class property, which
        /// hides it. Code typed as GateWayCloudModel, and bindings to it, use this field, while
        /// code that holds a BaseDataModel reference reads the base field.
        /// </summary>
        private string _otaUpgradeFilePath;
        /// <summary>
        /// 网关升级文件路径
        /// </summary>
        public string OtaUpgradeFilePath
        {
            get => _otaUpgradeFilePath;
            set { _otaUpgradeFilePath = value; RaisePropertyChanged(() => OtaUpgradeFilePath); }
        }

        /// <summary>
        /// Kept apart from the gateway path so the gateway file and the sub-device file can be
        /// chosen independently.
        /// </summary>
        private string _subOtaUpgradeFilePath;
        /// <summary>
        /// 子设备升级文件路径
        /// </summary>
        public string SubOtaUpgradeFilePath
        {
            get => _subOtaUpgradeFilePath;
            set { _subOtaUpgradeFilePath = value; RaisePropertyChanged(() => SubOtaUpgradeFilePath); }
        }

        /// <summary>
        /// ObservableCollection reports adds and removes to the view; the setter notifies as well
        /// when the whole list is replaced.
        /// </summary>
        private ObservableCollection<UiSubDevInfo> _subDevInfoList;
        /// <summary>
        /// 已添加的子设备列表
        /// </summary>
        public ObservableCollection<UiSubDevInfo> SubDevInfoList
        {
            get => _subDevInfoList;
            set { _subDevInfoList = value; RaisePropertyChanged(() => SubDevInfoList); }
        }

        private ObservableCollection<ComboBoxInfoModel<string>> _subDevIdList;
        /// <summary>
        /// 子设备ID列表（升级时选择）
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<string>> SubDevIdList
        {
            get => _subDevIdList;
            set { _subDevIdList = value; RaisePropertyChanged(() => SubDevIdList); }
        }

        /// <summary>
        /// Replacing SubDevIdList does not clear this selection.
        /// </summary>
        private ComboBoxInfoModel<string> _subDevId;
        /// <summary>
        /// 选中的子设备ID
        /// </summary>
        public ComboBoxInfoModel<string> SubDevId
        {
            get => _subDevId;
            set { _subDevId = value; RaisePropertyChanged(() => SubDevId); }
        }

        /// <summary>
        /// 各子设备的DP点（SubId "0000" 为网关自身）
        /// </summary>
        public List<SubDevTempDpModel> SubDevDpList { get; set; } = new List<SubDevTempDpModel>();
    }
}
