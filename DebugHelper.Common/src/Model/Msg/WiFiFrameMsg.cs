/*
 * Binds the CommonFrame envelope to WiFiFrame and adds no members.
 */
using DebugHelper.Common.Model.Data;

namespace DebugHelper.Common.Model.Msg
{
    public class WiFiFrameMsg : CommonFrame<WiFiFrame>
    {

    }
}
