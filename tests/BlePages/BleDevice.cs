using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DebugHelper.Common;
using DebugHelper.Common.BLL;
using DebugHelper.Common.Help;
using DebugHelper.Common.Model;
using DebugHelper.Common.Model.Msg;
using DebugHelper.Tests.Helpers;
using GalaSoft.MvvmLight.Messaging;

namespace DebugHelper.Tests.BlePages
{
    /// <summary>
    /// The device at the far end of the null modem, speaking the BLE serial frame
    /// (55 AA, version, command, two length bytes, data, byte sum), and the messages a panel shows.
    /// </summary>
    internal sealed class BleDevice : IDisposable
    {
        public readonly NullModem Modem = new NullModem();
        private readonly List<BLEFrameMsg> shown = new List<BLEFrameMsg>();
        private object viewModel;

        public BleDevice(string showToken)
        {
            SingletonInfo.GetInstance().globalresdic = Language.Load("zh-cn");
            if (CommonPara.CalrebexDebugPath == null)
                CommonPara.CalrebexDebugPath = Path.Combine(Path.GetTempPath(), "ble-tests");
            Messenger.Default.Register<BLEFrameMsg>(this, showToken, m => { lock (shown) shown.Add(m); });
        }

        public static DpModel Schema()
        {
            return Function.JsonDiserialData<DpModel>(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BlePages", "Data", "ble_schema.json"));
        }

        /// <summary>What Browse (a file dialog) gives the view model's BLL: the schema.</summary>
        public static DpModel Browse(object vm)
        {
            var schema = Schema();
            ((BaseDataBLL)vm.GetType().GetField("dataBLL", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vm)).DataPointInfo = schema;
            return schema;
        }

        /// <summary>The port panel opens this end for a registered view model (unregistered on Dispose).</summary>
        public void OpenPort(object vm, string portToken)
        {
            viewModel = vm;
            Messenger.Default.Send(new SerialPortModel { ComPortName = new ComboboxInfoModel { Text = Modem.PortName }, BaudRate = "9600", comPortstate = true }, portToken);
        }

        public static byte[] Frame(byte cmd, params byte[] data) => Frames.Frame(0x00, cmd, data);

        public void Send(byte cmd, params byte[] data) => Modem.Send(Frame(cmd, data));

        /// <summary>The next frame the program wrote: its command and data.</summary>
        public (byte Cmd, byte[] Data) ReadFrame(int timeoutMs = 3000) => Frames.Read(Modem, timeoutMs);

        /// <summary>The next frame with this command, skipping others.</summary>
        public byte[] Read(byte cmd)
        {
            for (var f = ReadFrame(); f.Data != null; f = ReadFrame())
                if (f.Cmd == cmd)
                    return f.Data;
            return null;
        }

        /// <summary>The first shown message that the condition picks, waited for.</summary>
        public BLEFrameMsg Shown(Func<BLEFrameMsg, bool> which, int timeoutMs = 3000)
        {
            for (int waited = 0; waited < timeoutMs; waited += 20)
            {
                lock (shown)
                {
                    var msg = shown.FirstOrDefault(which);
                    if (msg != null)
                        return msg;
                }
                Thread.Sleep(20);
            }
            return null;
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            if (viewModel != null)
                Messenger.Default.Unregister(viewModel);
            CommonPara.StopCommunicationServer();
            Modem.Dispose();
        }
    }
}
