/*
 * Checks a remote version value against the connected device's firmware and shows an update dialog
 * when the remote one is newer. Starting an update fetches a download location and a checksum into
 * fields, then hands the location to the inherited download routine. When the download completes,
 * the override checks for success and compares the MD5 against the stored checksum, then extracts
 * the archive and constructs the firmware updater from a path in the temp folder.
 * StartFirmwareUpdate must therefore run before completion fires, so that both fields are set.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using Norvetor.PBox.LoggerSpace;
using Norvetor.PBox.AbstractAutoUpdaterSpace;
using Norvetor.PBox;

namespace Norvetor.PBox.FirmwareAutoUpdaterSpace
{
    public partial class FirmwareAutoUpdater : AbstractAutoUpdater<FirmwareAutoUpdater>
    {
        /// <summary>
        /// Set in StartFirmwareUpdate, and later passed back into GetUpdateInfo by ExtractandLaunch
        /// to derive the extracted file name.
        /// </summary>
        private string updateFile;
        /// <summary>
        /// Expected checksum used at download completion; it stays empty until StartFirmwareUpdate
        /// runs.
        /// </summary>
        private string updateMD5;
        private System.Text.StringBuilder updateOutput;

        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="FirmwareAutoUpdater" /> class.
        /// </summary>
        private FirmwareAutoUpdater()
        {
            updateFile = string.Empty;
            updateMD5 = string.Empty;
            updateOutput = new System.Text.StringBuilder();
            InitializeUpdater(this);
        }

        partial void InitializeUpdater(FirmwareAutoUpdater updater);

        /// <summary>
        ///     Updaters to start updating.
        /// </summary>
        public void CheckForFirmwareUpdate()
        {
            CheckFirmwareVersion();
        }

        private void CheckFirmwareVersion()
        {
            try
            {
                // GetUpdateInfo returns "VAR=VALUE". We need VALUE.
                // Now compare request results with installed version.
                String req = GetUpdateInfo("FIRMWARE_VERSION_KEY");
                // Keeps the text after the first '=': "X=2.4.1" gives "2.4.1". With no '=',
                // IndexOf returns -1 and the whole string is parsed. Malformed text makes Version
                // throw, which is logged below.
                Version requested = new Version(req.Substring(req.IndexOf('=') + 1));

                Version installed = new Version(ProxyClass.GetDeviceInformation().DeviceFirmware);

                // Only a strictly newer version opens the dialog: 2.4.1 against 2.4.0 does, but
                // equal or older does nothing.
                if (requested.CompareTo(installed) > 0)
                {
                    new FirmwareUpdateDialog(installed.ToString(), requested.ToString()).ShowDialog();
                }
            }
            catch (Exception e)
            {
                ProxyClass.GetLogger().LogMessage(e.Message, LogSeverity.Log_Error);
                // Logs only one level of inner exception, as a separate entry.
                if (e.InnerException != null)
                    ProxyClass.GetLogger().LogMessage(e.InnerException.Message, LogSeverity.Log_Error);
            }
        }

        /// <summary>
        ///     Starts firmware update with files from cloud.
        /// </summary>
        public void StartFirmwareUpdate(DeviceType dt, FirmwareVersion fw)
        {
            updateFile = GetUpdateInfo("FIRMWARE_DOWNLOAD_KEY");
            updateMD5 = GetUpdateInfo("FIRMWARE_MD5_KEY");
            // With an empty or null location, no download starts, but both fields are still
            // overwritten.
            if (!string.IsNullOrEmpty(updateFile))
                DownloadAndStartUpdate(updateFile, FirmwareUpdaterProperties.FirmwareDownloadFileName);
        }

        public string GetFirmwareChangelog(DeviceType deviceType, FirmwareVersion version)
        {
            return GetChangelog("FIRMWARE_CHANGELOG_KEY");
        }

        public string GetLatestFirmwareVersion(DeviceType deviceType, FirmwareVersion version)
        {
            String req = GetUpdateInfo("FIRMWARE_VERSION_KEY");
            // Same parsing as CheckFirmwareVersion but returns the raw text, without validating it
            // through Version.
            return req.Substring(req.IndexOf('=') + 1);
        }

        /// <see cref="AbstractAutoUpdater{FirmwareAutoUpdater}.client_DownloadFileCompleted(object, AsyncCompletedEventArgs)" />
        protected override void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs("DOWNLOAD_COMPLETED_PROPERTY"));
            WaitNSeconds(1);
            // The MD5 is checked only after a successful download; a failure in either check skips
            // extraction without logging here.
            if (DownloadSucceeded(e) && MD5Verify(FirmwareUpdaterProperties.FirmwareDownloadFileName, updateMD5))
            {
                ExtractandLaunch();
            }
        }

        private void ExtractandLaunch()
        {
            String firmwarePath = GetUpdateInfo(updateFile);
            // Keeps the name after the last '/': ".../dir/pkg.bin" becomes "pkg.bin", and the
            // steps below turn it into the temp folder plus "pkg.bin".
            firmwarePath = firmwarePath.Substring(firmwarePath.LastIndexOf('/') + 1);
            firmwarePath = firmwarePath.Replace("UPDATER_NAME_OLD_PART", "UPDATER_NAME_NEW_PART");
            firmwarePath = System.IO.Path.GetTempPath() + firmwarePath;
            DeleteOldFile(firmwarePath);
            ExtractFile(FirmwareUpdaterProperties.FirmwareDownloadFileName);
            // Only the updater construction is guarded; exceptions from deletion or extraction
            // above propagate out of the completion handler.
            try
            {
                new FirmwareUpdater(firmwarePath, ProxyClass.GetDeviceInformation().GetDeviceType());
                Thread.Sleep(1000);
            }
            catch (Exception exc)
            {
                ProxyClass.GetLogger().LogMessage("FIRMWARE_UPDATER_START_FAILED_MESSAGE" + exc.Message, LogSeverity.Log_Error);
            }
        }
    }
}
