/*
 * Exercises the FirmwareAutoUpdater and AppAutoUpdater singletons against files under Site. Tests
 * edit, move or rewrite those files to cause a checksum mismatch, 404 answers or a different
 * version, and restore them in finally. Results are seen through PropertyChanged names
 * ("DownloadProgress", "DownloadError"), through the newest log item, and through windows found by
 * title.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Norvetor.PBox.AppAutoUpdaterSpace;
using Norvetor.PBox.AutoUpdaterDialogSpace;
using Norvetor.PBox.FirmwareAutoUpdaterSpace;
using Xunit;

namespace Norvetor.PBox.Tests
{
    /// <summary>
    /// Against the update-site stand-in that test.sh starts (stubs/update_site.py).
    /// </summary>
    public class UpdateTests
    {
        private static readonly string Site = Path.Combine(UI.Root, "stubs/bin/site/Update");
        /// <summary>
        /// GetInstance hands every test the same updater, so each handler added here is removed in
        /// finally. Otherwise it would keep counting events from later tests.
        /// </summary>
        private readonly FirmwareAutoUpdater firmware = FirmwareAutoUpdater.GetInstance();

        public UpdateTests()
        {
            Assert.NotNull(UI.Form);
        }

        [Fact]
        public void FirmwareVersionAndChangelog_ComeFromTheSite()
        {
            // The site advertises firmware 1.1.0, newer than the 1.0.0 the device tests expect
            // from the device.
            Assert.Equal("1.1.0", firmware.GetLatestFirmwareVersion(DeviceType.PBox, FirmwareVersion.Standard));
            Assert.StartsWith("PBox firmware 1.1.0", firmware.GetFirmwareChangelog(DeviceType.PBox, FirmwareVersion.Standard));
        }

        [Fact]
        public void FirmwareDownload_ChecksAndExtractsTheHexFile()
        {
            // The old extracted file is deleted first, so only a fresh extraction can pass the
            // check below.
            string hex = Path.Combine(Path.GetTempPath(), "PBoxFirmware.UPDATER_NAME_NEW_PART");
            File.Delete(hex);
            int progress = 0;
            // Interlocked keeps the count correct if the updater raises events from another
            // thread.
            PropertyChangedEventHandler count = (sender, e) => { if (e.PropertyName == "DownloadProgress") Interlocked.Increment(ref progress); };
            firmware.PropertyChanged += count;
            try
            {
                firmware.StartFirmwareUpdate(DeviceType.PBox, FirmwareVersion.Standard);

                // No device is connected, so the updater stops at its warning, after extracting.
                Assert.NotNull(UI.CloseWindow("Warning"));
                Assert.StartsWith(":10000000", File.ReadAllText(hex));
                // At least one progress event must have come during the download.
                Assert.True(progress > 0);
            }
            finally
            {
                firmware.PropertyChanged -= count;
            }
        }

        [Fact]
        public void FirmwarePackageWithWrongMD5_RaisesDownloadError()
        {
            string package = Path.Combine(Site, "PBoxFirmware.UPDATER_NAME_OLD_PART");
            // The original bytes are kept so finally can restore the package exactly.
            byte[] served = File.ReadAllBytes(package);
            bool error = false;
            PropertyChangedEventHandler watch = (sender, e) => error |= e.PropertyName == "DownloadError";
            firmware.PropertyChanged += watch;
            try
            {
                // Appending text changes the package's MD5, so it no longer matches the value the
                // site publishes.
                File.AppendAllText(package, "changed");
                firmware.StartFirmwareUpdate(DeviceType.PBox, FirmwareVersion.Standard);

                Assert.True(UI.WaitFor(() => error));
                Assert.Contains("Failed to compare file integrity with online source!", ProxyClass.GetLogger().GetLogItem(0).logText);
            }
            finally
            {
                firmware.PropertyChanged -= watch;
                File.WriteAllBytes(package, served);
            }
        }

        [Fact]
        public void PackagesMissingOnTheSite_LogTheDownloadError()
        {
            string program = Path.Combine(Site, "PBox.zip");
            string package = Path.Combine(Site, "PBoxFirmware.UPDATER_NAME_OLD_PART");
            int errors = 0;
            PropertyChangedEventHandler watch = (sender, e) => { if (e.PropertyName == "DownloadError") Interlocked.Increment(ref errors); };
            AppAutoUpdater.GetInstance().PropertyChanged += watch;
            firmware.PropertyChanged += watch;
            // With both files renamed to .away, the site answers 404 for them.
            File.Move(program, program + ".away");
            File.Move(package, package + ".away");
            try
            {
                AppAutoUpdater.GetInstance().StartAppUpdate();
                // One shared handler counts both updaters, so the app update must bring the count
                // to 1 and the firmware update must bring it to 2.
                Assert.True(UI.WaitFor(() => errors == 1));
                Assert.Contains("(404)", ProxyClass.GetLogger().GetLogItem(0).logText);

                firmware.StartFirmwareUpdate(DeviceType.PBox, FirmwareVersion.Standard);
                Assert.True(UI.WaitFor(() => errors == 2));
                Assert.Contains("(404)", ProxyClass.GetLogger().GetLogItem(0).logText);
            }
            finally
            {
                AppAutoUpdater.GetInstance().PropertyChanged -= watch;
                firmware.PropertyChanged -= watch;
                File.Move(program + ".away", program);
                File.Move(package + ".away", package);
            }
        }

        [Fact]
        public void NewerProgramOnTheSite_OpensUpdateDialog_EqualOneDoesNot()
        {
            string version = Path.Combine(Site, "version.txt");
            string served = File.ReadAllText(version);
            try
            {
                // With the advertised version lowered to 1.0.0, equal to the running program's, no
                // update window may appear within 5 seconds.
                File.WriteAllText(version, served.Replace("APP_VERSION_KEY=1.1.0", "APP_VERSION_KEY=1.0.0"));
                AppAutoUpdater.GetInstance().CheckForUpdate();
                Assert.Null(UI.FindWindow("PBox update", 5));

                // Restoring the served file makes the site advertise 1.1.0 again, which must open
                // the dialog.
                File.WriteAllText(version, served);
                AppAutoUpdater.GetInstance().CheckForUpdate();
                var dialog = Assert.IsType<AutoUpdaterDialog>(UI.FindWindow("PBox update"));
                dialog.Invoke(new MethodInvoker(UI.Control<Button>("buttonCancel", dialog).PerformClick));
                // A timeout of 0 makes each poll a single look, so the dialog must be gone within
                // 5 seconds after Cancel.
                Assert.True(UI.WaitFor(() => UI.FindWindow("PBox update", 0) == null, 5));
            }
            finally
            {
                File.WriteAllText(version, served);
            }
        }
    }
}
