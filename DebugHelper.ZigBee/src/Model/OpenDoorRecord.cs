/*
 * Holds one open-door record, a DP and a time, both kept as text. Each setter stores the value and
 * raises a change notification, so bound views refresh.
 */
using GalaSoft.MvvmLight;
namespace DebugHelper.ZigBee.Model
{
    /// <summary>
    /// 开门记录类
    /// </summary>
    public class OpenDoorRecord: ObservableObject
    {
        private string _dp;
        /// <summary>
        /// DP
        /// </summary>
        public string DP
        {
            get
            {
                return _dp;
            }
            set
            {
                _dp = value;
                // The lambda form takes the property name from the property itself, so renaming DP
                // keeps the notification in step.
                RaisePropertyChanged(() => DP);
            }
        }
        private string _time;
        /// <summary>
        /// 时间
        /// </summary>
        public string Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                RaisePropertyChanged(() => Time);
            }
        }
    }
}
