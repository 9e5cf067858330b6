/*
 * Binds the CommonFrame envelope to GateWayFrame and adds no members.
 */
using DebugHelper.Common.Model.Data;

namespace DebugHelper.Common.Model.Msg
{
    public class GateWayFrameMsg : CommonFrame<GateWayFrame>
    {

    }
}
