/*
 * Envelope for a ZigbeeFrame with the same members as CommonFrame<T>, but declared on its own, so
 * it cannot be passed where a CommonFrame<ZigbeeFrame> is expected.
 */
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model.Data;

namespace DebugHelper.Common.Model.Msg
{
    public class ZigbeeFrameMsg
    {
        public ZigbeeFrame Data { get; set; }

        public string msg { get; set; }

        public DataState state { get; set; }

        public byte[] bareData { get; set; }

        public string timestamp { get; set; }

        public MsgType msgType { get; set; }
    }
}
