/*
 * Holds bindable state for a ZigBee cloud test view. The state comes in three pairs of an option
 * list and a selected item, for module network status, function test result and function test
 * error type, plus a signal strength string. Each setter stores the value and calls
 * RaisePropertyChanged with a lambda naming the property. No option list is created here, and
 * nothing ties a selected item to its list.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.ZigBee.Model
{
    public class ZigBeeCloudModel : BaseDataModel
    {
        /// <summary>
        /// Cloud连接状态列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ModuleNetStatus>> _devNetStatusList;
        /// <summary>
        /// Options are typed by ModuleNetStatus, so each entry pairs display data with an enum
        /// value.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ModuleNetStatus>> DevNetStatusList
        {
            get => _devNetStatusList;
            set
            {
                _devNetStatusList = value;
                this.RaisePropertyChanged(() => DevNetStatusList);
            }
        }

        /// <summary>
        /// Cloud连接状态
        /// </summary>
        private ComboBoxInfoModel<ModuleNetStatus> _devNetStatus;
        /// <summary>
        /// Holds a reference that is not checked against DevNetStatusList, and it may be null.
        /// </summary>
        public ComboBoxInfoModel<ModuleNetStatus> DevNetStatus
        {
            get => _devNetStatus;
            set
            {
                _devNetStatus = value;
                this.RaisePropertyChanged(() => DevNetStatus);
            }
        }

        /// <summary>
        /// 功能测试结果列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<ResultType>> _funcResultList;
        /// <summary>
        /// Option list for the ResultType selector and null until a caller assigns it.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> FuncResultList
        {
            get => _funcResultList;
            set
            {
                _funcResultList = value;
                this.RaisePropertyChanged(() => FuncResultList);
            }
        }

        /// <summary>
        /// 功能测试结果
        /// </summary>
        private ComboBoxInfoModel<ResultType> _funcResult;
        /// <summary>
        /// The selected result; like the other selections, no check links it to FuncResultList.
        /// </summary>
        public ComboBoxInfoModel<ResultType> FuncResult
        {
            get => _funcResult;
            set
            {
                _funcResult = value;
                this.RaisePropertyChanged(() => FuncResult);
            }
        }

        /// <summary>
        /// 功能测试错误列表
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> _funcErrorList;
        /// <summary>
        /// Options typed by FuncTestErrType, held independently of FuncResult.
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<FuncTestErrType>> FuncErrorList
        {
            get => _funcErrorList;
            set
            {
                _funcErrorList = value;
                this.RaisePropertyChanged(() => FuncErrorList);
            }
        }

        /// <summary>
        /// 功能测试错误
        /// </summary>
        private ComboBoxInfoModel<FuncTestErrType> _funcError;
        /// <summary>
        /// The selected error entry, set separately from the result, so no rule here ties the two
        /// together.
        /// </summary>
        public ComboBoxInfoModel<FuncTestErrType> FuncError
        {
            get => _funcError;
            set
            {
                _funcError = value;
                this.RaisePropertyChanged(() => FuncError);
            }
        }

        /// <summary>
        /// 信号强度
        /// </summary>
        private string _rssiValue;
        /// <summary>
        /// Held as text and never parsed here, so any string, including an empty one, is accepted.
        /// </summary>
        public string RssiValue
        {
            get => _rssiValue;
            set
            {
                _rssiValue = value;
                this.RaisePropertyChanged(() => RssiValue);
            }
        }
    }
}
