// Stands in for the outside serial-frame library (not in the repository, not served): how a frame
// class lays out its fields.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tuya.Module
{
    /// <summary>
    /// The kind of a frame field. Func, the default, is an ordinary field: it is always written.
    /// A field of another kind is written only when the conversion names its kind.
    /// </summary>
    [Flags]
    public enum FrameFieldType
    {
        Func = 0,
        Header = 1,
        Version = 2,
        Cmd = 4,
        CheckSum = 8,
        Len = 16,
        Data = 32,
        All = 63,
        CMD_LEN_DATA_CHECKSUM = Cmd | Len | Data | CheckSum
    }

    /// <summary>
    /// Marks a byte[] property as a frame field. Fields follow each other by FieldIndex; a field is
    /// Length bytes long, or, with LengthBy, as long as the big-endian number in the field that
    /// LengthBy names. A property with no setter (a checksum) is computed by the frame itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FrameFormatAttribute : Attribute
    {
        public int FieldIndex { get; set; }

        public int Length { get; set; }

        public string LengthBy { get; set; }

        public FrameFieldType FieldType { get; set; }

        internal static IEnumerable<(PropertyInfo Property, FrameFormatAttribute Format)> Fields(Type type)
        {
            return type.GetProperties()
                .Select(p => (p, p.GetCustomAttribute<FrameFormatAttribute>()))
                .Where(f => f.Item2 != null)
                .OrderBy(f => f.Item2.FieldIndex);
        }

        /// <summary>Every field that the pattern sets is equal in the frame.</summary>
        internal static bool Matches(object pattern, object frame)
        {
            return pattern.GetType().IsInstanceOfType(frame) && Fields(pattern.GetType()).All(f =>
                !f.Property.CanWrite || !(f.Property.GetValue(pattern) is byte[] wanted)
                || wanted.SequenceEqual((byte[])f.Property.GetValue(frame)));
        }

        /// <summary>
        /// Reads one frame of the pattern's type from the start of bytes. Gives its length, with frame
        /// null when its checksum is wrong; 0 when more bytes are needed; -1 when the bytes do not fit
        /// the pattern.
        /// </summary>
        internal static int Read(object pattern, IList<byte> bytes, out object frame)
        {
            Type type = pattern.GetType();
            object read = frame = Activator.CreateInstance(type);
            var computed = new List<(PropertyInfo, byte[])>();
            int position = 0;
            foreach (var (property, format) in Fields(type))
            {
                int length = format.LengthBy == null ? format.Length
                    : ((byte[])type.GetProperty(format.LengthBy).GetValue(read)).Aggregate(0, (n, b) => n << 8 | b);
                if (position + length > bytes.Count)
                    return 0;
                byte[] value = bytes.Skip(position).Take(length).ToArray();
                position += length;
                if (!property.CanWrite)
                {
                    computed.Add((property, value));
                    continue;
                }
                if (property.GetValue(pattern) is byte[] wanted && !wanted.SequenceEqual(value))
                    return -1;
                property.SetValue(frame, value);
            }
            if (computed.Any(c => !((byte[])c.Item1.GetValue(read)).SequenceEqual(c.Item2)))
                frame = null;
            return position;
        }
    }
}
