// Stands in for the outside serial-frame library (not in the repository, not served): what a
// server reports of the bytes it sent or received.
using Tuya.Module;

namespace Tuya.Model
{
    public class ComLogInfo
    {
        public OperateType OpType { get; set; }

        public byte[] Data { get; set; }
    }
}
