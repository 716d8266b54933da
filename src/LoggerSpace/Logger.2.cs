namespace Norvetor.PBox.LoggerSpace
{
    public static class LogChangeEventStrings
    {
        public const string Changed = "LogChanged";
        public const string Modified = "LogModified";
    }

    /// <summary>
    /// Members carry implicit values from zero upward, so reordering them changes any stored or
    /// compared numbers.
    /// </summary>
    public enum LogSeverity
    {
        Log_Info,
        Log_Notice,
        Log_Warning,
        Log_Error,
        Log_Debug,
    }

    public enum AppendLineMode
    {
        Append_Line,
        Replace_Line,
    }
}
