/*
 * Relay action codes 0 to 2, each value set explicitly.
 */
namespace ComFunction.WiFiCom
{
    public class TestRelayReq
    {
        public enum RelayActionType
        {
            AllOn = 0,
            AllOff = 1,
            Twinkle = 2
        };
    }
}
