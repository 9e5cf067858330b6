/*
 * Drives the BLE door-lock view models end to end. Each test sets a view model's message tokens,
 * registers it, opens its port through the shared Messenger and starts it. It then plays the other
 * party through a BleDevice on a null modem, sending frames and reading the frames the view model
 * writes back. Both tests unregister in finally because Messenger.Default is shared by every test
 * in the process.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using DebugHelper.Ble.ViewModel.doorlock;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Model;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace DebugHelper.Tests.BlePages
{
    /// <summary>
    /// BLE door-lock page: each side's view model as its control loads it (names, Register), the
    /// port opened by the serial-port message, Start, then the device on the null modem.
    /// </summary>
    public class BleDoorLockTests
    {
        /// <summary>The MCU view model with the schema that Browse would load.</summary>
        private class McuViewModel : BLEDoorLockMcuViewModel
        {
            /// <summary>
            /// Setting dataPoint up front is what lets a received 0x06 frame be shown with DP names
            /// such as Switch.
            /// </summary>
            public McuViewModel() { dataPoint = BleDevice.Schema(); }
        }

        /// <summary>
        /// Publishes the SerialPortModel the serial-port control would send, under the given token;
        /// only a view model registered with that same token receives it.
        /// </summary>
        private static void OpenPort(string token, string portName)
        {
            Messenger.Default.Send(new SerialPortModel { ComPortName = new ComboboxInfoModel { Text = portName }, BaudRate = "9600", comPortstate = true }, token);
        }

        [Fact]
        public void McuSideAnswersTheModuleShowsItsDpAndReportsTheUsersDp()
        {
            using (var device = new BleDevice("BLEDoorLockMCUShowMsg"))
            {
                // The first argument passed to BleDevice equals ToMainShowMsgUCId; device.Shown
                // searches the messages posted under it.
                var vm = new McuViewModel { ToMainShowMsgUCId = "BLEDoorLockMCUShowMsg", SerialPortName = "DoorMcuPort", DataPointName = "DoorMcuDp", HexSendName = "DoorMcuHex" };
                vm.Register();
                try
                {
                    OpenPort("DoorMcuPort", device.Modem.PortName);
                    vm.DataModel.Pid = "blekey01";
                    vm.DataModel.WorkModel = ModuleWorkModel.ModuleSigle;
                    vm.DataModel.GPIO_LED = 5;
                    vm.DataModel.GPIO_Reset = 6;
                    vm.StartCommand.Execute(null);

                    device.Send(0x00);
                    Assert.Equal(new byte[] { 0 }, device.Read((byte)0x00));
                    device.Send(0x01);
                    // The 0x01 answer is Pid followed directly by the version: "blekey01" plus
                    // "1.0.0" gives the 13 bytes checked.
                    Assert.Equal("blekey011.0.0", Encoding.UTF8.GetString(device.Read((byte)0x01)));
                    device.Send(0x02);
                    // GPIO_LED 5 and GPIO_Reset 6 come back in that order.
                    Assert.Equal(new byte[] { 5, 6 }, device.Read((byte)0x02));
                    device.Send(0x03, 2);

                    // the module switches DP 1 on: shown against the schema and reported back
                    device.Send(0x06, 1, 1, 0, 1, 1);
                    // The bytes are DP id 1, then 1, a two-byte length 0x0001 and the value 1; the
                    // 0x07 report echoes them unchanged.
                    Assert.Equal(new byte[] { 1, 1, 0, 1, 1 }, device.Read((byte)0x07));
                    Assert.Equal("绑定已连接", vm.DataModel.ModuleWorkStatus);
                    Assert.Contains("name: Switch", device.Shown(m => m.Data?.CMD[0] == 0x06).msg);

                    // the user reports DP 2 = 300 from the data-point panel
                    Messenger.Default.Send(new SendDataSetModel { Dataformat = DataFormat.Combination, DataSendmode = DataSendMode.Single }, MessengerCmd.SendDataSetModelInfo);
                    // DP id 2, then 2, length 0x0004 and four value bytes 00 00 01 2C; 0x012C is
                    // 300.
                    var dp = new DPCmdInfo { DpCmdBytes = new byte[] { 2, 2, 0, 4, 0, 0, 1, 0x2C } };
                    Messenger.Default.Send(new ObservableCollection<DPCmdInfo> { dp }, "DoorMcuDpReportCmd");
                    Assert.Equal(dp.DpCmdBytes, device.Read((byte)0x07));
                }
                finally
                {
                    // In finally, so a failed assertion still stops this view model from receiving
                    // later tests' messages.
                    Messenger.Default.Unregister(vm);
                }
            }
        }

        [Fact]
        public void ModuleSideQueriesTheMcuAndChecksItsDynamicPassword()
        {
            using (var device = new BleDevice("BLEDoorLockCloudShowMsg"))
            {
                var vm = new BLEDoorLockCloudViewModel { ToMainShowMsgUCId = "BLEDoorLockCloudShowMsg", SerialPortName = "DoorCloudPort", DataPointName = "DoorCloudDp" };
                vm.Register();
                try
                {
                    OpenPort("DoorCloudPort", device.Modem.PortName);
                    vm.StartCommand.Execute(null);
                    // Starting the module side sends a 0x01 query with no data before the MCU has
                    // sent anything.
                    Assert.Empty(device.Read((byte)0x01));

                    device.Send(0x01, Encoding.UTF8.GetBytes("blekey011.0.0"));
                    // The 13-byte reply splits into an 8-character PID and the remaining 5
                    // characters as the version.
                    Assert.Contains("PID=blekey01, MCU_Version=1.0.0", device.Shown(m => m.Data?.CMD[0] == 0x01 && m.state == DataState.Receive).msg);
                    Assert.Equal("1.0.0", vm.DataModel.ProVer);

                    // The password is held as dash-separated hex; 0x31 to 0x38 are the ASCII bytes
                    // of "12345678". The first check therefore answers 0, and the changed last
                    // digit answers 1.
                    vm.DataModel.DyPWD = "31-32-33-34-35-36-37-38";
                    device.Send(0xE6, Encoding.ASCII.GetBytes("12345678"));
                    Assert.Equal(new byte[] { 0 }, device.Read((byte)0xE6));
                    device.Send(0xE6, Encoding.ASCII.GetBytes("12345679"));
                    Assert.Equal(new byte[] { 1 }, device.Read((byte)0xE6));

                    // the time in milliseconds since 1970: eight bytes, high byte first
                    device.Send(0xE1, new byte[] { 0x01 });
                    byte[] time = device.Read((byte)0xE1);
                    Assert.Equal(new byte[] { 0, 1 }, time.Take(2));
                    // The eight bytes are high byte first, so they are reversed before
                    // BitConverter, which reads in host byte order.
                    long ms = System.BitConverter.ToInt64(time.Skip(2).Reverse().ToArray(), 0);
                    Assert.InRange(System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - ms, -60000, 60000);

                    vm.DataModel.WorkStatus = vm.DataModel.WorkStatusList[2];
                    // Runs on a worker task so this thread can read the 0x03 frame while the
                    // command executes; WorkStatusList[2] goes out as the byte 2.
                    System.Threading.Tasks.Task.Run(() => vm.WorkStatusCommand.Execute(null));
                    Assert.Equal(new byte[] { 2 }, device.Read((byte)0x03));

                    // record DPs go out time-stamped under 0xE0, each value as the panel built it
                    ((DebugHelper.Ble.BLL.BLEDoorLockCloudBLL)typeof(BLEDoorLockCloudViewModel).GetField("dataBLL", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm)).dpmodel = BleDevice.Schema();
                    // Subsection format with IntervalTime "0" sends each DP in its own frame,
                    // hence two separate 0xE0 reads.
                    Messenger.Default.Send(new SendDataSetModel { Dataformat = DataFormat.Subsection, DataSendmode = DataSendMode.Single, IntervalTime = "0" }, MessengerCmd.SendDataSetModelInfo);
                    var count = new DPCmdInfo { DpCmdBytes = new byte[] { 12, 2, 0, 4, 0, 0, 1, 0x2C } };
                    var alarmOff = new DPCmdInfo { DpCmdBytes = new byte[] { 13, 1, 0, 1, 0 } };
                    Messenger.Default.Send(new ObservableCollection<DPCmdInfo> { count, alarmOff }, "DoorCloudDpReportCmd");
                    // After the first 14 data bytes, each frame must carry the panel's DP bytes
                    // unchanged and in the order sent.
                    Assert.Equal(count.DpCmdBytes, device.Read(0xE0).Skip(14));
                    Assert.Equal(alarmOff.DpCmdBytes, device.Read(0xE0).Skip(14));

                    // a command the module side does not know is shown, not answered
                    device.Send(0x5A);
                    Assert.NotNull(device.Shown(m => m.Data?.CMD[0] == 0x5A));
                    Assert.Null(device.ReadFrame(500).Data);
                }
                finally
                {
                    Messenger.Default.Unregister(vm);
                }
            }
        }
    }
}
