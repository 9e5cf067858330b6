/*
 * Kinds are coded 1 to 4, so the zero default matches no named kind.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum SubDevType
    {
        ZigBee=1,

        Ble=2,
        
        Infrared=3,//红外

        Other=4
    }
}
