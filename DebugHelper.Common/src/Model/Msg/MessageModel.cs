/*
 * Pairs a prompt message text with a language command string.
 */
namespace DebugHelper.Common.Model.Msg
{
    /// <summary>
    /// 消息提示
    /// </summary>
    public class MessageModel
    {
        public string Msg { get; set; }

        public string LanguageCmd { get; set; }
    }
}
