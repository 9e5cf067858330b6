// Stands in for the outside production-test serial library (not in the repository, not served): the
// frames that ComFunction's servers send and wait for.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TuyaSmart.PMS.Models
{
    /// <summary>
    /// Header (55 AA), version, command, a two-byte big-endian length, the data (as many bytes as the
    /// length says) and a checksum: the sum of all the bytes before it, modulo 256. As a template to
    /// wait for, a frame matches every frame whose fields equal those set on it.
    /// </summary>
    public class BasicFrame
    {
        public byte[] Header { get; set; }

        public byte[] Version { get; set; }

        public byte[] CMD { get; set; }

        public byte[] DataLength { get; set; }

        public byte[] Data { get; set; }

        /// <summary>The fields in the order they go on the line.</summary>
        internal virtual byte[][] Fields => new[] { Header, Version, CMD, DataLength, Data };

        /// <summary>The frame on the line: the fields that are set, then the checksum.</summary>
        internal byte[] ToBytes()
        {
            var bytes = Fields.Where(f => f != null).SelectMany(f => f).ToList();
            bytes.Add(Checksum(bytes, bytes.Count));
            return bytes.ToArray();
        }

        internal static byte Checksum(IList<byte> bytes, int count)
        {
            int sum = 0;
            for (int i = 0; i < count; i++)
                sum += bytes[i];
            return (byte)sum;
        }

        /// <summary>Every field set on this template is equal in the frame.</summary>
        internal bool Matches(BasicFrame frame)
        {
            return frame != null && Fields.Zip(frame.Fields, (wanted, got) => wanted == null || got != null && wanted.SequenceEqual(got)).All(equal => equal);
        }

        /// <summary>
        /// A frame of this template's kind read from a whole frame cut from the line (checksum
        /// checked); null when it does not fit the kind.
        /// </summary>
        internal virtual BasicFrame Read(byte[] frame)
        {
            return new BasicFrame
            {
                Header = frame.Take(2).ToArray(),
                Version = new[] { frame[2] },
                CMD = new[] { frame[3] },
                DataLength = new[] { frame[4], frame[5] },
                Data = frame.Skip(6).Take(frame.Length - 7).ToArray()
            };
        }
    }

    /// <summary>
    /// A frame whose data begins with a protocol type (one byte) and a sub-command (two bytes); the
    /// length counts them.
    /// </summary>
    public class BasicFrameEx : BasicFrame
    {
        public byte[] ProtocolType { get; set; }

        public byte[] SubCMD { get; set; }

        internal override byte[][] Fields => new[] { Header, Version, CMD, DataLength, ProtocolType, SubCMD, Data };

        internal override BasicFrame Read(byte[] frame)
        {
            BasicFrame basic = base.Read(frame);
            if (basic.Data.Length < 3)
                return null;
            return new BasicFrameEx
            {
                Header = basic.Header,
                Version = basic.Version,
                CMD = basic.CMD,
                DataLength = basic.DataLength,
                ProtocolType = new[] { basic.Data[0] },
                SubCMD = new[] { basic.Data[1], basic.Data[2] },
                Data = basic.Data.Skip(3).ToArray()
            };
        }
    }
}
