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
            // The device prints a line once it listens, so a test's later reads see only what it received.
            UI.WaitFor(() => File.Exists(SilentPort) && Received.Length > 0);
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

        /// <summary>
        /// Ends the program's connection as choosing another port does, shows the device as
        /// disconnected, so no firmware update is offered after the test, and declines an update
        /// that was offered while it was connected.
        /// </summary>
        public static void Disconnect()
        {
            ProxyClass.GetDevice().Cleanup();
            ProxyClass.GetDeviceInformation().IsConnected = false;
            UI.CloseWindow("PBox firmware update", 0);
        }

        public void Dispose()
        {
            // A connection left to the killed port would log a write error on every tick.
            if (ProxyClass.GetMainForm() != null) Disconnect();
            device.Kill();
            silent.Kill();
            Thread.Sleep(500);
        }
    }
}
