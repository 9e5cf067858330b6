/*
 * Simulated sensor type codes; DoorMagnetism, value 0, is the only member.
 */
namespace ComFunction.WiFiCom
{
    public class TestSimulationSensorReq
    {
        public enum SimulationSensorType
        {
            DoorMagnetism = 0
        };
    }
}
