using System;
using System.Threading;
using System.Windows.Forms;
using Norvetor.PBox.CommandLineSpace;
using Norvetor.PBox.SerialCommunicationSpace;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class DeviceTests : IClassFixture<DeviceStandIn>, IDisposable
    {
        private readonly DeviceStandIn device;

        public DeviceTests(DeviceStandIn device)
        {
            this.device = device;
            Assert.NotNull(UI.Form);
        }

        public void Dispose()
        {
            ProxyClass.GetDevice().Cleanup();
            // Shown as disconnected, so no firmware update is offered after the test.
            ProxyClass.GetDeviceInformation().IsConnected = false;
        }

        [Fact]
        public void ChoosingThePort_Connects_AndReadsTypeAndFirmware()
        {
            var ports = UI.Control<ComboBox>("comboBoxPorts");
            UI.Get(() => { ports.Items.AddRange(ProxyClass.GetDevice().GetPortNames()); return ports.SelectedItem = DeviceStandIn.Port; });
            Assert.Equal(Resources.Disconnect, UI.Get(() => ports.Items[0]));

            DeviceInformation info = ProxyClass.GetDeviceInformation();
            Assert.True(UI.WaitFor(() => info.DeviceFirmware == "1.0.0"));
            Assert.True(info.IsConnected);
            Assert.Equal(DeviceType.PBox, info.DeviceType);
            Assert.Equal(DeviceStandIn.Port, ProxyClass.GetDevice().GetConnectionPortName());
            Assert.True(UI.WaitFor(() => UI.Get(() => UI.Control<Label>("labelFirmware").Text) == "Firmware: 1.0.0"));
        }

        [Fact]
        public void CommandLine_SendsOnePulse()
        {
            new CommandLineProcessor(UI.Form).ProcessCommandLine(new[] { "PBox.exe", "/DEVICE", DeviceStandIn.Port, "/DURATION", "300" });

            Assert.True(UI.WaitFor(() => device.Received.Contains("received: <\tPulse\t300" + Environment.NewLine), 5));
        }

        [Fact]
        public void CommandLineHelp_SendsNoPulse()
        {
            var before = device.Received;
            var processor = new Thread(() => new CommandLineProcessor(UI.Form).ProcessCommandLine(new[] { "PBox.exe", "/DEVICE", DeviceStandIn.Port, "/HELP" }));
            processor.Start();

            Assert.NotNull(UI.CloseWindow("Pbox Help :"));
            Assert.True(processor.Join(5000));
            Thread.Sleep(1000);
            Assert.Equal(before, device.Received);
        }

        [Fact]
        public void PortWithoutDevice_StaysUnconnected()
        {
            var source = new SerialCommunication();
            source.SetManualSearchOnPort(DeviceStandIn.SilentPort);
            Thread.Sleep(6000);

            Assert.False(source.IsConnected());
            source.Cleanup();
        }
    }
}
