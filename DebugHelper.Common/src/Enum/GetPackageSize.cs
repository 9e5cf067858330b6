/*
 * Casting to int gives an index from 0 to 3, not the byte count in the name.
 */
using System;

namespace DebugHelper.Common.Enum
{
    public enum GetPackageSize
    {
        Byte128=0,
        Byte256=1,
        Byte512=2,
        Byte1024=3
    }
}
