using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Norvetor.PBox.Tests
{
    /// <summary>
    /// The device stand-in (stubs/pbox_device.py) on /dev/ttyUSB90, and a silent one on
    /// /dev/ttyUSB91, for as long as a test class needs them.
    /// </summary>
    public sealed class DeviceStandIn : IDisposable
    {
        public const string Port = "/dev/ttyUSB90";
        public const string SilentPort = "/dev/ttyUSB91";
        private readonly StringBuilder received = new StringBuilder();
        private readonly Process device;
        private readonly Process silent;

        public DeviceStandIn()
        {
            device = Run("90");
            device.OutputDataReceived += (sender, e) => { lock (received) received.AppendLine(e.Data); };
            device.BeginOutputReadLine();
            silent = Run("91 --silent");
            UI.WaitFor(() => File.Exists(Port) && File.Exists(SilentPort));
        }

        public string Received
        {
            get { lock (received) return received.ToString(); }
        }

        private static Process Run(string arguments)
        {
            return Process.Start(new ProcessStartInfo("python3", Path.Combine(UI.Root, "stubs/pbox_device.py") + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
        }

        public void Dispose()
        {
            device.Kill();
            silent.Kill();
            Thread.Sleep(500);
        }
    }
}
