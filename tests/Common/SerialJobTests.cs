/*
 * Opens a BaseSever through Function.Connect on the null modem, makes it the shared communication
 * server and checks traffic in both directions. A frame built from a WiFiFrame is written out byte
 * for byte, and bytes written in by the far end reach the handler registered for their header and
 * command. StopCommunicationServer runs in the finally block, so the port is shut even when an
 * assertion fails.
 */
using System.Linq;
using System.Threading;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model.Data;
using DebugHelper.Tests.Helpers;
using Tuya.Util;
using Xunit;

namespace DebugHelper.Tests.Common
{
    /// <summary>
    /// A server opened the way every page opens its port, over the null modem.
    /// </summary>
    public class SerialJobTests
    {
        [Fact]
        public void ServerOpenedByConnectSendsFramesAndHandsReceivedFramesToTheirHandler()
        {
            using (var modem = new NullModem())
            {
                BaseSever server = Function.Connect<BaseSever>(modem.PortName, 9600);
                // Connect returns the server unopened; Start opens the port.
                Assert.False(server.ConnectEntity.IsOpen);
                Assert.True(server.Start());
                CommonPara.SetCommunicationServer(server);
                try
                {
                    // the page asks again for the same port and gets the running server
                    Assert.Same(server, Function.Connect<BaseSever>(modem.PortName, 9600));

                    var query = new WiFiFrame { Header = new byte[] { 0x55, 0xAA }, Version = new byte[] { 0x03 }, CMD = new byte[] { 0x01 }, DataLength = new byte[] { 0x00, 0x00 } };
                    byte[] sent = query.ConvertFrameToBytes().ToArray();
                    // The last byte is the byte sum of the rest: 55 + AA + 03 + 01 = 0x103, kept
                    // as 03.
                    Assert.Equal(new byte[] { 0x55, 0xAA, 0x03, 0x01, 0x00, 0x00, 0x03 }, sent);
                    Assert.True(server.DataHandler.SendNoWait(sent, 1));
                    Assert.Equal(sent, modem.Receive(sent.Length));

                    WiFiFrame received = null;
                    var arrived = new ManualResetEvent(false);
                    // The pattern sets only the header and the command, so the frame below matches
                    // whatever its version byte is.
                    var pattern = new WiFiFrame { Header = new byte[] { 0x55, 0xAA }, CMD = new byte[] { 0x07 } };
                    server.FrameHandler.RegisterFrameReceivedHandler(pattern, (s, frame) => { received = frame; arrived.Set(); });
                    // a stray byte, then a status report carrying bool DP 1 = on
                    modem.Send(0x00, 0x55, 0xAA, 0x03, 0x07, 0x00, 0x05, 0x01, 0x01, 0x00, 0x01, 0x01, 0x12);

                    // The leading 0x00 is skipped, and the frame's sum 0x112, kept as 0x12,
                    // passes; the wait is bounded to three seconds.
                    Assert.True(arrived.WaitOne(3000));
                    Assert.Equal(new byte[] { 0x01, 0x01, 0x00, 0x01, 0x01 }, received.Data);
                }
                finally
                {
                    CommonPara.StopCommunicationServer();
                }
                // Stopping the shared server closes the port it was given.
                Assert.False(server.ConnectEntity.IsOpen);
            }
        }
    }
}
