/*
 * Motor action codes 0 to 3, with explicit values so reordering members keeps each code.
 */
namespace ComFunction.WiFiCom
{
    public class TestElectricMachineryReq
    {
        public enum RelayActionType
        {
            PositiveRotation = 0,
            Reversal = 1,
            Stop = 2,
            Repeated = 3
        };
    }
}
