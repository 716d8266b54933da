/*
 * Holds one log message with its severity and flags for UI retrieval and replacement; text starts
 * empty.
 */
using System.Windows.Forms;

namespace Norvetor.PBox.LoggerSpace
{
    public class LogItem
    {
        public string logText;
        public LogSeverity severity;
        public bool retrievedByUI = false;
        public bool replaced = false;

        public LogItem()
        {
            logText = "";
        }
    }
}
