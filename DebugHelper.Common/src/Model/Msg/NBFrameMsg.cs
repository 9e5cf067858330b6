/*
 * Reuses WiFiFrameMsg unchanged, so its Data is a WiFiFrame.
 */
namespace DebugHelper.Common.Model.Msg
{
    public class NBFrameMsg : WiFiFrameMsg
    {
    }
}
