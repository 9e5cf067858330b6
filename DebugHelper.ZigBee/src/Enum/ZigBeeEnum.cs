/*
 * Declares an empty internal class with no members or state.
 */
namespace DebugHelper.ZigBee.Enum
{
    class ZigBeeEnum
    {
    }
}
