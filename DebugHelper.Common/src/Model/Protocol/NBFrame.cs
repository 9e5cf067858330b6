/*
 * Inherits WiFiFrame's layout, checksum and receive helpers unchanged; its constructor does
 * nothing.
 */
using DebugHelper.Common.Model.Data;

namespace DebugHelper.Common.Model.Protocol
{
    public class NBFrame : WiFiFrame
    {
        public NBFrame()
        {

        }
    }
}
