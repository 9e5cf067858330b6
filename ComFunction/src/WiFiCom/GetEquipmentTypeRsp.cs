/*
 * Holds a single byte Type, with no JSON key mapping declared.
 */
using System;

namespace ComFunction.WiFiCom
{
    public class GetEquipmentTypeRsp
    {
        public byte Type { get; set; }
    }
}
