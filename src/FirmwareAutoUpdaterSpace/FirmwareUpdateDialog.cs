/*
 * Reuses the update dialog for device firmware. Its constructor implicitly calls the protected
 * base constructor, so the dialog is not shown automatically. The changelog and the update both
 * use the connected device's type and the Standard firmware variant, and progress comes from the
 * firmware updater.
 */
using Norvetor.PBox.AutoUpdaterDialogSpace;

namespace Norvetor.PBox.FirmwareAutoUpdaterSpace
{
    /// <summary>
    /// Offers a firmware update for the connected device; the caller shows it.
    /// </summary>
    public class FirmwareUpdateDialog : AutoUpdaterDialog
    {
        /// <summary>
        /// The base constructor has already built the controls, so the title and labels can be set
        /// here; requestedVersion fills the available-version label.
        /// </summary>
        public FirmwareUpdateDialog(string installedVersion, string requestedVersion)
        {
            Text = "PBox firmware update";
            ShowVersions(installedVersion, requestedVersion, FirmwareAutoUpdater.GetInstance().GetFirmwareChangelog(ProxyClass.GetDeviceInformation().GetDeviceType(), FirmwareVersion.Standard));
        }

        protected override void StartUpdate()
        {
            // Subscribes before starting, as the base dialog does, so that no progress event is
            // lost.
            Follow(FirmwareAutoUpdater.GetInstance());
            FirmwareAutoUpdater.GetInstance().StartFirmwareUpdate(ProxyClass.GetDeviceInformation().GetDeviceType(), FirmwareVersion.Standard);
        }

        protected override int GetDownloadPercentage()
        {
            return FirmwareAutoUpdater.GetInstance().GetDownloadPercentage();
        }
    }
}
