namespace DebugHelper.Ble.Model
{
    /// <summary>
    /// Mesh驱动模式 -- Mesh MCU
    /// </summary>
    public class BLEMeshMcuModel : BLEBaseModel
    {
    }
}
