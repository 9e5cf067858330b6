/*
 * Bindable models for a screen that sends data point commands: a list model holds rows, and each
 * row carries a data point reference, its index and name as text, and a value that is either
 * picked from an int-keyed list or typed as text. IsComboBox and IsTextBox are separate flags, so
 * whoever fills a row decides which input is active. DpItem is a plain auto-property and raises no
 * notification; all other setters raise PropertyChanged on each assignment.
 */
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 单品DP点下发界面Model类型
    /// </summary>
    public class DataPointListModel : ObservableObject
    {
        /// <summary>
        /// 下发集合
        /// </summary>
        private ObservableCollection<DataPointListItem> _dpCmdList;

        /// <summary>
        /// 下发集合
        /// </summary>
        public ObservableCollection<DataPointListItem> DpCmdList
        {
            // Null until assigned; only replacing the collection raises this notification, and
            // item changes come through CollectionChanged.
            get { return _dpCmdList; }
            set
            {
                _dpCmdList = value;
                RaisePropertyChanged(() => DpCmdList);
            }
        }
    }

    /// <summary>
    /// DP点下发子项
    /// </summary>
    public class DataPointListItem : ObservableObject
    {
        /// <summary>
        /// 功能点数据
        /// </summary>
        public DpDataItem DpItem { get; set; }
        /// <summary>
        /// DP点序号
        /// </summary>
        private string _dpIndex;

        /// <summary>
        /// DP点序号
        /// </summary>
        public string DpIndex
        {
            // Held as a string, so ordering rows by it compares text: "10" sorts before "2".
            get { return _dpIndex; }
            set
            {
                _dpIndex = value;
                RaisePropertyChanged(() => DpIndex);
            }
        }
        /// <summary>
        /// DP点名字描述
        /// </summary>
        private string _dpCmdName;

        /// <summary>
        /// DP点名字描述
        /// </summary>
        public string DpCmdName
        {
            get { return _dpCmdName; }
            set
            {
                _dpCmdName = value;
                RaisePropertyChanged(() => DpCmdName);
            }
        }
        /// <summary>
        /// DP点值列表（数据类型使用int）
        /// </summary>
        private ObservableCollection<ComboBoxInfoModel<int>> _dpValueList;

        /// <summary>
        /// DP点值列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> DpValueList
        {
            // Choices for the row's value; the selected entry must be one of these instances,
            // since ComboBoxInfoModel compares by reference.
            get { return _dpValueList; }
            set
            {
                _dpValueList = value;
                RaisePropertyChanged(() => DpValueList);
            }
        }
        /// <summary>
        /// DP点数据
        /// </summary>
        private ComboBoxInfoModel<int> _dpValue;

        /// <summary>
        /// DP点数据
        /// </summary>
        public ComboBoxInfoModel<int> DpValue
        {
            // Kept apart from DpText: nothing here keeps the two in step, so a row can hold a
            // selected entry and typed text at the same time.
            get { return _dpValue; }
            set
            {
                _dpValue = value;
                RaisePropertyChanged(() => DpValue);
            }
        }
        /// <summary>
        /// DP点数据文本
        /// </summary>
        private string _dpText;

        /// <summary>
        /// DP点数据文本
        /// </summary>
        public string DpText
        {
            // Raw text as typed; no parsing or format check is done on assignment.
            get { return _dpText; }
            set
            {
                _dpText = value;
                RaisePropertyChanged(() => DpText);
            }
        }
        /// <summary>
        /// DP点数据下拉框是否启用
        /// </summary>
        private bool _isComboBox;

        /// <summary>
        /// DP点数据下拉框是否启用
        /// </summary>
        public bool IsComboBox
        {
            // Independent of IsTextBox: both start false, both can be true, and neither setter
            // clears the other.
            get { return _isComboBox; }
            set
            {
                _isComboBox = value;
                RaisePropertyChanged(() => IsComboBox);
            }
        }
        /// <summary>
        /// DP点数据文本框是否启用
        /// </summary>
        private bool _isTextBox;

        /// <summary>
        /// DP点数据文本框是否启用
        /// </summary>
        public bool IsTextBox
        {
            get { return _isTextBox; }
            set
            {
                _isTextBox = value;
                RaisePropertyChanged(() => IsTextBox);
            }
        }
    }
}
