/*
 * Holds update key names and the local download path; FirmwareDownloadFileName is where the
 * download is saved, checksummed and extracted.
 */
using System.IO;

namespace Norvetor.PBox.FirmwareAutoUpdaterSpace
{
    public static class FirmwareUpdaterProperties
    {
        public const string PBoxFirmwareVersionStandard  = "PBoxFirmwareVersionStandard";
        public const string PBoxFirmwareDownloadStandard = "PBoxFirmwareDownloadStandard";
        public const string PBoxFirmwareChangelogStandard= "PBoxFirmwareChangelogStandard";

        public const string PBoxFirmwareVersionStandardMD5 = "PBoxFirmwareVersionStandardMD5";

        /// <summary>
        /// A mutable static field, resolved against the temp folder once per process.
        /// </summary>
        public static string FirmwareDownloadFileName = Path.GetTempPath() + "FIRMWARE_DOWNLOAD_FILE_NAME";
    }
}
