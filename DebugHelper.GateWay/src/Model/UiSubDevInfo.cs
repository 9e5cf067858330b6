/*
 * Represents one bindable row of the module's sub-device list, carrying its selection, position,
 * identifiers, group, key, and the latest heartbeat, online state and DP file of a sub-device.
 * Every property writes its backing field first and then raises PropertyChanged through the
 * ObservableObject base. A bound grid cell therefore shows a value as soon as code assigns it, and
 * the event fires even when the same value is assigned again.
 */
using GalaSoft.MvvmLight;

namespace DebugHelper.GateWay.Model
{
    /// <summary>
    /// 模块端子设备列表中的一行
    /// </summary>
    public class UiSubDevInfo : ObservableObject
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; RaisePropertyChanged(() => IsChecked); }
        }

        private int _orderNumber;
        /// <summary>
        /// 序号，从1开始
        /// </summary>
        public int OrderNumber
        {
            get => _orderNumber;
            // Nothing here keeps the numbers unique or contiguous, so code that inserts or removes
            // rows must renumber them from 1.
            set { _orderNumber = value; RaisePropertyChanged(() => OrderNumber); }
        }

        private int? _pkType;
        /// <summary>
        /// 添加子设备的类型 0:常规设备添加; 1:pk设备添加
        /// </summary>
        public int? PkType
        {
            get => _pkType;
            // Nullable, so besides the two listed values a row can also carry no add type at all,
            // which readers see as null.
            set { _pkType = value; RaisePropertyChanged(() => PkType); }
        }

        private string _subId;
        public string SubId
        {
            get => _subId;
            set { _subId = value; RaisePropertyChanged(() => SubId); }
        }

        private string _pid;
        public string Pid
        {
            get => _pid;
            set { _pid = value; RaisePropertyChanged(() => Pid); }
        }

        private string _version;
        public string Version
        {
            get => _version;
            set { _version = value; RaisePropertyChanged(() => Version); }
        }

        private string _groupId;
        public string GroupId
        {
            get => _groupId;
            set { _groupId = value; RaisePropertyChanged(() => GroupId); }
        }

        private string _devKey;
        public string DevKey
        {
            get => _devKey;
            set { _devKey = value; RaisePropertyChanged(() => DevKey); }
        }

        private string _heartbeat;
        /// <summary>
        /// 最近一次心跳应答的心跳时间
        /// </summary>
        public string Heartbeat
        {
            get => _heartbeat;
            // Stored as display text rather than a time value, so this class does no parsing or
            // comparison on it.
            set { _heartbeat = value; RaisePropertyChanged(() => Heartbeat); }
        }

        private string _state;
        /// <summary>
        /// 在线/离线
        /// </summary>
        public string State
        {
            get => _state;
            // Also plain text, so any check for online or offline has to compare strings.
            set { _state = value; RaisePropertyChanged(() => State); }
        }

        private string _dataPointPath;
        /// <summary>
        /// 导入的子设备DP点文件
        /// </summary>
        public string DataPointPath
        {
            get => _dataPointPath;
            set { _dataPointPath = value; RaisePropertyChanged(() => DataPointPath); }
        }
    }
}
