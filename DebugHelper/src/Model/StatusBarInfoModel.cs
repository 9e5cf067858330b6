using DebugHelper.Common;

namespace DebugHelper.Model
{
    /// <summary>
    /// 状态栏信息Model
    /// </summary>
    public class StatusBarInfoModel
    {
        /// <summary>
        /// 显示的信息
        /// </summary>
        public string ShowMsg { get; set; }
        /// <summary>
        /// 信息类型
        /// </summary>
        public BarMsgType MsgType { get; set; }
    }
}
