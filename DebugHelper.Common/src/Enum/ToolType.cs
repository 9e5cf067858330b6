using System;

namespace DebugHelper.Common.Enum
{
    /// <summary>
    /// Values 0 to 12 select the tool; UARTCommon is 0 and is the default.
    /// </summary>
    public enum ToolType
    {
        UARTCommon = 0,

        ZigbeeDoorLock = 1,

        ApartmentDoorLock = 2,

        BLEDoorLock = 3,

        Gateway = 4,

        WiFi = 5,

        ZigBeeApartmentDoorLock = 6,

        /// <summary>
        /// Values for lock and module tools must stay unique, so new tools get new numbers.
        /// </summary>
        WiFiDoorLock =7,

        WiFiLowPower =8,

        NB=9,

        BLE=10,

        BLEMesh=11,

        ZigBeePowerController=12
    }
}
