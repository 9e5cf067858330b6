// Stands in for the outside production-test serial library (not in the repository, not served): the
// frames that ComFunction's servers send and wait for, laid out for the serial-frame stand-in
// (stubs/Tuya), which writes them and cuts them from the line.
using System;
using System.Linq;
using Tuya.Module;
using Tuya.Util;

namespace TuyaSmart.PMS.Models
{
    /// <summary>
    /// Header (55 AA), version, command, a two-byte big-endian length, the data (as many bytes as the
    /// length says) and a checksum: the sum of all the bytes before it, modulo 256.
    /// </summary>
    public class BasicFrame
    {
        [FrameFormat(FieldIndex = 0, Length = 2)]
        public byte[] Header { get; set; }

        [FrameFormat(FieldIndex = 1, Length = 1)]
        public byte[] Version { get; set; }

        [FrameFormat(FieldIndex = 2, Length = 1)]
        public byte[] CMD { get; set; }

        [FrameFormat(FieldIndex = 3, Length = 2)]
        public byte[] DataLength { get; set; }

        [FrameFormat(FieldIndex = 4, LengthBy = nameof(DataLength))]
        public byte[] Data { get; set; }

        [FrameFormat(FieldIndex = 5, Length = 1, FieldType = FrameFieldType.CheckSum)]
        public byte[] CheckSum => Sum(this);

        internal static byte[] Sum(object frame)
        {
            byte[] bytes = frame.ConvertFrameToBytes(FrameFieldType.Func).ToArray();
            return new[] { CommunicationHelper.Sumcheck(bytes, bytes.Length) };
        }
    }

    /// <summary>
    /// A frame whose data begins with a protocol type (one byte) and a sub-command (two bytes); the
    /// length counts them.
    /// </summary>
    public class BasicFrameEx
    {
        [FrameFormat(FieldIndex = 0, Length = 2)]
        public byte[] Header { get; set; }

        [FrameFormat(FieldIndex = 1, Length = 1)]
        public byte[] Version { get; set; }

        [FrameFormat(FieldIndex = 2, Length = 1)]
        public byte[] CMD { get; set; }

        [FrameFormat(FieldIndex = 3, Length = 2)]
        public byte[] DataLength { get; set; }

        [FrameFormat(FieldIndex = 4, Length = 1)]
        public byte[] ProtocolType { get; set; }

        [FrameFormat(FieldIndex = 5, Length = 2)]
        public byte[] SubCMD { get; set; }

        [FrameFormat(FieldIndex = 6, LengthBy = nameof(BodyLength))]
        public byte[] Data { get; set; }

        [FrameFormat(FieldIndex = 7, Length = 1, FieldType = FrameFieldType.CheckSum)]
        public byte[] CheckSum => BasicFrame.Sum(this);

        /// <summary>The length of Data: DataLength less the protocol type and the sub-command.</summary>
        public byte[] BodyLength => CommunicationHelper.CalculateLength(Math.Max(0, (DataLength[0] << 8 | DataLength[1]) - 3), 2);
    }
}
