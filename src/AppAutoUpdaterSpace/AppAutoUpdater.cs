using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Security.Policy;
using Norvetor.PBox.AbstractAutoUpdaterSpace;
using Norvetor.PBox.HelperMethodsSpace;
using Norvetor.PBox.LoggerSpace;
using Norvetor.PBox.AutoUpdaterDialogSpace;

namespace Norvetor.PBox.AppAutoUpdaterSpace
{
    /// <summary>
    /// AppAutoUpdater class - is a concrete 'subclass' of the Abstract Prototype Class...
    /// </summary>
    public class AppAutoUpdater : AbstractAutoUpdater<AppAutoUpdater>
    {
        // the notice raised when the package download completes
        private const string UpdateInProgress = UpdaterChangeEventStrings.InProgress;
        // keys in version.txt
        private const string Checksum = "APP_MD5_KEY";
        private const string Version = "APP_VERSION_KEY";
        private const string Changelog = "APP_CHANGELOG_KEY";
        // the package's file name ends in PackageExtension, the program's in ProgramExtension
        private const string PackageExtension = ".zip";
        private const string ProgramExtension = ".exe";

        /// <summary>
        /// default constructor - 'private' for this Singleton implementation...
        /// </summary>
        private AppAutoUpdater()
        {
            // nothing to do really...
        }

        /// <summary>
        /// checks the update server for a new version of the application
        /// </summary>
        public void CheckForUpdate()
        {
            try
            {
                // The check runs on a new thread so the caller is not blocked by the download. The
                // catch below covers only creating and starting the thread, not failures inside
                // it.
                new System.Threading.Thread(new ThreadStart(delegate
                {
                    //get the version file from the update server...
                    base.DownloadUpdateInfo();
                    //call the private version to do the checking logic...
                    CheckVersion();
                })).Start();
            }
            catch
            {
                //log the exception occurence...
                ProxyClass.GetLogger().LogMessage(Norvetor.PBox.HelperMethodsSpace.Language.CurrentLanguage.Sentence68, LogSeverity.Log_Error);
            }
        }

        /// <summary>
        /// begins the update download process
        /// </summary>
        public void StartAppUpdate()
        {
            RemovePreviousDownload();
            //call method to download the file and start the update...
            DownloadAndStartUpdate(Language.CurrentLanguage.Sentence84, AppUpdaterProperties.AppDownloadFileName);
        }

        /// <summary>
        /// defines what happens when the file download is completed
        /// </summary>
        protected override void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            //call method to invoke a method in the UI to notify the user that the update process has started...
            OnPropertyChanged(new PropertyChangedEventArgs(UpdateInProgress));

            //pause the thread briefly...
            base.WaitNSeconds(1);

            // Extraction runs only if the download succeeded and its MD5 matches the value under
            // the checksum key. Otherwise nothing further happens here.
            if (base.DownloadSucceeded(e) && base.MD5Verify(AppUpdaterProperties.AppDownloadFileName, base.GetUpdateInfo(Checksum)))
            {
                ExtractandLaunch();
            }
        }

        /// <summary>
        /// compares the version on the update server with the current installed version
        /// </summary>
        private void CheckVersion()
        {
            try
            {
                var siteVersion = base.GetUpdateInfo(Version);
                // If the text has no "=", IndexOf gives -1, so the whole string is parsed. For
                // example, "v=2.1.0" yields 2.1.0. A malformed version throws here, and the catch
                // below only logs it.
                System.Version latestVersion = new System.Version(siteVersion.Substring(siteVersion.IndexOf("=", System.StringComparison.Ordinal) + 1));
                //get the current version
                System.Version currentAppVersion = new System.Version(Application.ProductVersion);
                //compare the site's version against the local one
                if (latestVersion.CompareTo(currentAppVersion) > 0)
                {
                    //there is a new version available, so we'll prompt the user to download...
                    new AutoUpdaterDialog(currentAppVersion.ToString(), latestVersion.ToString(), GetChangelog(Changelog));
                }
            }
            catch
            {
                ProxyClass.GetLogger().LogMessage(Language.CurrentLanguage.Sentence87, LogSeverity.Log_Error);
            }
        }

        /// <summary>
        /// extract a new version, launch it and exit
        /// </summary>
        private void ExtractandLaunch()
        {
            // This is the same key that StartAppUpdate passes to DownloadAndStartUpdate, so the
            // two lookups must stay in step.
            string programFile = base.GetUpdateInfo(Language.CurrentLanguage.Sentence84);
            // This keeps the part after the last '/', or the whole string if there is none. For
            // example, "a/b/app.zip" becomes "app.zip", and the next line turns it into "app.exe".
            // Replace swaps every occurrence of ".zip", not just the trailing one.
            programFile = programFile.Substring(programFile.LastIndexOf('/') + 1);
            programFile = programFile.Replace(PackageExtension, ProgramExtension);

            string programPath = Path.GetTempPath() + programFile;
            //remove the file if it exists
            this.DeleteOldFile(programPath);

            // The old program file is deleted before extraction, so no leftover from an earlier
            // run remains at that path.
            this.ExtractFile(AppUpdaterProperties.AppDownloadFileName);
            try
            {
                Process.Start(programPath);
                // The application exits only after Process.Start returns. If the start throws, the
                // application keeps running and the error is logged.
                Application.Exit();
            }
            catch (Exception ex)
            {
                ProxyClass.GetLogger().LogMessage(Language.CurrentLanguage.Sentence88 + ex.Message, LogSeverity.Log_Error);
            }
        }

        /// <summary>
        /// method to remove previous downloads that may be present
        /// </summary>
        private void RemovePreviousDownload()
        {
            try
            {
                // Any failure to delete is ignored, so the update download still proceeds.
                File.Delete(AppUpdaterProperties.AppDownloadFileName);
            }
            catch { }
        }
    }
}
