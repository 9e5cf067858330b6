/*
 * Drives the BLE mesh page's MCU-side and module-side view models against a BleDevice, set up in
 * the same order as the general page: register, open the port, load the schema, start. The MCU
 * side answers heartbeats, product and status queries and downed DPs, and shows an unknown command
 * as an error. The module side queries the MCU and sends its work status once the product answer
 * arrives. It also flags a report that does not fit the schema and sends a DP from the data-point
 * panel as 0x06.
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
    /// BLE mesh page: the MCU side (BLEMeshMcuViewModel) and the module side (BLEMeshCloudViewModel),
    /// each loaded and started as its control does.
    /// </summary>
    public class BleMeshTests
    {
        [Fact]
        public void McuSideAnswersTheModuleReportsItsDpsAndFlagsAnUnknownCommand()
        {
            using (var device = new BleDevice("BLEMeshMCUShowMsg"))
            {
                var vm = new BLEMeshMcuViewModel { ToMainShowMsgUCId = "BLEMeshMCUShowMsg", SerialPortName = "MeshMcuPort", DataPointName = "MeshMcuDp", HexSendName = "MeshMcuHex", DpExceptionName = "MeshMcuDpEx" };
                vm.Register();
                device.OpenPort(vm, "MeshMcuPort");
                // The second schema entry, DP 2, is given 300 before start, so the status query
                // reports it.
                BleDevice.Browse(vm).Dp_Data[1].CurrentVal = "300";
                vm.StartCommand.Execute(null);

                device.Send(0x00);
                Assert.Equal(new byte[] { 0 }, device.Read((byte)0x00));
                device.Send(0x01);
                // With no version set, the product answer carries 1.0.0 after the PID.
                Assert.Equal("blekey011.0.0", Encoding.ASCII.GetString(device.Read((byte)0x01)));

                // status query: each reportable obj DP with its current value
                device.Send(0x08);
                // DP 1 (bool) goes out with its unset value 0, and DP 2 goes out with 300 as the
                // four bytes 00 00 01 2C, each in its own 0x07 frame.
                Assert.Equal(new byte[] { 1, 1, 0, 1, 0 }, device.Read((byte)0x07));
                Assert.Equal(new byte[] { 2, 2, 0, 4, 0, 0, 1, 0x2C }, device.Read((byte)0x07));

                device.Send(0x06, 1, 1, 0, 1, 1);
                Assert.Equal(new byte[] { 1, 1, 0, 1, 1 }, device.Read((byte)0x07));

                device.Send(0x55);
                var shown = device.Shown(m => m.Data?.CMD[0] == 0x55);
                Assert.Equal(MsgType.Error, shown.msgType);
                // Command 0x55 is not one the page handles: it is shown as an Error with the
                // RIFMEx text alone.
                Assert.Equal(SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString(), shown.msg);
            }
        }

        [Fact]
        public void ModuleSideQueriesTheMcuSendsItsWorkStatusAndDownsADp()
        {
            using (var device = new BleDevice("BLEMeshCloudShowMsg"))
            {
                var vm = new BLEMeshCloudViewModel { ToMainShowMsgUCId = "BLEMeshCloudShowMsg", SerialPortName = "MeshCloudPort", DataPointName = "MeshCloudDp" };
                vm.Register();
                device.OpenPort(vm, "MeshCloudPort");
                BleDevice.Browse(vm);
                // The last entry of the work-status list is the one sent; it goes out as byte 2 in
                // a 0x03 frame.
                vm.DataModel.WorkStatus = vm.DataModel.WorkStatusList.Last();
                vm.StartCommand.Execute(null);
                Assert.Empty(device.Read((byte)0x00));
                Assert.Empty(device.Read((byte)0x01));

                device.Send(0x01, Encoding.ASCII.GetBytes("blekey011.0.0"));
                Assert.Equal(new byte[] { 2 }, device.Read((byte)0x03));
                // IsCanFunc is true once the product answer has been handled.
                Assert.True(vm.DataModel.IsCanFunc);

                // the MCU's report that does not fit the schema is shown as an error
                device.Send(0x07, 2, 2, 0, 1, 5);
                Assert.Equal(MsgType.Error, device.Shown(m => m.Data?.CMD[0] == 0x07 && m.state == DataState.Receive).msgType);

                Messenger.Default.Send(new SendDataSetModel { Dataformat = DataFormat.Combination, DataSendmode = DataSendMode.Single }, MessengerCmd.SendDataSetModelInfo);
                // From the module side a DP from the panel goes down as command 0x06 rather than
                // 0x07.
                Messenger.Default.Send(new ObservableCollection<DPCmdInfo> { new DPCmdInfo { DpCmdBytes = new byte[] { 1, 1, 0, 1, 1 } } }, "MeshCloudDpReportCmd");
                Assert.Equal(new byte[] { 1, 1, 0, 1, 1 }, device.Read((byte)0x06));
            }
        }
    }
}
