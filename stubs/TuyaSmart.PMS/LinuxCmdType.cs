// Stands in for the outside production-test serial library (not in the repository, not served): the
// command bytes of the Linux production test. The real values are not known here: EnterTestMode is
// 00 as with every other module; the others are numbered in the order LinuxComServer lists them.
namespace TuyaSmart.PMS.Models.CmdModels
{
    public enum LinuxCmdType : byte
    {
        EnterTestMode = 0x00,
        GetMasterFirmwareFinger,
        GetSlaveFirmwareFinger,
        WriteConfigInfo,
        ReadConfigInfo,
        WriteMasterMAC,
        ReadMasterMAC,
        WriteSlaveMAC,
        ReadSlaveMAC,
        TestSelf,
        TestKey,
        TestLED,
        WriteBSN,
        ReadBSN,
        WriteSN,
        ReadSN,
        TestMasterRF,
        TestSlaveRF,
        TestBandwidth,
        PreviewVideo,
        TestIRCUT,
        TestHorn,
        TestMike,
        TestIRLED,
        CameraTest,
        WriteCountryCode,
        ReadCountryCode,
        TestMotor
    }
}
