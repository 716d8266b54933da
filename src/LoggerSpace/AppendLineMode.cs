/*
 * Line modes; Append_Line, the first member, is the default value.
 */
namespace Norvetor.PBox.LoggerSpace
{
    public enum AppendLineMode
    {
        Append_Line,
        Replace_Line,
    }
}
