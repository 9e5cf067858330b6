/*
 * Holds the bindable state for a door lock cloud-function test view. Most of it comes in pairs: an
 * ObservableCollection of ComboBoxInfoModel options and the selected option. There are pairs for
 * network status, function parameter result and error code, module and MCU upgrade requests, RSSI
 * query result and error, dynamic password check, and offline dynamic password type. Free-text
 * values cover RSSI, OTA file path, package size and decrypted data. Each notifying setter stores
 * its backing field and then calls RaisePropertyChanged, with no equality check, so every
 * assignment refreshes bound views, even one with the same value. IsTransferringFile,
 * CloudTempPwdControlName, OffLineDynamicPwdId and DataPointListControlName are plain
 * auto-properties, so changing them raises no notification.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.WiFi.Model
{
    /// <summary>
    /// 云功能数据模型
    /// </summary>
    public class DoorLockCloudModel : BaseDataModel
    {
        #region public

        /// <summary>
        /// 设备联网状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> DevNetStatusList
        {
            // The network status option list is stored in the field _tempPwdList, and changes to
            // it are reported under the name DevNetStatusList.
            get => _tempPwdList;
            set
            {
                _tempPwdList = value;
                // The lambda names the property through an expression rather than a string, so
                // renaming the property with a refactoring keeps the raised name in step with it.
                RaisePropertyChanged(() => DevNetStatusList);
            }
        }

        /// <summary>
        /// 设备联网状态
        /// </summary>
        public ComboBoxInfoModel<int> DevNetStatus
        {
            // Holds the chosen option object rather than only its int value; it stays null until a
            // view or caller assigns it, and nothing here checks that it belongs to
            // DevNetStatusList.
            get => _devNetStatus;
            set
            {
                _devNetStatus = value;
                RaisePropertyChanged(() => DevNetStatus);
            }
        }

        /// <summary>
        /// 功能参数下发列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> FuncResultList
        {
            // Options are typed by ResultType, so the chosen function result carries an enum value
            // rather than a raw int.
            get => _funcResultList;
            set
            {
                _funcResultList = value;
                RaisePropertyChanged(() => FuncResultList);
            }
        }

        /// <summary>
        /// 功能参数下发
        /// </summary>
        public ComboBoxInfoModel<ResultType> FuncResult
        {
            // The selection and its list are set independently; replacing FuncResultList does not
            // clear or update this value.
            get => _funcResult;
            set
            {
                _funcResult = value;
                RaisePropertyChanged(() => FuncResult);
            }
        }

        /// <summary>
        /// 功能结果错误码列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> FuncErrorList
        {
            // Error options are typed by FuncTestErrType, unlike the RSSI query errors further
            // down, which use int values.
            get => _funcErrorList;
            set
            {
                _funcErrorList = value;
                RaisePropertyChanged(() => FuncErrorList);
            }
        }

        /// <summary>
        /// 功能结果错误码
        /// </summary>
        public ComboBoxInfoModel<FuncTestErrType> FuncError
        {
            // Starts null until assigned, so readers must handle the case where no error code has
            // been chosen.
            get => _funcError;
            set
            {
                _funcError = value;
                RaisePropertyChanged(() => FuncError);
            }
        }

        /// <summary>
        /// RSSI数值
        /// </summary>
        public string RssiValue
        {
            // RSSI is kept as text, and no range or number check happens on assignment, so any
            // parsing is left to the code that reads it.
            get => _rssiValue;
            set
            {
                _rssiValue = value;
                RaisePropertyChanged(() => RssiValue);
            }
        }

        /// <summary>
        /// 模组固件升级请求列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> ModuleUpgradeReqList
        {
            // Module upgrade request options carry int values; the list can be replaced as a whole
            // here, while item changes are reported by the collection itself.
            get => _moduleUpgradeReqList;
            set
            {
                _moduleUpgradeReqList = value;
                RaisePropertyChanged(() => ModuleUpgradeReqList);
            }
        }

        /// <summary>
        /// 模组固件升级请求
        /// </summary>
        public ComboBoxInfoModel<int> ModuleUpgradeReq
        {
            // Only the chosen module upgrade request is stored; the int value has to be read from
            // this object by the caller.
            get => _moduleUpgradeReq;
            set
            {
                _moduleUpgradeReq = value;
                RaisePropertyChanged(() => ModuleUpgradeReq);
            }
        }

        /// <summary>
        /// MCU固件升级请求列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> McuUpgradeReqList
        {
            // Kept apart from ModuleUpgradeReqList, so MCU and module upgrade options can differ
            // even though both use int-valued options.
            get => _mcuUpgradeReqList;
            set
            {
                _mcuUpgradeReqList = value;
                RaisePropertyChanged(() => McuUpgradeReqList);
            }
        }

        /// <summary>
        /// MCU固件升级请求
        /// </summary>
        public ComboBoxInfoModel<int> McuUpgradeReq
        {
            // The chosen MCU upgrade request, independent of ModuleUpgradeReq; setting one never
            // changes the other.
            get => _mcuUpgradeReq;
            set
            {
                _mcuUpgradeReq = value;
                RaisePropertyChanged(() => McuUpgradeReq);
            }
        }

        /// <summary>
        /// OTA文件路径
        /// </summary>
        public string OtaFilePath
        {
            // The path is stored as given; its existence or readability is not checked on
            // assignment.
            get => _otaFilePath;
            set
            {
                _otaFilePath = value;
                RaisePropertyChanged(() => OtaFilePath);
            }
        }

        /// <summary>
        /// 是否正在传输文件
        /// </summary>
        public bool IsTransferringFile { get; set; }

        /// <summary>
        /// 单包升级包大小
        /// </summary>
        public string EveryPackageSize
        {
            // Starts as the text "256" from the field initializer until another value is assigned;
            // because it is a string, non-numeric input is accepted here and must be parsed by its
            // reader.
            get => _everyPackageSize;
            set
            {
                _everyPackageSize = value;
                RaisePropertyChanged(() => EveryPackageSize);
            }
        }

        /// <summary>
        /// RSSI数值
        /// </summary>
        public string RssiValueEx
        {
            // Backed by its own field, separate from RssiValue, so the two RSSI texts are set and
            // notified independently.
            get => _rssiValueEx;
            set
            {
                _rssiValueEx = value;
                RaisePropertyChanged(() => RssiValueEx);
            }
        }

        /// <summary>
        /// 信号RSSI获取请求 - 指令响应值
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> RssiQueryResultList
        {
            // Uses the same ResultType option type as FuncResultList but is a separate collection,
            // so the RSSI query can offer its own set of results.
            get => _rssiQueryResultList;
            set
            {
                _rssiQueryResultList = value;
                RaisePropertyChanged(() => RssiQueryResultList);
            }
        }

        /// <summary>
        /// 信号RSSI获取请求 - 指令响应值
        /// </summary>
        public ComboBoxInfoModel<ResultType> RssiQueryResult
        {
            // The chosen RSSI query result; it stays null until assigned.
            get => _rssiQueryResult;
            set
            {
                _rssiQueryResult = value;
                RaisePropertyChanged(() => RssiQueryResult);
            }
        }

        /// <summary>
        /// 信号RSSI获取请求 - 错误码列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> RssiQueryErrorList
        {
            // RSSI query error options carry int values rather than FuncTestErrType.
            get => _rssiQueryErrorList;
            set
            {
                _rssiQueryErrorList = value;
                RaisePropertyChanged(() => RssiQueryErrorList);
            }
        }

        /// <summary>
        /// 信号RSSI获取请求 - 错误码
        /// </summary>
        public ComboBoxInfoModel<int> RssiQueryError
        {
            // The chosen RSSI query error code; it is set independently of RssiQueryResult, so the
            // two may be combined freely.
            get => _rssiQueryError;
            set
            {
                _rssiQueryError = value;
                RaisePropertyChanged(() => RssiQueryError);
            }
        }

        /// <summary>
        /// 控件名称
        /// </summary>
        public string CloudTempPwdControlName { get; set; }

        /// <summary>
        /// 动态密码校验列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> DynamicPwdCheckList
        {
            // Dynamic password check options with int values.
            get => _dynamicPwdCheckList;
            set
            {
                _dynamicPwdCheckList = value;
                RaisePropertyChanged(() => DynamicPwdCheckList);
            }
        }

        /// <summary>
        /// 动态密码校验
        /// </summary>
        public ComboBoxInfoModel<int> DynamicPwdCheck
        {
            // The chosen dynamic password check option; each assignment raises notification, even
            // when the same option is assigned again.
            get => _dynamicPwdCheck;
            set
            {
                _dynamicPwdCheck = value;
                RaisePropertyChanged(() => DynamicPwdCheck);
            }
        }

        /// <summary>
        /// 离线动态密码类型列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> OffLineDynamicPwdTypeList
        {
            // Offline dynamic password type options with int values.
            get => _offLineDynamicPwdTypeList;
            set
            {
                _offLineDynamicPwdTypeList = value;
                RaisePropertyChanged(() => OffLineDynamicPwdTypeList);
            }
        }

        /// <summary>
        /// 离线动态密码类型
        /// </summary>
        public ComboBoxInfoModel<int> OffLineDynamicPwdType
        {
            // The chosen offline type; OffLineDynamicPwdId alongside it is a plain auto-property
            // and raises no notification.
            get => _offLineDynamicPwdType;
            set
            {
                _offLineDynamicPwdType = value;
                RaisePropertyChanged(() => OffLineDynamicPwdType);
            }
        }

        /// <summary>
        /// OffLine dynamic pasword ID
        /// </summary>
        public string OffLineDynamicPwdId { get; set; }

        /// <summary>
        /// 解密数据
        /// </summary>
        public string DeclassifiedData
        {
            // Decrypted data held as text and replaced whole on each assignment.
            get => _declassifiedData;
            set
            {
                _declassifiedData = value;
                RaisePropertyChanged(() => DeclassifiedData);
            }
        }

        /// <summary>
        /// 解密数据字段控件
        /// </summary>
        public string DataPointListControlName { get; set; }

        #endregion public

        #region private

        /// <summary>
        /// 设备联网状态列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _tempPwdList;

        /// <summary>
        /// 设备联网状态
        /// </summary>
        private ComboBoxInfoModel<int> _devNetStatus;

        /// <summary>
        /// 功能参数下发结果列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _funcResultList;

        /// <summary>
        /// 功能参数下发结果
        /// </summary>
        private ComboBoxInfoModel<ResultType> _funcResult;

        /// <summary>
        /// 功能参数下发结果错误码列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> _funcErrorList;

        /// <summary>
        /// 功能参数下发结果错误码
        /// </summary>
        private ComboBoxInfoModel<FuncTestErrType> _funcError;

        /// <summary>
        /// RSSI数值
        /// </summary>
        private string _rssiValue;

        /// <summary>
        /// 模组固件升级请求列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _moduleUpgradeReqList;

        /// <summary>
        /// 模组固件升级请求
        /// </summary>
        private ComboBoxInfoModel<int> _moduleUpgradeReq;

        /// <summary>
        /// MCU固件升级请求列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _mcuUpgradeReqList;

        /// <summary>
        /// MCU固件升级请求
        /// </summary>
        private ComboBoxInfoModel<int> _mcuUpgradeReq;

        /// <summary>
        /// OTA文件路径
        /// </summary>
        private string _otaFilePath;

        /// <summary>
        /// 单包升级包大小
        /// </summary>
        private string _everyPackageSize = "256";

        /// <summary>
        /// RSSI数值
        /// </summary>
        private string _rssiValueEx;

        /// <summary>
        /// 信号RSSI获取请求 - 指令响应值
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _rssiQueryResultList;

        /// <summary>
        /// 信号RSSI获取请求 - 指令响应值
        /// </summary>
        private ComboBoxInfoModel<ResultType> _rssiQueryResult;

        /// <summary>
        /// 信号RSSI获取请求 - 错误码列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _rssiQueryErrorList;

        /// <summary>
        /// 信号RSSI获取请求 - 错误码
        /// </summary>
        private ComboBoxInfoModel<int> _rssiQueryError;

        /// <summary>
        /// 动态密码校验列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _dynamicPwdCheckList;

        /// <summary>
        /// 动态密码校验
        /// </summary>
        private ComboBoxInfoModel<int> _dynamicPwdCheck;

        /// <summary>
        /// 离线动态密码类型列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _offLineDynamicPwdTypeList;

        /// <summary>
        /// 离线动态密码类型
        /// </summary>
        private ComboBoxInfoModel<int> _offLineDynamicPwdType;

        /// <summary>
        /// 解密数据
        /// </summary>
        private string _declassifiedData;

        #endregion private
    }
}
