using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;

namespace DebugHelper.Tests.Helpers
{
    /// <summary>
    /// A serial cable for the tests: socat joins two ptys; the program opens <see cref="PortName"/>,
    /// the test plays the device on the other end.
    /// </summary>
    public sealed class NullModem : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "nullmodem-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private readonly SerialPort device;

        public NullModem()
        {
            Directory.CreateDirectory(folder);
            PortName = Path.Combine(folder, "program");
            string deviceName = Path.Combine(folder, "device");
            socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={PortName} pty,raw,echo=0,link={deviceName}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(PortName) && File.Exists(deviceName)); i++)
                Thread.Sleep(50);
            device = new SerialPort(deviceName, 9600) { ReadTimeout = 100 };
            device.Open();
        }

        /// <summary>The program's end of the cable.</summary>
        public string PortName { get; }

        /// <summary>The device writes these bytes to the program.</summary>
        public void Send(params byte[] bytes) => device.Write(bytes, 0, bytes.Length);

        /// <summary>What the program wrote: reads until <paramref name="count"/> bytes came, or the time ran out.</summary>
        public byte[] Receive(int count, int timeoutMs = 3000)
        {
            var bytes = new List<byte>();
            var watch = Stopwatch.StartNew();
            var buffer = new byte[256];
            while (bytes.Count < count && watch.ElapsedMilliseconds < timeoutMs)
            {
                try
                {
                    int n = device.Read(buffer, 0, Math.Min(buffer.Length, count - bytes.Count));
                    for (int i = 0; i < n; i++)
                        bytes.Add(buffer[i]);
                }
                catch (TimeoutException)
                {
                }
            }
            return bytes.ToArray();
        }

        public void Dispose()
        {
            device.Close();
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit(2000);
            Directory.Delete(folder, true);
        }
    }
}
