/*
 * Binds the CommonFrame message envelope to BLEDoorLockFrame and adds no members.
 */
using DebugHelper.Common.Model.Data;

namespace DebugHelper.Common.Model.Msg
{
    public class BLEFrameMsg : CommonFrame<BLEDoorLockFrame>
    {
    }
}
