/*
 * LED state codes 0 to 2, each value set explicitly.
 */
namespace ComFunction.WiFiCom
{
    public class TestLedReq
    {
        public enum LedStateType
        {
            AllBright = 0,
            AllExtinguish = 1,
            Twinkle = 2
        };
    }
}
