/*
 * Drives the program's main window, built by UI, against the shared DeviceStandIn fixture, which
 * exposes Port, SilentPort and the text it has Received. Most tests pick a port through the
 * comboBoxPorts control, then poll DeviceInformation, controls and dialogs for the connection, the
 * firmware version and the update offer. Other tests run CommandLineProcessor or
 * SerialCommunication directly. Dispose calls DeviceStandIn.Disconnect after each test.
 */
using System;
using System.ComponentModel;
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
            // Reading UI.Form creates the main window on its own UI thread before any test looks
            // up its controls.
            Assert.NotNull(UI.Form);
        }

        public void Dispose()
        {
            DeviceStandIn.Disconnect();
        }

        /// <summary>Fills the port list as the shown window does, and picks the port.</summary>
        private static void ChoosePort(string port)
        {
            var ports = UI.Control<ComboBox>("comboBoxPorts");
            UI.Get(() =>
            {
                // The list is filled only once, because the combo box keeps its items across
                // tests. SelectedIndex is reset to -1 first, so picking the same port as an
                // earlier test still changes the selection and raises the change again.
                if (ports.Items.Count == 0) ports.Items.AddRange(ProxyClass.GetDevice().GetPortNames());
                ports.SelectedIndex = -1;
                return ports.SelectedItem = port;
            });
            // Items[0] must be the Resources.Disconnect entry, ahead of the port names.
            Assert.Equal(Resources.Disconnect, UI.Get(() => ports.Items[0]));
        }

        [Fact]
        public void ChoosingThePort_Connects_AndReadsTypeAndFirmware()
        {
            ChoosePort(DeviceStandIn.Port);

            DeviceInformation info = ProxyClass.GetDeviceInformation();
            // The firmware is read from the device after it connects, so the value is polled for
            // up to the default 15 seconds rather than read once.
            Assert.True(UI.WaitFor(() => info.DeviceFirmware == "1.0.0"));
            Assert.True(info.IsConnected);
            Assert.Equal(DeviceType.PBox, info.DeviceType);
            Assert.Equal(DeviceStandIn.Port, ProxyClass.GetDevice().GetConnectionPortName());
            // The label is read on the UI thread through UI.Get and polled, because it can change
            // after the DeviceInformation value does.
            Assert.True(UI.WaitFor(() => UI.Get(() => UI.Control<Label>("labelFirmware").Text) == "Firmware: 1.0.0"));
        }

        [Fact]
        public void FirmwareChange_IsNotifiedWithTheNewVersionStored()
        {
            DeviceInformation info = ProxyClass.GetDeviceInformation();
            string seen = null;
            // The handler reads the property from inside the event, so the test passes only if the
            // new value is already stored when PropertyChanged is raised.
            PropertyChangedEventHandler read = (sender, e) => seen = info.DeviceFirmware;
            info.PropertyChanged += read;
            try
            {
                info.DeviceFirmware = "1.0.0";
            }
            finally
            {
                info.PropertyChanged -= read;
                // Putting invalid_firmware back means a later wait for "1.0.0" sees a real change.
                info.DeviceFirmware = AppProperties.invalid_firmware;
            }
            Assert.Equal("1.0.0", seen);
        }

        [Fact]
        public void NewerFirmware_IsOffered_AndFlashedWithAvrdude()
        {
            ChoosePort(DeviceStandIn.Port);

            Form offer = UI.FindWindow("PBox firmware update", 30);
            Assert.NotNull(offer);
            // PerformClick has to run on the offer window's thread, so it is sent through Invoke.
            offer.Invoke(new MethodInvoker(UI.Control<Button>("buttonUpdate", offer).PerformClick));
            // Answering the Warning dialog with OK goes ahead with flashing.
            Assert.NotNull(UI.CloseWindow("Warning", 30, DialogResult.OK));
            // "Firmware programming finished." comes as Info; "canceled" would come as Warning.
            Assert.NotNull(UI.CloseWindow("Info", 30));
            // The offer may already be gone, so this close is not checked.
            UI.CloseWindow("PBox firmware update");
            // The port that was released for avrdude is found again.
            Assert.True(UI.WaitFor(() => ProxyClass.GetDevice().GetConnectionPortName() == DeviceStandIn.Port));
        }

        [Fact]
        public void CommandLine_SendsOnePulse()
        {
            new CommandLineProcessor(UI.Form).ProcessCommandLine(new[] { "PBox.exe", "/DEVICE", DeviceStandIn.Port, "/DURATION", "300" });

            // The pulse with duration 300 must reach the device as a tab-separated Pulse line
            // within 5 seconds.
            Assert.True(UI.WaitFor(() => device.Received.Contains("received: <\tPulse\t300" + Environment.NewLine), 5));
        }

        [Fact]
        public void CommandLineHelp_SendsNoPulse()
        {
            var before = device.Received;
            // /HELP shows a modal help window that blocks ProcessCommandLine, so the processor
            // runs on its own thread while the test closes the window.
            var processor = new Thread(() => new CommandLineProcessor(UI.Form).ProcessCommandLine(new[] { "PBox.exe", "/DEVICE", DeviceStandIn.Port, "/HELP" }));
            processor.Start();

            Assert.NotNull(UI.CloseWindow("Pbox Help :"));
            Assert.True(processor.Join(5000));
            // The extra second gives any late pulse time to arrive before Received is compared
            // with its earlier value.
            Thread.Sleep(1000);
            Assert.Equal(before, device.Received);
        }

        [Fact]
        public void PortWithoutDevice_StaysUnconnected()
        {
            var source = new SerialCommunication();
            source.SetManualSearchOnPort(DeviceStandIn.SilentPort);
            // Six seconds gives the manual search time to run on a port that answers nothing.
            Thread.Sleep(6000);

            Assert.False(source.IsConnected());
            source.Cleanup();
        }
    }
}
