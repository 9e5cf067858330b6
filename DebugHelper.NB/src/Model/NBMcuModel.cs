/*
 * Holds the MCU-side settings of the NB page on top of the base model: the wake-up method, as a
 * drop-down list with its selected item, and the heartbeat interval as entered text. Each setter
 * raises PropertyChanged so bound controls follow code changes.
 */
using DebugHelper.Common.Model;
using System.Collections.ObjectModel;

namespace DebugHelper.NB.Model
{
    /// <summary>
    /// NB MCU端（模拟MCU）页面的数据模型：休眠唤醒方式和心跳包发送间隔
    /// </summary>
    public class NBMcuModel : BaseDataModel
    {
        private ObservableCollection<ComboBoxInfoModel<int>> _sleepLockList;
        /// <summary>
        /// 休眠唤醒方式下拉列表
        /// </summary>
        public ObservableCollection<ComboBoxInfoModel<int>> SleepLockList
        {
            get { return _sleepLockList; }
            set { _sleepLockList = value; RaisePropertyChanged(() => SleepLockList); }
        }

        private ComboBoxInfoModel<int> _sleepLock;
        /// <summary>
        /// 休眠唤醒方式
        /// </summary>
        public ComboBoxInfoModel<int> SleepLock
        {
            get { return _sleepLock; }
            set { _sleepLock = value; RaisePropertyChanged(() => SleepLock); }
        }

        private string _heartbeatInterval;
        /// <summary>
        /// 心跳包发送间隔
        /// </summary>
        public string HeartbeatInterval
        {
            get { return _heartbeatInterval; }
            // Kept as a string, so no range or number check happens here; whoever sends it must
            // parse it.
            set { _heartbeatInterval = value; RaisePropertyChanged(() => HeartbeatInterval); }
        }
    }
}
