/*
 * Bindable list of hex commands for sending, plus the row marked as current. Each HexSendCmdInfo
 * carries display text, a selected flag, a remark and a RelayCommand. XmlIgnore keeps the command
 * out of XmlSerializer output and input, so only the data fields are written and read.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 功能类型：创建
    /// 功    能：HexSendModel
    /// </summary>
    public class HexSendModel : ObservableObject
    {
        private ObservableCollection<HexSendCmdInfo> _CmdInfoList;

        /// <summary>
        /// DP指令集合
        /// </summary>
        public ObservableCollection<HexSendCmdInfo> CmdInfoList
        {
            get
            {
                return _CmdInfoList;
            }
            set
            {
                _CmdInfoList = value;
                RaisePropertyChanged(() => this.CmdInfoList);
            }
        }

        /// <summary>
        /// Separate from each item's Isselected flag. Setting SeletionItem does not set Isselected
        /// on the item, and setting Isselected does not change SeletionItem.
        /// </summary>
        private HexSendCmdInfo _selectionItem;

        /// <summary>
        /// 当前选中的项
        /// </summary>
        public HexSendCmdInfo SeletionItem
        {
            get
            {
                return _selectionItem;
            }
            set
            {
                _selectionItem = value;
                RaisePropertyChanged(() => this.SeletionItem);
            }
        }
    }

    /// <summary>
    /// 功能类型：创建
    /// 功    能：HexSendCmdInfo
    /// </summary>
    public class HexSendCmdInfo : ObservableObject
    {
        private string _hexCmdShow;
        /// <summary>
        /// dp指令显示
        /// </summary>
        public string HexCmdShow
        {
            get
            {
                return this._hexCmdShow;
            }
            set
            {
                this._hexCmdShow = value;
                this.RaisePropertyChanged(() => this.HexCmdShow);
            }
        }

        /// <summary>
        /// Per-row flag. Several rows can be true at once, since nothing here clears the others.
        /// </summary>
        private bool _isselected;
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool Isselected
        {
            get
            {
                return _isselected;
            }
            set
            {
                _isselected = value;
                RaisePropertyChanged(() => this.Isselected);
            }
        }

        private string _remark;
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                _remark = value;
                RaisePropertyChanged(() => this.Remark);
            }
        }

        /// <summary>
        /// XmlSerializer skips this, so it is null after deserialization until assigned again. Its
        /// setter raises no PropertyChanged, so a binding that read it earlier keeps the old value.
        /// </summary>
        private RelayCommand _sendCmdCommand;
        /// <summary>
        /// 命令
        /// </summary>
        [XmlIgnore]
        public RelayCommand SendCmdCommand
        {
            get { return _sendCmdCommand; }
            set { _sendCmdCommand = value; }
        }
    }
}
