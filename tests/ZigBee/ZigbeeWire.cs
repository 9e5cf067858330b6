using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Tests.Helpers;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using Xunit;

namespace DebugHelper.Tests.ZigBee
{
    /// <summary>The ZigBee tests share the messenger tokens of the pages: they run one after another.</summary>
    [CollectionDefinition("ZigBee", DisableParallelization = true)]
    public class ZigBeeCollection
    {
    }

    /// <summary>The device end of a ZigBee serial line: frames 55 AA, version, seq(2), cmd, len(2), data, sum.</summary>
    internal static class ZigbeeWire
    {
        /// <summary>Door-lock DP schema: 0x26 unlock notice (bool), 0x02 unlock by password (value).</summary>
        public static DpModel Schema => JsonConvert.DeserializeObject<DpModel>(
            "{\"Pro_Key\":\"lockpid1\",\"Dp_Data\":[{\"id\":38,\"code\":\"unlock\",\"name\":\"Unlock\",\"mode\":\"ro\",\"type\":\"obj\",\"property\":{\"type\":\"bool\"}}," +
            "{\"id\":2,\"code\":\"unlock_password\",\"name\":\"Password\",\"mode\":\"ro\",\"type\":\"obj\",\"property\":{\"type\":\"value\",\"min\":0,\"max\":999,\"step\":1}}]}");

        /// <summary>The program's language dictionary, as the BLLs read their texts.</summary>
        public static void LoadLanguage()
        {
            SingletonInfo.GetInstance().globalresdic = Language.Load("en-us");
        }

        public static byte[] Frame(byte version, byte cmd, byte[] seq, params byte[] data)
        {
            var frame = new List<byte> { 0x55, 0xAA, version, seq[0], seq[1], cmd, (byte)(data.Length >> 8), (byte)data.Length };
            frame.AddRange(data);
            frame.Add((byte)frame.Sum(b => b));
            return frame.ToArray();
        }

        /// <summary>The next frame the program wrote, without a wake-up preamble of zeros; null when none came.</summary>
        public static byte[] Read(NullModem modem, int timeoutMs = 3000)
        {
            var head = new List<byte>();
            while (head.Count < 2 || head[head.Count - 2] != 0x55 || head[head.Count - 1] != 0xAA)
            {
                byte[] b = modem.Receive(1, timeoutMs);
                if (b.Length == 0)
                    return null;
                head.Add(b[0]);
            }
            byte[] rest = modem.Receive(6);
            byte[] tail = modem.Receive((rest[4] << 8 | rest[5]) + 1);
            return new byte[] { 0x55, 0xAA }.Concat(rest).Concat(tail).ToArray();
        }

        /// <summary>Reads frames until one with the command comes.</summary>
        public static byte[] ReadCmd(NullModem modem, byte cmd)
        {
            byte[] frame;
            while ((frame = Read(modem)) != null && frame[5] != cmd)
            {
            }
            Assert.NotNull(frame);
            return frame;
        }

        public static byte[] Seq(byte[] frame) => new[] { frame[3], frame[4] };

        public static byte[] Data(byte[] frame) => frame.Skip(8).Take(frame.Length - 9).ToArray();
    }

    /// <summary>What a BLL sends to a message area (a messenger token).</summary>
    internal sealed class ShownMessages : IDisposable
    {
        private readonly BlockingCollection<ZigbeeFrameMsg> messages = new BlockingCollection<ZigbeeFrameMsg>();

        public ShownMessages(string token)
        {
            Messenger.Default.Register<ZigbeeFrameMsg>(this, token, messages.Add);
        }

        public ZigbeeFrameMsg Next(Func<ZigbeeFrameMsg, bool> match, int timeoutMs = 3000)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (messages.TryTake(out ZigbeeFrameMsg msg, Math.Max(0, timeoutMs - (int)watch.ElapsedMilliseconds)))
            {
                if (match(msg))
                    return msg;
            }
            return null;
        }

        public void Dispose() => Messenger.Default.Unregister(this);
    }

    /// <summary>What a BLL hands on to its view under a messenger token.</summary>
    internal sealed class Handed<T> : IDisposable
    {
        private readonly BlockingCollection<T> items = new BlockingCollection<T>();

        public Handed(string token)
        {
            Messenger.Default.Register<T>(this, token, items.Add);
        }

        public T Next(int timeoutMs = 3000)
        {
            Assert.True(items.TryTake(out T item, timeoutMs), "nothing handed on");
            return item;
        }

        public void Dispose() => Messenger.Default.Unregister(this);
    }
}
