/*
 * The main window. On construction it registers itself with ProxyClass, which the update dialog
 * later reads as its owner, and subscribes to logger and device-information changes. Those events
 * may come from any thread, so their handlers go through RunOnUIThread. Once the window is shown,
 * it lists the ports, selects the first one, checks for a program update and hands any
 * command-line arguments to a background thread. The firmware check timer fires once, 5000 ms
 * after its last restart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Norvetor.PBox.AppAutoUpdaterSpace;
using Norvetor.PBox.CommandLineSpace;
using Norvetor.PBox.FirmwareAutoUpdaterSpace;
using Norvetor.PBox.LoggerSpace;

namespace Norvetor.PBox
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            // This must run before anything calls ProxyClass.GetMainForm, which returns null until
            // then.
            ProxyClass.SetMainForm(this);
            ProxyClass.GetLogger().PropertyChanged += Logger_PropertyChanged;
            ProxyClass.GetDeviceInformation().PropertyChanged += DeviceInformation_PropertyChanged;
        }

        public string GetSelectedPort()
        {
            return comboBoxPorts.Text;
        }

        public bool GetAutoSaveLog()
        {
            return checkBoxAutoSaveLog.Checked;
        }

        /// <summary>
        /// Restarts the firmware update check; may be called from any thread.
        /// </summary>
        public void StartFirmwareUpdateCheckTimer()
        {
            // Stop then Start resets the full interval, so calls at 0 s and 3 s give a single tick
            // at 8 s.
            RunOnUIThread(delegate
            {
                firmwareUpdateCheckTimer.Stop();
                firmwareUpdateCheckTimer.Start();
            });
        }

        private void RunOnUIThread(MethodInvoker method)
        {
            // Before the window handle exists the work is dropped, not queued; BeginInvoke returns
            // without waiting for the work to run.
            if (IsHandleCreated)
            {
                BeginInvoke(method);
            }
        }

        private void ShowDeviceStatus()
        {
            DeviceInformation info = ProxyClass.GetDeviceInformation();
            labelConnected.Text = info.IsConnected ? "Connected" : "Not connected";
            labelDeviceType.Text = "Device: " + info.DeviceType;
            labelFirmware.Text = "Firmware: " + info.DeviceFirmware;
        }

        private void ShowNewLogItems()
        {
            List<LogItem> newItems = new List<LogItem>();
            // The logger fills the list through the ref argument.
            ProxyClass.GetLogger().GetNewLogItems(ref newItems);
            // newItems is newest first, so the oldest goes on top first.
            for (int i = newItems.Count - 1; i >= 0; i--)
            {
                // For newItems [C, B, A], A is inserted first and C last, so C ends up at the top.
                listBoxLog.Items.Insert(0, newItems[i].logText);
            }
        }

        private void Logger_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names are ignored.
            if (e.PropertyName == "NewLogText")
            {
                RunOnUIThread(ShowNewLogItems);
            }
        }

        private void DeviceInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RunOnUIThread(ShowDeviceStatus);
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            comboBoxPorts.Items.AddRange(ProxyClass.GetDevice().GetPortNames());
            // This throws when no port was found. Setting the index also raises
            // SelectedIndexChanged, which restarts the sensor on this port.
            comboBoxPorts.SelectedIndex = 0;
            ShowDeviceStatus();
            AppAutoUpdater.GetInstance().CheckForUpdate();
            // Length above 1 means at least one real argument; being a background thread, the
            // processor does not keep the process alive.
            if (Environment.GetCommandLineArgs().Length > 1)
            {
                // Index 0 is the program; the processor waits for the device, so it gets a thread
                // of its own.
                new Thread(() => new CommandLineProcessor(this).ProcessCommandLine(Environment.GetCommandLineArgs())) { IsBackground = true }.Start();
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Nothing cancels the close, so both cleanups run and the window then closes.
            ProxyClass.GetDevice().Cleanup();
            ProxyClass.GetLogger().Cleanup();
        }

        private void comboBoxPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A new sensor opens the port chosen now.
            ProxyClass.GetDevice().Cleanup();
            // The result is discarded; the call is made only for its effect.
            ProxyClass.GetDevice();
        }

        private void buttonCopyLog_Click(object sender, EventArgs e)
        {
            // Passes the button's event arguments through unchanged.
            ProxyClass.GetLogger().CopyToClipboard(sender, e);
        }

        private void buttonSaveLog_Click(object sender, EventArgs e)
        {
            ProxyClass.GetLogger().SaveToFile(sender, e);
        }

        private void firmwareUpdateCheckTimer_Tick(object sender, EventArgs e)
        {
            // Stopping makes each start yield a single check; as a Windows Forms timer, it ticks
            // on the UI thread.
            firmwareUpdateCheckTimer.Stop();
            FirmwareAutoUpdater.GetInstance().CheckForFirmwareUpdate();
        }
    }
}
