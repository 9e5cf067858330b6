/*
 * Holds a product id and an upgrade version, both as plain strings.
 */
namespace DebugHelper.ZigBee.Model
{
    public class OTAUpgradeModel
    {
        public string Pid { get; set; }

        public string UpgradeVer { get; set; }
    }
}
