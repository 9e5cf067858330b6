/*
 * Holds the settings the simulated NB module uses when answering the MCU: network status, signal
 * strength query result, signal strength and binding status. Each setting is a pair made of an
 * observable drop-down list and the ComboBoxInfoModel item currently selected in it. The list and
 * its selection are independent properties, so code that replaces a list must also reassign the
 * matching selection, or the binding can keep an item that is no longer in the list. Every setter
 * raises PropertyChanged through the base model, so bound combo boxes refresh when a list is
 * rebuilt.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.NB.Model
{
    /// <summary>
    /// NB模块端（模拟模块）页面的数据模型：应答给MCU的网络状态、信号强度和绑定状态
    /// </summary>
    public class NBCloudModel : BaseDataModel
    {
        /// <summary>
        /// A new model has no drop-down lists or selections: all eight of these properties stay
        /// null until the view model fills them, so bound boxes are empty until then.
        /// </summary>
        public NBCloudModel()
        {
            // 协议版本，开始时由它设置帧格式
            Version = "0";
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _devNetStatusList;
        /// <summary>
        /// 设备网络状态下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> DevNetStatusList
        {
            get { return _devNetStatusList; }
            set { _devNetStatusList = value; RaisePropertyChanged(() => DevNetStatusList); }
        }

        private ComboBoxInfoModel<int> _devNetStatus;
        /// <summary>
        /// 设备网络状态
        /// </summary>
        public ComboBoxInfoModel<int> DevNetStatus
        {
            get { return _devNetStatus; }
            set { _devNetStatus = value; RaisePropertyChanged(() => DevNetStatus); }
        }

        private ObservableCollection<ComboBoxInfoModel<ResultType>> _netStrengthResultList;
        /// <summary>
        /// 信号强度查询结果下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<ResultType>> NetStrengthResultList
        {
            get { return _netStrengthResultList; }
            set { _netStrengthResultList = value; RaisePropertyChanged(() => NetStrengthResultList); }
        }

        /// <summary>
        /// Typed by ResultType rather than int, so the selected item's Key is the enum value given
        /// as the query's result, kept apart from the strength value chosen in NetStrength.
        /// </summary>
        private ComboBoxInfoModel<ResultType> _netStrengthResult;
        /// <summary>
        /// 信号强度查询结果
        /// </summary>
        public ComboBoxInfoModel<ResultType> NetStrengthResult
        {
            get { return _netStrengthResult; }
            set { _netStrengthResult = value; RaisePropertyChanged(() => NetStrengthResult); }
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _netStrengthList;
        /// <summary>
        /// 信号强度下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> NetStrengthList
        {
            get { return _netStrengthList; }
            set { _netStrengthList = value; RaisePropertyChanged(() => NetStrengthList); }
        }

        private ComboBoxInfoModel<int> _netStrength;
        /// <summary>
        /// 信号强度
        /// </summary>
        public ComboBoxInfoModel<int> NetStrength
        {
            get { return _netStrength; }
            set { _netStrength = value; RaisePropertyChanged(() => NetStrength); }
        }

        private ObservableCollection<ComboBoxInfoModel<int>> _bindingStatusList;
        /// <summary>
        /// 绑定状态下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> BindingStatusList
        {
            get { return _bindingStatusList; }
            set { _bindingStatusList = value; RaisePropertyChanged(() => BindingStatusList); }
        }

        /// <summary>
        /// The Key of this item is the integer binding state; it is independent of
        /// BindingStatusList and is not checked against it.
        /// </summary>
        private ComboBoxInfoModel<int> _bindingStatus;
        /// <summary>
        /// 绑定状态
        /// </summary>
        public ComboBoxInfoModel<int> BindingStatus
        {
            get { return _bindingStatus; }
            set { _bindingStatus = value; RaisePropertyChanged(() => BindingStatus); }
        }
    }
}
