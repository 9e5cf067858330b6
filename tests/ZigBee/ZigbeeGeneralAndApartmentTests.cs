/*
 * Drives the ZigBee general (protocol version 2) and apartment door-lock (version 3) pages' BLLs
 * and view model over a NullModem, with the test playing the other device through ReadCmd, Frame,
 * Seq and Data. Open connects a server at 9600 baud on the modem's port, checks that it starts and
 * keeps it so Dispose can stop it. A test starts a side, reads the frame it sends, answers with
 * the same sequence bytes, and checks the next frame or the messages shown.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Tests.Helpers;
using DebugHelper.ZigBee.BLL;
using DebugHelper.ZigBee.Model;
using DebugHelper.ZigBee.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Xunit;
using static DebugHelper.Tests.ZigBee.ZigbeeWire;

namespace DebugHelper.Tests.ZigBee
{
    /// <summary>
    /// The ZigBee general page (protocol version 2) and the ZigBee apartment door-lock page
    /// (version 3): each side as its view model joins it, against a device played by the test.
    /// </summary>
    [Collection("ZigBee")]
    public class ZigbeeGeneralAndApartmentTests : IDisposable
    {
        /// <summary>
        /// The BLL opens modem.PortName while the test writes and reads the device's end through
        /// modem.
        /// </summary>
        private readonly NullModem modem = new NullModem();
        private Tuya.Module.CommunicationServer server;

        public ZigbeeGeneralAndApartmentTests()
        {
            // The language is loaded before every test, so the texts the pages show, such as
            // "Timed out" checked below, are present.
            LoadLanguage();
        }

        private T Open<T>() where T : Tuya.Module.CommunicationServer, new()
        {
            var opened = Function.Connect<T>(modem.PortName, 9600);
            // A port that fails to start fails the test here rather than in a later read.
            Assert.True(opened.Start());
            server = opened;
            return opened;
        }

        [Fact]
        public void GeneralModuleSideQueriesTheMcuAndAnswersItsDpReport()
        {
            // as ZigBeeCloudUC gives the view model its names and registers it when ZigbeePage loads
            var vm = new ZigBeeCloudViewModel { SerialPortName = "ZigBeeCloudSerialPortUC", ToMainShowMsgUCId = "ZigBeeCloudShowMsg", DataPointName = "ZigBeeCloudDataPointUC" };
            // Register subscribes the view model to the names above; sending the port model under
            // SerialPortName then opens the port.
            vm.Register();
            var port = new SerialPortModel { ComPortName = new ComboboxInfoModel { Text = modem.PortName }, BaudRate = "9600", comPortstate = true };
            try
            {
                Messenger.Default.Send(port, vm.SerialPortName);
                vm.DataModel.DevNetStatus = vm.DataModel.DevNetStatusList.First(s => s.Key == ModuleNetStatus.Connected);
                // Start waits for the module's product answer, so it runs off the test thread and
                // must end within 3 s once that answer is sent.
                Task start = Task.Run(() => vm.StartCommand.Execute(null));

                byte[] query = ReadCmd(modem, 0x01);
                // The query's third byte must be 0x02, the same value this test passes first to
                // Frame for the general page.
                Assert.Equal(0x02, query[2]);
                // The reply reuses the query's sequence bytes so that the module side takes it as
                // the answer to its query.
                modem.Send(Frame(0x02, 0x01, Seq(query), Encoding.UTF8.GetBytes("{\"p\":\"lockpid1\",\"v\":\"1.0.0\"}")));
                Assert.True(start.Wait(3000));
                // the first product information is followed by the network status the page shows
                Assert.Equal(new[] { (byte)ModuleNetStatus.Connected }, Data(ReadCmd(modem, 0x02)));
                Assert.True(vm.DataModel.IsCanFunc);

                modem.Send(Frame(0x02, 0x06, new byte[] { 0x00, 0x21 }, 0x26, 0x01, 0x00, 0x01, 0x01));
                byte[] ack = ReadCmd(modem, 0x06);
                // The acknowledgement echoes the report's sequence 0x0021, and its data is the
                // single byte 0x01.
                Assert.Equal(new byte[] { 0x00, 0x21 }, Seq(ack));
                Assert.Equal(new byte[] { 0x01 }, Data(ack));
            }
            finally
            {
                // The port is closed and the view model unregistered even when an assertion fails,
                // since Messenger.Default is shared by all tests.
                port.comPortstate = false;
                Messenger.Default.Send(port, vm.SerialPortName);
                Messenger.Default.Unregister(vm);
            }
        }

        [Fact]
        public void GeneralMcuSideAnswersTheModulesProductQuery()
        {
            // the program's start sets the data folder the BLL keeps OTA images in
            CommonPara.CalrebexDebugPath = CommonPara.CalrebexDebugPath ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "debughelper-tests");
            var bll = new ZigbeeMcuBLL { DataModel = new ZigbeeMcuModel(), ShowMessageId = "ZigbeeMcuShowMsg", SerialPortName = modem.PortName, Pid = "lockpid1", ProVer = "1.0.0" };
            bll.zigbeeMcuSever = Open<ZigbeeMcuSever>();
            bll.Start();

            // The module's product query carries sequence 0x0031 and no data; the MCU side must
            // answer with the same sequence and its Pid and ProVer as JSON.
            modem.Send(Frame(0x02, 0x01, new byte[] { 0x00, 0x31 }));
            byte[] info = ReadCmd(modem, 0x01);
            Assert.Equal(new byte[] { 0x00, 0x31 }, Seq(info));
            Assert.Equal("{\"p\":\"lockpid1\",\"v\":\"1.0.0\"}", Encoding.UTF8.GetString(Data(info)));
        }

        [Fact]
        public void ApartmentModuleSideWakesAndQueriesTheLockAndAnswersItsDpReport()
        {
            // NoticeState 0x02 is the byte the module side sends in command 0x06 once the
            // handshake ends, as checked below.
            var bll = new ZigBeeApartmentCloudDoorLockBLL { DataModel = new ZigBeeApartmentCloudDoorLockModel(), ShowMessageId = MessengerCmd.ZigBeeCloudShowMsg, SerialPortName = modem.PortName, NoticeState = 0x02 };
            bll.CloudSever = Open<ZigbeeCloudDoorClockSever>();
            bll.DataPoint = Schema;
            Task start = Task.Run(() => bll.Start());

            byte[] wake = ReadCmd(modem, 0x00);
            // The wake-up is answered with its own sequence and no data.
            modem.Send(Frame(0x03, 0x00, Seq(wake)));
            byte[] query = ReadCmd(modem, 0x01);
            // The apartment product answer is the JSON followed by one more byte, here 0x01.
            modem.Send(Frame(0x03, 0x01, Seq(query), Encoding.UTF8.GetBytes("{\"p\":\"lockpid1\",\"v\":\"1.0.0\"}\u0001")));
            Assert.True(start.Wait(3000));
            Assert.Equal(new byte[] { 0x02 }, Data(ReadCmd(modem, 0x06)));

            // the lock's report comes after the seven zero bytes of its wake-up, which are no error
            using (var shown = new ShownMessages(MessengerCmd.ZigBeeCloudShowMsg))
            {
                modem.Send(new byte[7].Concat(Frame(0x03, 0x05, new byte[] { 0x00, 0x41 }, 0x26, 0x01, 0x00, 0x01, 0x01)).ToArray());
                Assert.Equal(new byte[] { 0x10 }, Data(ReadCmd(modem, 0x05)));
                // Waits 500 ms and passes only when no error message is shown in that time.
                Assert.Null(shown.Next(m => m.msgType == MsgType.Error, 500));
            }
        }

        [Fact]
        public void ApartmentMcuSideAnswersProductQueryWithItsOtaFlag()
        {
            var model = new ZigBeeApartmentDoorLockModel { Pid = "lockpid1", ProVer = "1.0.0" };
            var bll = new ZigBeeApartmentDoorLockBLL { DataModel = model, ShowMessageId = MessengerCmd.ZigBeeMCUShowMsg, SerialPortName = modem.PortName, SupportOtaFlag = 0 };
            bll.McuSever = Open<ZigbeeMcuDoorClockSever>();
            bll.Start();

            modem.Send(Frame(0x03, 0x01, new byte[] { 0x00, 0x51 }));
            byte[] info = Data(ReadCmd(modem, 0x01));
            // The apartment MCU side adds one byte after the JSON, and it must equal
            // SupportOtaFlag, here 0.
            Assert.Equal("{\"p\":\"lockpid1\",\"v\":\"1.0.0\"}", Encoding.UTF8.GetString(info, 0, info.Length - 1));
            Assert.Equal(0x00, info[info.Length - 1]);

            // asked for lock state 3, the lock reports DP 0x1B with its one-byte value
            modem.Send(Frame(0x03, 0x04, new byte[] { 0x00, 0x52 }, 0x20, 0x00, 0x00, 0x00, 0x03));
            // The first five data bytes of command 0x23 are skipped; only the bytes after them are
            // compared.
            Assert.Equal(new byte[] { 0x1B, 0x02, 0x00, 0x01, 0x00 }, Data(ReadCmd(modem, 0x23)).Skip(5));

            // the module's result for a report: 01 is a timeout, not a network state
            using (var shown = new ShownMessages(MessengerCmd.ZigBeeMCUShowMsg))
            {
                modem.Send(Frame(0x03, 0x05, new byte[] { 0x00, 0x53 }, 0x01));
                // Data may be null on a message, so the check on its command byte is null-safe.
                Assert.NotNull(shown.Next(m => m.Data?.CMD[0] == 0x05 && m.msg == "Timed out"));
            }
        }

        public void Dispose()
        {
            // server is null when Open never ran, for instance when a test failed before it.
            server?.Stop();
            modem.Dispose();
        }
    }
}
