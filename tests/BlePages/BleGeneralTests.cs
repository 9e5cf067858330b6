/*
 * Drives the BLE general page's two view models against a BleDevice on the null modem. Each test
 * builds a view model, registers it, opens the port with the device's end, loads the schema into
 * its BLL and runs StartCommand. It then exchanges frames and checks the replies and the messages
 * shown under the page's token. The MCU side answers heartbeats, product queries and DP commands;
 * the module side sends its own queries at start and acknowledges the MCU's reports. Disposing the
 * BleDevice unregisters the view model and stops the shared server.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using DebugHelper.Ble.ViewModel;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DebugHelper.Tests.BlePages
{
    /// <summary>
    /// BLE general page: the MCU side (BLEMcuViewModel, the tool plays the MCU) and the module side
    /// (BLECloudViewModel, the tool plays the module), each loaded and started as its control does.
    /// </summary>
    public class BleGeneralTests
    {
        private static void StartMcu(BleDevice device)
        {
            // The names are the message tokens the view model listens and sends on; OpenPort and
            // the DP report below use the same strings, so a mismatch leaves the test waiting.
            var vm = new BLEMcuViewModel { ToMainShowMsgUCId = "BLEMCUShowMsg", SerialPortName = "BleMcuPort", DataPointName = "BleMcuDp", HexSendName = "BleMcuHex", DpExceptionName = "BleMcuDpEx" };
            vm.Register();
            device.OpenPort(vm, "BleMcuPort");
            BleDevice.Browse(vm);
            // The version is set after the schema and before start, so the frames it is sent in
            // carry 1.2.3.
            vm.DataModel.ProVer = "1.2.3";
            vm.StartCommand.Execute(null);
        }

        private static void StartModule(BleDevice device)
        {
            var vm = new BLECloudViewModel { ToMainShowMsgUCId = "BLECloudShowMsg", SerialPortName = "BleCloudPort", DataPointName = "BleCloudDp" };
            vm.Register();
            device.OpenPort(vm, "BleCloudPort");
            BleDevice.Browse(vm);
            vm.StartCommand.Execute(null);
        }

        [Fact]
        public void McuSideAnswersTheModuleAndEchoesTheDpItIsSent()
        {
            using (var device = new BleDevice("BLEMCUShowMsg"))
            {
                StartMcu(device);
                // On start the MCU side sends command 0xE9 without being asked; its data begins
                // with the version 1.2.3 as three bytes.
                Assert.Equal(new byte[] { 1, 2, 3, 1, 0, 0 }, device.Read((byte)0xE9));

                device.Send(0x00);
                // The first heartbeat is answered with 0 and the next one with 1.
                Assert.Equal(new byte[] { 0 }, device.Read((byte)0x00));
                device.Send(0x00);
                Assert.Equal(new byte[] { 1 }, device.Read((byte)0x00));

                device.Send(0x01);
                // The product answer is the PID followed by the version string, in ASCII.
                Assert.Equal("blekey011.2.3", Encoding.ASCII.GetString(device.Read((byte)0x01)));

                // the module switches DP 1 on: shown against the schema and reported back
                byte[] dp = { 1, 1, 0, 1, 1 };
                device.Send(0x06, dp);
                // A DP sent down with 0x06 comes back unchanged as a 0x07 report.
                Assert.Equal(dp, device.Read((byte)0x07));
                // Shown waits for the message displayed for the 0x06 frame, where the DP is named
                // from the loaded schema.
                var shown = device.Shown(m => m.Data?.CMD[0] == 0x06);
                Assert.Contains("name: Switch", shown.msg);
                Assert.NotEqual(MsgType.Error, shown.msgType);

                // the user reports DP 2 = 300 from the data-point panel
                byte[] value = { 2, 2, 0, 4, 0, 0, 1, 0x2C };
                // The send settings must arrive before the DP list, so that the single, combined
                // mode applies when the bytes go out as one report.
                Messenger.Default.Send(new SendDataSetModel { Dataformat = DataFormat.Combination, DataSendmode = DataSendMode.Single }, MessengerCmd.SendDataSetModelInfo);
                Messenger.Default.Send(new ObservableCollection<DPCmdInfo> { new DPCmdInfo { DpCmdBytes = value } }, "BleMcuDpReportCmd");
                Assert.Equal(value, device.Read((byte)0x07));
            }
        }

        [Fact]
        public void McuSideMarksADpThatDoesNotFitItsTypeAndIgnoresABadChecksum()
        {
            using (var device = new BleDevice("BLEMCUShowMsg"))
            {
                StartMcu(device);
                device.Read((byte)0xE9);

                // a value DP carries 4 bytes; this one has 1
                device.Send(0x06, 2, 2, 0, 1, 5);
                // The DP is id 2, type 2, length 1, byte 5; it is shown as an Error, and the next
                // 0x07 is then read off before the checksum check.
                Assert.Equal(MsgType.Error, device.Shown(m => m.Data?.CMD[0] == 0x06).msgType);
                device.Read((byte)0x07);

                byte[] bad = BleDevice.Frame(0x00);
                // Raising the last byte breaks the byte sum; the frame must get no reply within
                // 500 ms.
                bad[bad.Length - 1]++;
                device.Modem.Send(bad);
                Assert.Null(device.ReadFrame(500).Data);
            }
        }

        [Fact]
        public void ModuleSideQueriesTheMcuAndAcknowledgesItsReport()
        {
            using (var device = new BleDevice("BLECloudShowMsg"))
            {
                StartModule(device);
                // At start the module side sends heartbeat 0x00 and product query 0x01, each with
                // no data.
                Assert.Empty(device.Read((byte)0x00));
                Assert.Empty(device.Read((byte)0x01));

                device.Send(0x01, Encoding.ASCII.GetBytes("blekey011.0.0"));
                // The 13 ASCII bytes are split into the 8-character PID and the version after it.
                Assert.Contains("PID:blekey01,Version:1.0.0", device.Shown(m => m.Data?.CMD[0] == 0x01 && m.state == DataState.Receive).msg);

                // the MCU reports DP 1 on, then a value DP with 1 byte
                device.Send(0x07, 1, 1, 0, 1, 1);
                // A report that fits the schema is acknowledged with 0; the one-byte value DP
                // below gets 1.
                Assert.Equal(new byte[] { 0 }, device.Read((byte)0x07));
                device.Send(0x07, 2, 2, 0, 1, 5);
                Assert.Equal(new byte[] { 1 }, device.Read((byte)0x07));
            }
        }

        [Fact]
        public void ModuleSideShowsAFrameWithABadChecksumAsAnError()
        {
            using (var device = new BleDevice("BLECloudShowMsg"))
            {
                StartModule(device);
                byte[] bad = BleDevice.Frame(0x07, 1, 1, 0, 1, 1);
                bad[bad.Length - 1]++;
                device.Modem.Send(bad);
                // A frame whose byte sum fails is shown with no parsed frame attached, as an Error
                // starting with the McuReportErr text.
                var shown = device.Shown(m => m.Data == null && m.msgType == MsgType.Error);
                Assert.StartsWith(SingletonInfo.GetInstance().globalresdic["McuReportErr"].ToString(), shown.msg);
            }
        }
    }
}
