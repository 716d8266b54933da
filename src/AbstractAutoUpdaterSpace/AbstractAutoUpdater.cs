/*
 * Keeps a local application current from a server. An HTTPS text list of key=value lines is
 * fetched once and cached in updateInfo, and GetUpdateInfo then looks up values for a key, such as
 * a download address. DownloadAndStartUpdate fetches the update file on a separate thread, feeding
 * byte counts to GetDownloadPercentage and raising PropertyChanged events named by
 * UpdaterChangeEventStrings. The subclass's completion handler can then use DownloadSucceeded,
 * MD5Verify and ExtractFile to check and unpack the file. Derived types are singletons reached
 * through GetInstance, and failures are mostly logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Ionic.Zip;
using Norvetor.PBox.LoggerSpace;
using System.Text;

namespace Norvetor.PBox.AbstractAutoUpdaterSpace
{
    ///used to update local application by getting its latests version from external source.(most used example is a website)
    public abstract class AbstractAutoUpdater<T> : INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Guards first creation in GetInstance. Static fields are per closed generic type, so each
        /// T has its own lock and instance.
        /// </summary>
        private static Object syncLock = new Object();
        //singleton default_instance
        private static T theInstance;
        /// <summary>
        /// Set by client_DownloadProgressChanged and read by GetDownloadPercentage; both counters
        /// are reset to zero when a new download starts.
        /// </summary>
        private double bytesReceived;
        private double totalBytes;
        ///   info obtained from us server(eg server URL list from abstractupdaterprogress)
        private List<string> updateInfo;
        #endregion
        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Constructor
        protected AbstractAutoUpdater()
        {
        }
        #endregion
        #region Methods
        /// <summary>
        /// Double-checked: the outer test skips the lock once an instance exists, and the inner
        /// test stops two threads that both saw null from each creating one. Passing true to
        /// CreateInstance lets it call a protected or private constructor of T.
        /// </summary>
        public static T GetInstance()
        {
            //Only create an instance if there is not one already
            if (theInstance == null)
            {
                lock (syncLock)
                {
                    if (theInstance == null)
                    {
                        theInstance = (T)Activator.CreateInstance(typeof(T), true);
                    }
                }
            }
            return theInstance;
        }
        
        public int GetDownloadPercentage()
        {
            // Example: 512 of 2048 bytes gives 0.25 * 100 = 25. The division is done in double, so
            // a zero total before any progress arrives does not throw.
            return (int)(Math.Truncate((bytesReceived / totalBytes) * 100));
        }
        
        protected void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            //next 2 lines are responsible for updating file download progress
            bytesReceived = e.BytesReceived;
            totalBytes = e.TotalBytesToReceive;
            // The event carries only its name; listeners call GetDownloadPercentage to read the
            // value.
            OnPropertyChanged(new PropertyChangedEventArgs(UpdaterChangeEventStrings.DownloadProgress));
        }
        /// <summary>
        /// Implemented by the derived updater; runs when the file started in DownloadAndStartUpdate
        /// finishes or fails.
        /// </summary>
        protected abstract void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e);

        protected void DeleteOldFile(string path)
        {
            // Any exception, such as one from a locked file or a bad path, is swallowed so the
            // caller carries on.
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }
        protected void DownloadAndStartUpdate(string source, string destination)
        {
            // Cleared first so a percentage left from an earlier download is not reported.
            bytesReceived = 0;
            totalBytes = 0;
            var dlThread = new Thread(() =>
            {
                var client = new WebClient();
                client.DownloadProgressChanged += client_DownloadProgressChanged;
                client.DownloadFileCompleted += client_DownloadFileCompleted;
                // source is a key in the update list, not an address; resolving it here may
                // trigger the list download on this worker thread.
                string sourceUri = this.GetUpdateInfo(source);
                // Returns at once; progress and completion arrive through the two handlers
                // attached above.
                client.DownloadFileAsync(new Uri(sourceUri), destination);
            });
            dlThread.Start();
        }
        //gets server's version of software in the form of a string list
        protected void DownloadUpdateInfo()
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // The callback and protocol are set on ServicePointManager, so they apply
                    // process-wide to later HTTPS requests, not only to this client. A certificate
                    // passes only when there are no policy errors and the chain check succeeds.
                    ServicePointManager.ServerCertificateValidationCallback = (object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain,
                    System.Net.Security.SslPolicyErrors sslPolicyErrors) =>
                    {
                        X509Certificate2 c2 = new X509Certificate2(certificate);
                        bool valid = sslPolicyErrors == System.Net.Security.SslPolicyErrors.None && c2.Verify();
                        if (!valid)
                        {
                            ProxyClass.GetLogger().LogMessage(UpdaterLogMessages.CertNotValid, LogSeverity.Log_Error);//"Server security certificate not valid."
                        }
                        return valid;
                    };
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                    // Splitting on both CRLF and LF accepts either line ending; empty lines are
                    // kept.
                    string[] sourceStrings = client.DownloadString(AbstractUpdaterProperties.UpdateSourceHTTPS).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                    updateInfo = new List<string>(sourceStrings);
                }
                catch (Exception e)
                {
                    // On failure updateInfo keeps its previous value, and GetUpdateInfo treats a
                    // null list as unavailable.
                    ProxyClass.GetLogger().LogMessage(e.Message, LogSeverity.Log_Error);
                }
            }
        }

        protected void ExtractFile(string path)
        {
            try
            {
                // Entries are unpacked straight into the user's temporary folder, overwriting any
                // files with the same name.
                string tempFolder = Path.GetTempPath();
                using (ZipFile zip1 = ZipFile.Read(path))
                {
                    foreach (ZipEntry e in zip1)
                    {
                        // only extract entries that resolve to a location inside the temporary folder
                        if (!IsInsideFolder(tempFolder, e.FileName))
                        {
                            // A skipped entry is logged with its name, and extraction continues
                            // with the remaining entries.
                            ProxyClass.GetLogger().LogMessage(UpdaterLogMessages.FileExtractError + e.FileName, LogSeverity.Log_Error);
                            continue;
                        }
                        // extract the file to temporary folder
                        e.Extract(tempFolder, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors from reading or extracting are logged here and are not passed to the
                // caller.
                ProxyClass.GetLogger().LogMessage(UpdaterLogMessages.FileExtractError+e.Message, LogSeverity.Log_Error);
            }

        }
        private static bool IsInsideFolder(string folder, string entryName)
        {
            // GetFullPath resolves '..' segments, and the trailing separator stops a sibling such
            // as Temp2 from matching a base of Temp. Example: an entry '..\x.dll' resolves to the
            // parent of the temp folder, so the method returns false. The prefix test ignores
            // case.
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(basePath, entryName));
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Gets the text of the changelog file (.txt)
        /// </summary>
        protected string GetChangelog(string url)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // url is a key looked up in the update list, and that lookup yields the
                    // changelog address.
                    string sourceUri = this.GetUpdateInfo(url);
                    using (StreamReader reader = new StreamReader(client.OpenRead(sourceUri)))
                    {
                        // Turns literal two-character backslash-n sequences in the text into real
                        // line breaks.
                        return reader.ReadToEnd().Replace(@"\n", Environment.NewLine);
                    }
                }
                catch (Exception e)
                {
                    ProxyClass.GetLogger().LogMessage(e.Message, LogSeverity.Log_Error);
                }
                // Reached only when fetching fails, so callers get an empty changelog instead of
                // an exception.
                return String.Empty;
            }
        }

        //parse version list string to obtain value for querried field
        protected string GetUpdateInfo(string req)
        {
            //gaurd clause
            if (this.updateInfo == null || this.updateInfo.Count <= 0)
                DownloadUpdateInfo();
            // A failed download leaves the list null, so the lookup cannot proceed.
            if (this.updateInfo == null)
            {
                throw new Exception("Update information could not be obtained.");
            }
            // Returns the first line that contains req anywhere, not only as its key, with
            // everything up to the first '=' cut off. Example: 'Version=2.1' gives '2.1'. A line
            // without '=' comes back whole, because IndexOf returns -1 and the substring starts at
            // 0.
            for (int i = 0; i < updateInfo.Count; i++)
            {
                //field invalid
                if (updateInfo[i].IndexOf(req) < 0)
                    continue;
                else
                    return updateInfo[i].Substring(updateInfo[i].IndexOf('=') + 1);
            }
            // No line contained the key.
            return String.Empty;
        }
        //a failed download has nothing to check, so its own error is logged and raised
        protected bool DownloadSucceeded(AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                return true;
            }
            // Logs the error and raises DownloadError for listeners; returning false tells the
            // caller to stop.
            ProxyClass.GetLogger().LogMessage(e.Error.Message, LogSeverity.Log_Error);
            OnPropertyChanged(new PropertyChangedEventArgs(UpdaterChangeEventStrings.DownloadError));
            return false;
        }
        //Verifies downloaded file against md5hash value provided by us server
        protected bool MD5Verify(string filePath, string md5Hash)
        {
            using (MD5 md5 = MD5.Create())
            {
                // A missing or unreadable file throws from here to the caller rather than
                // returning false.
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] hash = md5.ComputeHash(stream);
                    StringBuilder sb = new StringBuilder(hash.Length * 2);
                    for (int i = 0; i < hash.Length; i++)
                    {
                        // The hex is built lowercase and both sides are uppercased below, so the
                        // comparison ignores case.
                        sb.Append(hash[i].ToString("x2"));
                    }
                    if (sb.ToString().ToUpper().Equals(md5Hash.ToUpper()))
                    {
                        return true;
                    }
                }
            }
            // Reached only when the hashes differ.
            ProxyClass.GetLogger().LogMessage(UpdaterLogMessages.FailHashComp, LogSeverity.Log_Error);
            OnPropertyChanged(new PropertyChangedEventArgs(UpdaterChangeEventStrings.DownloadError));
            return false;
        }
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Handlers run on the thread that calls this method.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        protected void WaitNSeconds(int secs)
        {
            // A zero or negative wait returns immediately.
            if (secs < 1) return;
            DateTime _desired = DateTime.Now.AddSeconds(secs);
            while (DateTime.Now < _desired)
            {
                // Pumps the Windows Forms message queue while spinning, so the UI keeps responding
                // until the deadline.
                Application.DoEvents();
            }
        }
        #endregion

    }
}
