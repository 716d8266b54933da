/*
 * Keeps a newest-first, in-memory list of log lines in one shared Logger instance and tells
 * listeners through PropertyChanged when lines are added or marked. The constructor starts a
 * background worker that rewrites the whole list to a file every second while the main form has
 * auto-save enabled. Cleanup aborts that worker and clears the instance, so the next GetInstance
 * builds a fresh logger with an empty list. The UI pulls unseen lines with GetNewLogItems, which
 * depends on new items always being inserted at the front.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace Norvetor.PBox.LoggerSpace
{
    public class Logger : INotifyPropertyChanged
    {                  
        public event PropertyChangedEventHandler PropertyChanged;

        private List<LogItem> logItems;
        /// <summary>
        /// This static lock is used only to guard instance creation.
        /// </summary>
        private static object syncLock = new object();
        private static Logger theInstance = null;
        private AbortableBackgroundWorker logSaver = null;

        public static Logger GetInstance()
        {
            // The outer check skips locking once the logger exists. The inner check stops two
            // threads that both passed the outer check from each creating a logger.
            if (theInstance == null)
            {
                lock (syncLock)
                {
                    if (theInstance == null)
                    {                    
                        theInstance = new Logger();
                    }
                }
            }
            
            return theInstance;
        }

        private Logger()
        {
            logItems = new List<LogItem>();            
            logSaver = new AbortableBackgroundWorker();
            logSaver.DoWork += new DoWorkEventHandler(saveLog);
            logSaver.WorkerSupportsCancellation = true;
            // The saving loop starts at once and runs until Cleanup aborts it.
            logSaver.RunWorkerAsync(); // fire it up! :)
        }

        public void Cleanup()
        {            
            // The abort is the only way the saveLog loop ends.
            logSaver.Abort();
            logSaver.DoWork -= new DoWorkEventHandler(saveLog);
            logSaver = null;

            theInstance = null;
        }

        private void saveLog(object sender, DoWorkEventArgs e)
        {            
            while (true)
            {
                try
                {
                    // This is read on every pass, so switching auto-save takes effect within about
                    // a second.
                    if (ProxyClass.GetMainForm().GetAutoSaveLog())
                    {
                        if (FileOrDirectoryExists(AppProperties.LogSavePath))
                        {
                            // Append is false, so each pass overwrites the file with the full
                            // current list, newest line first.
                            StreamWriter writer = new StreamWriter(AppProperties.LogSavePath + @"\marula.log", false);

                            try
                            {
                                // Holding the list lock keeps LogMessage from inserting while the
                                // count and indices are being used.
                                lock (logItems)
                                for (int i = 0; i < logItems.Count; i++)
                                {
                                    writer.WriteLine(logItems[i].logText);                                    
                                }
                            }
                            finally
                            {
                                if (writer != null) writer.Dispose();
                            }
                        }
                        else
                        {
                            // When the path is missing, this pass only creates the directory, and
                            // the file is first written on the next pass.
                            Directory.CreateDirectory(AppProperties.LogSavePath);
                        }
                    }                               
                }
                catch
                {
                    // supporting against aborting 
                }

                // The sleep sits after the try, so after an error the loop also waits a second
                // before it retries.
                Thread.Sleep(1000);
            }
        }

        internal bool FileOrDirectoryExists(string name)
        {
            return (Directory.Exists(name) || File.Exists(name));
        }

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler == null)
            {
                return;
            }

            handler(this, e);
        }

        // don't remove default LogSeverity param!
        public void LogMessage(string text, LogSeverity sev = LogSeverity.Log_Info)
        {
            LogItem item = new LogItem();            
            item.logText = text;
            item.severity = sev;

            // The console gets the raw text, without the timestamp or debug prefix.
            Console.WriteLine(text);

            if (item.severity == LogSeverity.Log_Debug)
            {   
                item.logText = "[DEBUG] " + item.logText;
            }

            // The debug prefix is added first, so a debug line reads like "14:05:09 [DEBUG] text".
            item.logText = DateTime.Now.ToString("HH:mm:ss") + " " + item.logText;
            
            // Inserting at index 0 keeps the newest line first, which GetLogItem(0) and
            // GetNewLogItems rely on.
            lock (logItems) logItems.Insert(0, item);
            OnPropertyChanged(new PropertyChangedEventArgs("NewLogText"));
        }

        /// <summary>
        /// Scans from newest to oldest for a line that contains original.
        /// </summary>
        public void ModifyLastLogLine(string original, string newtext, AppendLineMode mode)
        {
            for (int i = 0; i < logItems.Count; i++)
            {
                if (logItems[i].logText.IndexOf(original) != -1)
                {
                    StringBuilder sb = new StringBuilder();

                    if (mode == AppendLineMode.Replace_Line)
                    {
                        // Keeps everything up to and including the last colon. For example,
                        // "10:00:00 Loading: busy" with newtext "done" becomes "10:00:00 Loading:
                        // done". With no colon, LastIndexOf gives -1, so the whole text is
                        // dropped.
                        sb.Append(logItems[i].logText.Remove(logItems[i].logText.LastIndexOf(':') + 1));
                        sb.Append(' ');
                    }
                    else
                    {
                        // Any other non-default mode marks every matching line as replaced,
                        // raising one notification each. The default mode appends to the first
                        // match only.
                        if (mode != default(AppendLineMode))
                        {
                            logItems[i].replaced = true;
                            OnPropertyChanged(new PropertyChangedEventArgs("ReplaceLogItem"));
                            continue;
                        }
                        else
                        {
                            logItems[i].logText = logItems[i].logText + " " + newtext;
                            return;
                        }
                    }

                    sb.Append(newtext);
                    logItems[i].logText = sb.ToString();

                    return;
                }
            }
        }

        /// <summary>
        /// Index 0 is the newest line.
        /// </summary>
        public LogItem GetLogItem(int idx)
        {
            return logItems[idx];
        }

        public void CopyToClipboard(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < logItems.Count; i++)
            {                
                sb.Append(logItems[i].logText + Environment.NewLine);                
            }

            Clipboard.SetDataObject(sb.ToString());
        }

        public void SaveToFile(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();

            try
            {
                sfd.Filter = "Text (*.txt)|*.txt|All files (*.*)|*.*";
                sfd.Title = "Save";

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    StringBuilder sb = new StringBuilder();

                    for (int i = 0; i < logItems.Count; i++)
                    {
                        sb.Append(logItems[i].logText + Environment.NewLine);
                    }

                    File.WriteAllText(sfd.FileName, sb.ToString());
                }
            }
            finally
            {
                if (sfd != null) sfd.Dispose();
            }
        }

        public void GetNewLogItems(ref List<LogItem> newItems)
        {
            if(logItems.Count <= 0) // just return nothing when log is empty
            {
                return;
            }

            // The scan stops at the first line already handed to the UI. Since new lines go to the
            // front, everything before it is unseen, and those lines are added newest first.
            for(int i = 0; i < logItems.Count; i++)
            {
                if(logItems[i].retrievedByUI)
                {
                    break;
                }

                newItems.Add(logItems[i]);
                logItems[i].retrievedByUI = true;
            }            
        }
    }
}
