/*
 * Settings model for self-directed debugging sends: interval and timing text, data format, send
 * mode, data type, a duration in hours and minutes, and whether the test function is enabled.
 * Notifying properties raise PropertyChanged on each set through MvvmLight's ObservableObject.
 * TimeFlag, WiFiDataFormat, DelayTimes, IntervalTimes and the int DataType are plain
 * auto-properties whose changes views are not told of. Defaults are 100 for both int timings, 7
 * for the int DataType, Ordinary for DataCurrentType, 10 minutes, and a disabled test function.
 */
using DebugHelper.Common.Enum;
using GalaSoft.MvvmLight;

namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 自主调试
    /// </summary>
    public class SendDataSetModel : ObservableObject
    {
        /// <summary>
        /// IntervalTime holds text while IntervalTimes holds an int defaulting to 100; the two are
        /// separate, and no setter keeps them in step.
        /// </summary>
        private string _intervalTime;

        /// <summary>
        /// 间隔
        /// </summary>
        public string IntervalTime
        {
            get { return _intervalTime; }
            set { _intervalTime = value; RaisePropertyChanged(() => IntervalTime); }
        }

        private string _timingTime;

        /// <summary>
        /// 定时
        /// </summary>
        public string TimingTime
        {
            get { return _timingTime; }
            set { _timingTime = value; RaisePropertyChanged(() => TimingTime); }
        }

        private DataFormat _dataFormat;

        /// <summary>
        /// 数据格式
        /// </summary>
        public DataFormat Dataformat
        {
            get { return _dataFormat; }
            set { _dataFormat = value; RaisePropertyChanged(() => Dataformat); }
        }

        private DataSendMode _dataSendMode;

        /// <summary>
        /// 发送模式
        /// </summary>
        public DataSendMode DataSendmode
        {
            get { return _dataSendMode; }
            set { _dataSendMode = value; RaisePropertyChanged(() => DataSendmode); }
        }

        /// <summary>
        /// WiFi数据格式
        /// </summary>
        public string WiFiDataFormat { get; set; } = "subsection";

        /// <summary>
        /// 延时
        /// </summary>
        public int DelayTimes { get; set; } = 100;

        /// <summary>
        /// 间隔
        /// </summary>
        public int IntervalTimes { get; set; } = 100;

        /// <summary>
        /// 数据类型
        /// </summary>
        public int DataType { get; set; } = 7;

        /// <summary>
        /// Qualified as Enum.DataType because this class also has an int property named DataType,
        /// which a bare DataType.Ordinary in this initializer would resolve to instead of the enum.
        /// </summary>
        private DataType _dataType = Enum.DataType.Ordinary;

        /// <summary>
        /// 数据类型
        /// </summary>
        public DataType DataCurrentType
        {
            get { return _dataType; }
            // DataCurrentType and the int DataType are independent; setting one leaves the other
            // unchanged.
            set { _dataType = value; RaisePropertyChanged(() => DataCurrentType); }
        }
        private DurationType _duration;

        /// <summary>
        /// 持续模式
        /// </summary>
        public DurationType Duration
        {
            get { return _duration; }
            set { _duration = value; RaisePropertyChanged(() => Duration); }
        }

        /// <summary>
        /// 是否为定时
        /// </summary>
        public bool TimeFlag { get; set; }

        private int _continueHours;

        /// <summary>
        /// 时
        /// </summary>
        public int ContinueHours
        {
            get { return _continueHours; }
            set { _continueHours = value; RaisePropertyChanged(() => ContinueHours); }
        }

        /// <summary>
        /// Starts at 10 while ContinueHours starts at 0, so a new model holds a duration of 0 hours
        /// 10 minutes.
        /// </summary>
        private int _continueMinutes = 10;

        /// <summary>
        /// 分
        /// </summary>
        public int ContinueMinutes
        {
            get { return _continueMinutes; }
            set { _continueMinutes = value; RaisePropertyChanged(() => ContinueMinutes); }
        }

        /// <summary>
        /// Starts as DisEnable, so the test function stays off until something sets TestFuncStatus.
        /// </summary>
        private EnabledState _testFuncStatus = EnabledState.DisEnable;
        /// <summary>
        /// 测试功能是否可用
        /// </summary>
        public EnabledState TestFuncStatus
        {
            get { return _testFuncStatus; }
            set { _testFuncStatus = value; RaisePropertyChanged(() => TestFuncStatus); }
        }

    }
}
