/*
 * Generic message envelope pairing a parsed frame of type T with its raw bytes, text, DataState,
 * timestamp string and MsgType.
 */
using DebugHelper.Common.Enum;

namespace DebugHelper.Common.Model.Msg
{
    public class CommonFrame<T>
    {
        public T Data { get; set; }

        public string msg { get; set; }

        public DataState state { get; set; }

        public byte[] bareData { get; set; }

        public string timestamp { get; set; }

        public MsgType msgType { get; set; }
    }
}
