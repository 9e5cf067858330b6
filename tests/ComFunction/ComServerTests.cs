/*
 * Tests the serial command servers from the device end of a NullModem. Each test starts a server,
 * runs its blocking command on a worker task and checks the exact request bytes. It then sends
 * reply frames built with Frame and awaits the decoded result. Replies must be sent while the task
 * is still waiting, and every test stops its server before the modem is disposed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ComFunction.LinuxCom;
using ComFunction.WiFiCom;
using ComFunction.ZigbeeCom;
using DebugHelper.Tests.Helpers;
using TuyaSmart.PMS.Models.CmdModels;
using TuyaSmart.PMS.Modules;
using Xunit;
using static DebugHelper.Tests.Helpers.Frames;
using BleCom = ComFunction.BleCom;

namespace DebugHelper.Tests.ComFunction
{
    /// <summary>The test plays the module on the far end of the null modem.</summary>
    public class ComServerTests
    {
        /// <summary>The data of an extended frame: protocol type 01, the sub-command, then the body.</summary>
        private static byte[] Ex(byte sub0, byte sub1, byte[] body) => new byte[] { 0x01, sub0, sub1 }.Concat(body).ToArray();

        /// <summary>
        /// UTF-8, as the servers encode bodies, so the length fields agree byte for byte.
        /// </summary>
        private static byte[] Json(string text) => Encoding.UTF8.GetBytes(text);

        private static T Open<T>(NullModem m) where T : CommunicationServer, new()
        {
            var server = new T();
            server.ConnectEntity.PortName = m.PortName;
            server.ConnectEntity.BaudRate = 9600;
            // A failed Start fails the test here instead of surfacing later as a timeout.
            Assert.True(server.Start());
            return server;
        }

        [Fact]
        public async Task WiFiGetCountryCodeSendsTheCommandAndDecodesTheReply()
        {
            using (var m = new NullModem())
            {
                var server = Open<WiFiComServer>(m);
                // The call blocks until a reply arrives or its retries end, so it runs on a task;
                // false becomes null.
                var call = Task.Run(() => server.GetCountryCode(out var rsp) ? rsp : null);
                // The last byte is the checksum: 0x55+0xAA+0x00+0x13+0x00+0x00 = 0x112, whose low
                // byte is 0x12.
                Assert.Equal(new byte[] { 0x55, 0xAA, 0x00, 0x13, 0x00, 0x00, 0x12 }, m.Receive(7));
                m.Send(Frame(0x00, 0x13, Json("{\"ret\":true,\"country\":\"CN\"}")));
                Assert.Equal("CN", (await call).Country);
                server.Stop();
            }
        }

        [Fact]
        public async Task ZigbeeReadMacSendsJsonAndDecodesTheReply()
        {
            using (var m = new NullModem())
            {
                var server = Open<ZigbeeComServer>(m);
                var call = Task.Run(() => server.ReadMAC(out var rsp) ? rsp : null);
                byte[] request = Frame(0x00, 0x01, Json("{\"mac\":\"read\"}"));
                Assert.Equal(request, m.Receive(request.Length));
                m.Send(Frame(0x00, 0x01, Json("{\"mac\":\"A4C138000001\"}")));
                Assert.Equal("A4C138000001", (await call).MAC);
                server.Stop();
            }
        }

        [Fact]
        public async Task BleColorLampSendsAnExtendedFrameWhoseLengthCountsProtocolTypeAndSubCommand()
        {
            using (var m = new NullModem())
            {
                var server = Open<BleCom.BleComServer>(m);
                var lamp = new BleCom.TestColorMixingLampReq { R = 1, G = 2, B = 3, Brightness = 4, ColorTemperature = 5 };
                var call = Task.Run(() => server.TestColorMixingLamp(lamp, out var rsp) ? rsp : null);
                // Length 0x0008 counts protocol type 01, sub-command 00 0A and the five raw colour
                // bytes. The checksum is the low byte of the sum of all earlier bytes: 0x211 gives
                // 0x11.
                Assert.Equal(new byte[] { 0x55, 0xAA, 0x00, 0xF0, 0x00, 0x08, 0x01, 0x00, 0x0A, 1, 2, 3, 4, 5, 0x11 }, m.Receive(15));
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x0A, Json("{\"ret\":true}"))));
                Assert.True((await call).Ret);
                server.Stop();
            }
        }

        [Fact]
        public async Task LinuxSwitchTestModeDecodesTheReply()
        {
            using (var m = new NullModem())
            {
                var server = Open<LinuxComServer>(m);
                var call = Task.Run(() => server.SwitchTestMode(out var rsp) ? rsp : null);
                // A null request gives a zero length and no data, so the frame is 7 bytes with
                // command 0x00.
                Assert.Equal(Frame(0x00, 0x00), m.Receive(7));
                // The reply uses lower camel case JSON names, and DeviceType and WriteMac must
                // still be filled from them.
                m.Send(Frame(0x00, 0x00, Json("{\"comProtocol\":\"2.0\",\"deviceType\":\"ipc\",\"writeMac\":true}")));
                var rsp = await call;
                Assert.Equal("ipc", rsp.DeviceType);
                Assert.True(rsp.WriteMac);
                server.Stop();
            }
        }

        [Fact]
        public async Task LinuxLedTestSendsTheLightActionAsANumber()
        {
            using (var m = new NullModem())
            {
                var server = Open<LinuxComServer>(m);
                var call = Task.Run(() => server.TestLED(new TestLEDReq { LightAction = TestLEDReq.LightActionType.Twinkle }, out var rsp) ? rsp : null);
                // The enum value Twinkle is serialized as the number 2, not as its name.
                byte[] request = Frame(0x00, (byte)LinuxCmdType.TestLED, Json("{\"lightAction\":2}"));
                Assert.Equal(request, m.Receive(request.Length));
                m.Send(Frame(0x00, (byte)LinuxCmdType.TestLED, Json("{\"ret\":true}")));
                Assert.True((await call).Ret);
                server.Stop();
            }
        }

        [Fact]
        public async Task KeyEventsGoToTheHandlerUntilItBreaks()
        {
            using (var m = new NullModem())
            {
                var server = Open<ZigbeeComServer>(m);
                var keys = new List<int>();
                // The handler breaks on its second key, so the frame with keyID 3 never reaches it
                // and KeyTest still returns true.
                var call = Task.Run(() => server.KeyTest(rsp => { keys.Add(rsp.KeyID); return keys.Count == 2 ? ReceiveControl.Break : ReceiveControl.Continue; }));
                // The Zigbee key test carries one data byte 0x00, which makes 8 bytes.
                Assert.Equal(Frame(0x00, 0x0A, 0x00), m.Receive(8));
                m.Send(Frame(0x00, 0x0A, Json("{\"keyID\":1}")));
                m.Send(Frame(0x00, 0x0A, Json("{\"keyID\":2}")));
                m.Send(Frame(0x00, 0x0A, Json("{\"keyID\":3}")));
                Assert.True(await call);
                Assert.Equal(new[] { 1, 2 }, keys);
                server.Stop();
            }
        }

        [Fact]
        public async Task WiFiKeyTestSendsThePeripheralTestAndHandsOnTheKeyEvents()
        {
            using (var m = new NullModem())
            {
                var server = Open<WiFiComServer>(m);
                var keys = new List<int>();
                var call = Task.Run(() => server.TestKey(rsp => { keys.Add(rsp.KeyId); return keys.Count == 2 ? ReceiveControl.Break : ReceiveControl.Continue; }));
                // The WiFi key test goes out as an extended 0xF0 frame with sub-command 00 03 and
                // an empty body; the replies carry the same sub-command.
                byte[] request = Frame(0x00, 0xF0, Ex(0x00, 0x03, new byte[0]));
                Assert.Equal(request, m.Receive(request.Length));
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x03, Json("{\"keyID\":1}"))));
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x03, Json("{\"keyID\":2}"))));
                Assert.True(await call);
                Assert.Equal(new[] { 1, 2 }, keys);
                server.Stop();
            }
        }

        [Fact]
        public async Task BleKeyTestSendsThePeripheralTestAndIsFalseWhenNoReplyCame()
        {
            using (var m = new NullModem())
            {
                var server = Open<BleCom.BleComServer>(m);
                var keys = new List<int>();
                var call = Task.Run(() => server.TestKey(rsp => { keys.Add(rsp.KeyId); return ReceiveControl.Break; }));
                byte[] request = Frame(0x00, 0xF0, Ex(0x00, 0x03, new byte[0]));
                Assert.Equal(request, m.Receive(request.Length));
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x03, Json("{\"keyID\":1}"))));
                Assert.True(await call);
                Assert.Equal(new[] { 1 }, keys);

                // With no reply, two 50 ms waits pass and no frame reaches the callback, so the
                // result is false.
                Assert.False(server.TestKey(rsp => ReceiveControl.Break, 2, 50));
                server.Stop();
            }
        }

        [Fact]
        public async Task RepliesToAnotherCommandOrSubCommandAreIgnored()
        {
            using (var m = new NullModem())
            {
                var server = Open<WiFiComServer>(m);
                var call = Task.Run(() => server.SetSnValueMode(new SetSnValueReq { Sn = "A1" }, out var rsp) ? rsp : null);
                byte[] request = Frame(0x00, 0xF0, Ex(0x00, 0x0F, Json("{\"sn\":\"A1\"}")));
                Assert.Equal(request, m.Receive(request.Length));
                // Both this reply (sub-command 0x10) and the next one (command 0x13) must be
                // skipped. Only the 0x0F reply may set the result, and either skipped reply would
                // have made Ret false.
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x10, Json("{\"ret\":false}"))));
                m.Send(Frame(0x00, 0x13, Json("{\"ret\":false}")));
                m.Send(Frame(0x00, 0xF0, Ex(0x00, 0x0F, Json("{\"ret\":true}"))));
                Assert.True((await call).Ret);
                server.Stop();
            }
        }

        [Fact]
        public async Task ASecondServerStartedAtOnceAfterTheFirstStoppedGetsItsFirstReply()
        {
            using (var m = new NullModem())
            {
                // Three quick start-stop cycles on one port; the server opened afterwards must
                // still get its first reply.
                for (int i = 0; i < 3; i++)
                    Open<WiFiComServer>(m).Stop();
                var server = Open<WiFiComServer>(m);
                var call = Task.Run(() => server.GetCountryCode(out var rsp) ? rsp : null);
                Assert.Equal(7, m.Receive(7).Length);
                m.Send(Frame(0x00, 0x13, Json("{\"ret\":true,\"country\":\"CN\"}")));
                Assert.Equal("CN", (await call)?.Country);
                server.Stop();
            }
        }

        [Fact]
        public void AReplyThatNeverComesGivesFalseInTheTimeAsked()
        {
            using (var m = new NullModem())
            {
                var server = Open<WiFiComServer>(m);
                var watch = Stopwatch.StartNew();
                // Three attempts 100 ms apart take about 300 ms. The range allows timing slack,
                // and rsp must stay null.
                Assert.False(server.GetMacAndMuid(out var rsp, 3, 100));
                Assert.Null(rsp);
                Assert.InRange(watch.ElapsedMilliseconds, 250, 2000);
                server.Stop();
            }
        }
    }
}
