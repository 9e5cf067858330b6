/*
 * Row model for room-card management, built on MvvmLight's ObservableObject so that data-bound
 * views refresh. Most setters store the value and then raise PropertyChanged through a lambda
 * naming the property, even when the value is unchanged. CardTypeId, OperationId and Len are plain
 * and raise nothing. Dates stay as strings, and the selected state is a ComboBoxInfoModel<int>
 * held beside its StateList.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    public class RoomCardManagementModel : ObservableObject
    {

        private bool _isChecked;

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            // Notifies on every assignment, including re-setting the same value, so bound handlers
            // may run more than once.
            set { _isChecked = value; RaisePropertyChanged(() => IsChecked); }
        }

        private string _cardNo;

        /// <summary>
        /// 卡号
        /// </summary>
        public string CardNo
        {
            get { return _cardNo; }
            set { _cardNo = value; RaisePropertyChanged(() => CardNo); }
        }


        private string _cardType;

        /// <summary>
        /// 卡类型
        /// </summary>
        public string CardType
        {
            get { return _cardType; }
            set { _cardType = value; RaisePropertyChanged(() => CardType); }
        }

        /// <summary>
        /// Starts at -1 rather than the int default of 0.
        /// </summary>
        private int _cardTypeId = -1;

        /// <summary>
        /// 卡类型Id
        /// </summary>
        public int CardTypeId
        {
            get { return _cardTypeId; }
            // Assigns only when the value differs and raises no PropertyChanged, so a view bound
            // to CardTypeId keeps showing the old value after a change.
            set { if (_cardTypeId != value) { _cardTypeId = value; } }
        }

        /// <summary>
        /// Start and end dates are free-form strings; nothing here parses them or checks that the
        /// start comes before the end.
        /// </summary>
        private string _statrTimeStr;

        /// <summary>
        /// 开始日期
        /// </summary>
        public string StatrTimeStr
        {
            get { return _statrTimeStr; }
            set { _statrTimeStr = value; RaisePropertyChanged(() => StatrTimeStr); }
        }

        private string _endTimeStr;

        /// <summary>
        /// 结束日期
        /// </summary>
        public string EndTimeStr
        {
            get { return _endTimeStr; }
            set { _endTimeStr = value; RaisePropertyChanged(() => EndTimeStr); }
        }

        private string _cardData;

        /// <summary>
        /// 卡数据
        /// </summary>
        public string CardData
        {
            get { return _cardData; }
            set { _cardData = value; RaisePropertyChanged(() => CardData); }
        }

        private string _operationName;

        /// <summary>
        /// 操作名称
        /// </summary>
        public string OperationName
        {
            get { return _operationName; }
            set { _operationName = value; RaisePropertyChanged(() => OperationName); }
        }

        /// <summary>
        /// 操作ID
        /// </summary>
        public byte OperationId { get; set; }

        private ObservableCollection<ComboBoxInfoModel<int>> _stateList;

        /// <summary>
        /// 状态列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> StateList
        {
            get { return _stateList; }
            // Replacing the collection raises PropertyChanged for StateList; adding or removing
            // items raises the ObservableCollection's own CollectionChanged instead.
            set { _stateList = value; RaisePropertyChanged(() => StateList); }
        }

        private ComboBoxInfoModel<int> _state;

        /// <summary>
        /// 状态
        /// </summary>
        public ComboBoxInfoModel<int> State
        {
            get { return _state; }
            // Nothing checks that the chosen entry belongs to StateList, so replacing StateList
            // leaves State pointing at an entry of the old list.
            set { _state = value; RaisePropertyChanged(() => State); }
        }

        /// <summary>
        /// 卡号长度
        /// </summary>
        public string Len { get; set; }
    }
}
