namespace DebugHelper.Ble.Model
{
    /// <summary>
    /// 云驱动模式 -- Mesh
    /// </summary>
    public class BLEMeshCloudModel : BLEBaseModel
    {
    }
}
