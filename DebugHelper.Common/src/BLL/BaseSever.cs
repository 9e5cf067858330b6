/*
 * Adds a show-message token that starts as "Message13" and switches to "Message20" when IsMcuDebug
 * is set to false; setting it back to true leaves the token unchanged.
 */
using Tuya.Module;

namespace DebugHelper.Common.BLL
{
    public class BaseSever : CommunicationServer
    {
        protected string messageShowId = "Message13";

        private bool isMcuDebug = true;

        public string SendMessageId { get; set; }

        public bool IsMcuDebug
        {
            get
            {
                return isMcuDebug;
            }
            set
            {
                isMcuDebug = value;
                if (!isMcuDebug)
                {
                    messageShowId = "Message20";
                }
            }
        }
    }
}
