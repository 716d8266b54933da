/*
 * Severity levels for log entries; Log_Debug is declared last, so its underlying value (4) is
 * above Log_Error's.
 */
namespace Norvetor.PBox.LoggerSpace
{
    public enum LogSeverity
    {
        Log_Info,
        Log_Notice,
        Log_Warning,
        Log_Error,
        Log_Debug,
    }
}
