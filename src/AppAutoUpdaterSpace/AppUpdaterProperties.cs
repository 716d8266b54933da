using System.IO;
using Norvetor.PBox.HelperMethodsSpace;

namespace Norvetor.PBox.AppAutoUpdaterSpace
{
    /// <summary>
    /// AppUpdaterProperties class - is an internal class that represents the properties associated with updating the application
    /// </summary>
    internal class AppUpdaterProperties
    {
        /// <summary>
        /// field representing the AppDownload file name
        /// </summary>
        public static readonly string AppDownloadFileName;

        /// <summary>
        /// default constructor
        /// </summary>
        public AppUpdaterProperties()
        {
            // nothing to do really...
        }

        /// <summary>
        /// static constructor
        /// </summary>
        static AppUpdaterProperties()
        {
            //set the file name for installer download...
            AppDownloadFileName = Path.GetTempPath() + Language.CurrentLanguage.Sentence123;
        }
    }
}
