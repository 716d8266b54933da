/*
 * Checks Logger both through the main window's listBoxLog and through GetLogItem, where index 0 is
 * the newest entry. Messages written through ProxyClass.GetLogger() appear in the list later, so
 * the list is polled on the UI thread. The auto-save test points AppProperties.LogSavePath at a
 * fresh temp folder, turns on checkBoxAutoSaveLog and measures the process's CPU time while saving
 * cannot succeed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Norvetor.PBox.LoggerSpace;
using Xunit;

namespace Norvetor.PBox.Tests
{
    public class LogTests
    {
        private readonly ListBox log = UI.Control<ListBox>("listBoxLog");

        [Fact]
        public void Messages_ShowInLogList_NewestFirst()
        {
            ProxyClass.GetLogger().LogMessage("older message");
            ProxyClass.GetLogger().LogMessage("newer message", LogSeverity.Log_Debug);

            // The count guard makes sure Items[1], read next, is present once the wait succeeds.
            Assert.True(UI.WaitFor(() => UI.Get(() => log.Items.Count > 1 && ((string)log.Items[0]).EndsWith("[DEBUG] newer message"))));
            Assert.EndsWith(" older message", UI.Get(() => (string)log.Items[1]));
        }

        [Fact]
        public void ModifyLastLogLine_AppendsOrReplacesAfterLastColon()
        {
            Logger logger = ProxyClass.GetLogger();
            logger.LogMessage("Flashing: started");
            logger.LogMessage("other line");

            // The newest line starting "Flashing" is index 1, because "other line" came after it.
            // Append turns "Flashing: started" into "Flashing: started 50%", and Replace swaps
            // everything after the last colon, giving "Flashing: done".
            logger.ModifyLastLogLine("Flashing", "50%", AppendLineMode.Append_Line);
            Assert.EndsWith(" Flashing: started 50%", logger.GetLogItem(1).logText);
            logger.ModifyLastLogLine("Flashing", "done", AppendLineMode.Replace_Line);
            Assert.EndsWith(" Flashing: done", logger.GetLogItem(1).logText);
            Assert.EndsWith(" other line", logger.GetLogItem(0).logText);
        }

        [Fact]
        public void AutoSave_WritesWholeLogToMarulaLog_AndRetriesEachSecondWhenItCannot()
        {
            // A new folder name per run keeps an older marula.log from satisfying the wait.
            string documents = Path.Combine(Path.GetTempPath(), "pbox-documents-" + Guid.NewGuid().ToString("N"));
            AppProperties.LogSavePath = Path.Combine(documents, "PBox");
            var autoSave = UI.Control<CheckBox>("checkBoxAutoSaveLog");
            UI.Get(() => autoSave.Checked = true);
            try
            {
                ProxyClass.GetLogger().LogMessage("saved message");
                string file = Path.Combine(AppProperties.LogSavePath, "marula.log");
                Assert.True(UI.WaitFor(() => File.Exists(file) && File.ReadAllText(file).Contains(" saved message"), 5));

                // A folder in the file's place keeps it from being opened for writing.
                File.Delete(file);
                // A directory now sits at the file's exact path.
                Directory.CreateDirectory(file);
                // Saving stops; the saver then waits a second between tries, so it takes little time.
                TimeSpan used = Process.GetCurrentProcess().TotalProcessorTime;
                Thread.Sleep(3000);
                // The three seconds may use at most one second of CPU, which a saver retrying
                // without pause would exceed.
                Assert.InRange(Process.GetCurrentProcess().TotalProcessorTime - used, TimeSpan.Zero, TimeSpan.FromSeconds(1));
            }
            finally
            {
                // Auto-save is turned off so later tests don't keep writing into the temp folder.
                UI.Get(() => autoSave.Checked = false);
            }
        }
    }
}
