namespace Norvetor.PBox.AbstractAutoUpdaterSpace
{
    /// <summary>
    /// Used as PropertyName in PropertyChanged events; subscribers compare against these values.
    /// </summary>
    class UpdaterChangeEventStrings
    {
        //data received
        public const string DownloadProgress = "DownloadProgress";
        //update in progress
        public const string InProgress = "InProgress";
        //Last Update Available
        public const string LastUpdateAvailable = "LastUpdateAvailable";
        //Update is Completed
        public const string UpdateCompleted = "UpdateCompleted";
        //download error occured
        public const string DownloadError = "DownloadError";
    }
}
