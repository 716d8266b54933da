/*
 * Flashes firmware onto the connected device through avrdude in one blocking constructor call. It
 * first makes a temp folder and checks that a port is selected, then asks the user to confirm.
 * After that it unpacks avrdude, its config and a driver from embedded resources into the temp
 * folder. It closes the device connection, runs avrdude against the device's port and waits until
 * no avrdude process remains. Finally it reports success or failure by exit code and deletes the
 * unpacked files.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Norvetor.PBox.PBox_SensorSpace;
using System.Threading;

namespace Norvetor.PBox {
    internal partial class FirmwareUpdater {
        
        public FirmwareUpdater(string fwpath, DeviceType deviceType) {
            // Runs before any file is written, because the driver goes into a nested temp folder
            // and File.WriteAllBytes does not create folders.
            PrepareUpdate(this);

            var devicePortName = ProxyClass.GetDevice().GetConnectionPortName();
            // A null or empty port name ends the update before anything is written or the
            // connection is closed.
            if (String.IsNullOrEmpty(devicePortName)) {
                MessageBox.Show("Device is not selected", "Warning", MessageBoxButtons.OK);
                return;
            }

            var result = WarningDoNotInterrupt();
            // Cancel is the default button, so pressing Enter stops the update here.
            if (result == DialogResult.Cancel) return;

            // Any earlier copies of these files in the temp folder are overwritten.
            string tempFilePath = Path.Combine(Path.GetTempPath(), AppProperties.AVRDudeExe);
            File.WriteAllBytes(tempFilePath, Properties.Resources.avrdude);
            string tempFilePathConfig = Path.Combine(Path.GetTempPath(), AppProperties.AVRDudeConf);
            File.WriteAllBytes(tempFilePathConfig, Properties.Resources.avrdudeconf);
            string tempFilePathDriver = Path.Combine(Path.GetTempPath(), "libusb-win32-device-bin-0.1.12.2\\bin\\amd64\\libusb0.sys");
            File.WriteAllBytes(tempFilePathDriver, Properties.Resources.libusb);

            var cmdProcess = new ProcessStartInfo();
            cmdProcess.FileName = tempFilePath;

            // Releases the serial port so avrdude can open it, then waits 250 ms before starting
            // avrdude.
            ProxyClass.GetDevice().CloseConnection();
            Thread.Sleep(250);

            // With port COM3 this selects part atmega328p, programmer arduino and 57600 baud, and
            // writes fwpath to flash as Intel hex, given by the ":i" suffix.
            cmdProcess.Arguments = String.Format("-C\"{0}\" -p {1} -P {2} -c {3} -U flash:w:\"{4}\":i -b {5}", tempFilePathConfig, "atmega328p", devicePortName, "arduino", fwpath, "57600");
            var exeProc = Process.Start(cmdProcess);
            exeProc.WaitForExit();

            bool isRunning = true;
            while (isRunning) {
                // Polls once a second until no process with avrdude's name is left, so this also
                // waits on instances not started here.
                if (Process.GetProcessesByName(AppProperties.AVRDudeProcessName).Length != 0) {
                    Console.WriteLine("avrdude is still running");
                    Thread.Sleep(1000);
                } else {
                    Console.WriteLine("done");
                    isRunning = false;
                }
            }

            // Only exit code 0 counts as success; any other code is reported as canceled.
            if (exeProc.ExitCode == 0) {
                MessageBox.Show("Firmware programming finished.", "Info", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            } else {
                MessageBox.Show("Firmware programming canceled.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
            exeProc.Dispose();

            File.Delete(tempFilePath);
            File.Delete(tempFilePathConfig);
            File.Delete(tempFilePathDriver);
        }

        /// <summary>
        /// Makes the temp folders that the update writes into.
        /// </summary>
        private static void PrepareUpdate(FirmwareUpdater updater) {
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "libusb-win32-device-bin-0.1.12.2", "bin", "amd64"));
        }

        private DialogResult WarningDoNotInterrupt() {
            return MessageBox.Show(AppProperties.WarningDoNotInterrupt, "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2, MessageBoxOptions.DefaultDesktopOnly);
        }
    }
}
