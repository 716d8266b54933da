/*
 * Property names for log change events, kept as compile-time constants.
 */
namespace Norvetor.PBox.LoggerSpace
{
    public static class LogChangeEventStrings
    {
        public const string Changed = "LogChanged";
        public const string Modified = "LogModified";
    }
}
