/*
 * Extends DataPointModel with one property, a hint text for a text box, whose setter stores the
 * value and then raises PropertyChanged.
 */
namespace DebugHelper.Common.Model
{
    /// <summary>
    /// 控制DP点数据显示的Model（功能点页面的行为逻辑）
    /// </summary>
    public class DataPointExModel : DataPointModel
    {
        /// <summary>
        /// 文本框的提示语
        /// </summary>
        private string _textTip;

        /// <summary>
        /// 文本框的提示语
        /// </summary>
        public string TextTip
        {
            get { return _textTip; }
            set
            {
                _textTip = value;
                RaisePropertyChanged(() => TextTip);
            }
        }
    }
}
