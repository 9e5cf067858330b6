/*
 * Switching sensor type codes 0 to 5, from DoorMagnetism through WaterImmersion, each set
 * explicitly.
 */
namespace ComFunction.WiFiCom
{
    public class TestSwitchingSensorReq
    {
        public enum SwitchingSensorType
        {
            DoorMagnetism = 0,
            Infrared = 1,
            Photosensitive = 2,
            Smoke = 3,
            Gas = 4,
            WaterImmersion = 5
        };
    }
}
