using System.Linq;
using System.Text;
using DebugHelper.Ble.BLL;
using DebugHelper.Ble.Model;
using DebugHelper.Common;
using DebugHelper.Common.Enum;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using Xunit;

namespace DebugHelper.Tests.BlePages
{
    /// <summary>
    /// BLE mesh page: the MCU side (BLEMeshMcuBLL) and the module side (BLEMeshCloudBLL), each on
    /// BLESever as its view model joins them.
    /// </summary>
    public class BleMeshTests
    {
        [Fact]
        public void McuSideAnswersTheModuleReportsItsDpsAndFlagsAnUnknownCommand()
        {
            using (var device = new BleDevice("BLEMeshMCUShowMsg"))
            {
                var bll = new BLEMeshMcuBLL { DataModel = new BLEMeshMcuModel { ProVer = "1.0.0" } };
                bll.ShowMessageId = "BLEMeshMCUShowMsg";
                bll.PortSever = Function.Connect<BLESever>(device.Modem.PortName, 9600);
                bll.PortSever.Start();
                CommonPara.SetCommunicationServer(bll.PortSever);
                bll.DataPointInfo = BleDevice.Schema();
                bll.DataPointInfo.Dp_Data[1].CurrentVal = "300";
                bll.SetFramePattern("0");
                bll.PortSever.SendMessageId = "BLEMeshMCUShowMsg";
                bll.Start();

                device.Send(0x00);
                Assert.Equal(new byte[] { 0 }, device.Read((byte)0x00));
                device.Send(0x01);
                Assert.Equal("blekey011.0.0", Encoding.ASCII.GetString(device.Read((byte)0x01)));

                // status query: each reportable obj DP with its current value
                device.Send(0x08);
                Assert.Equal(new byte[] { 1, 1, 0, 1, 0 }, device.Read((byte)0x07));
                Assert.Equal(new byte[] { 2, 2, 0, 4, 0, 0, 1, 0x2C }, device.Read((byte)0x07));

                device.Send(0x06, 1, 1, 0, 1, 1);
                Assert.Equal(new byte[] { 1, 1, 0, 1, 1 }, device.Read((byte)0x07));

                device.Send(0x55);
                var shown = device.Shown(m => m.Data?.CMD[0] == 0x55);
                Assert.Equal(MsgType.Error, shown.msgType);
                Assert.Equal(SingletonInfo.GetInstance().globalresdic["RIFMEx"].ToString(), shown.msg);
            }
        }

        [Fact]
        public void ModuleSideQueriesTheMcuSendsItsWorkStatusAndDownsADp()
        {
            using (var device = new BleDevice("BLEMeshCloudShowMsg"))
            {
                var model = new BLEMeshCloudModel { ProVer = "1.0.0" };
                model.WorkStatus = new ComboBoxInfoModel<BLEModelStatus> { Key = BLEModelStatus.bindConnect };
                var bll = new BLEMeshCloudBLL { DataModel = model };
                bll.ShowMessageId = "BLEMeshCloudShowMsg";
                bll.PortSever = Function.Connect<BLESever>(device.Modem.PortName, 9600);
                bll.PortSever.Start();
                CommonPara.SetCommunicationServer(bll.PortSever);
                bll.DataPointInfo = BleDevice.Schema();
                bll.SetFramePattern("0");
                bll.PortSever.SendMessageId = "BLEMeshCloudShowMsg";
                bll.PortSever.IsMcuDebug = false;
                bll.Start();
                Assert.Empty(device.Read((byte)0x00));
                Assert.Empty(device.Read((byte)0x01));

                device.Send(0x01, Encoding.ASCII.GetBytes("blekey011.0.0"));
                Assert.Equal(new byte[] { 2 }, device.Read((byte)0x03));
                Assert.True(model.IsCanFunc);

                // the MCU's report that does not fit the schema is shown as an error
                device.Send(0x07, 2, 2, 0, 1, 5);
                Assert.Equal(MsgType.Error, device.Shown(m => m.Data?.CMD[0] == 0x07 && m.state == DataState.Receive).msgType);

                System.Threading.Tasks.Task.Run(() => bll.SendDpInfo(new byte[] { 1, 1, 0, 1, 1 }, ""));
                Assert.Equal(new byte[] { 1, 1, 0, 1, 1 }, device.Read((byte)0x06));
            }
        }
    }
}
