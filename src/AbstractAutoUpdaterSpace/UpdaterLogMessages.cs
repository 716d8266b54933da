/*
 * Fixed log texts for the updater. FileExtractError is a prefix to which the entry name or
 * exception message is appended, and FailHashComp is logged after an MD5 mismatch.
 */
namespace Norvetor.PBox.AbstractAutoUpdaterSpace
{
    class UpdaterLogMessages
    {
        public const string AttemptInvoke = "Attempt to invoke virtual method 'void System.Windows.Forms.Control.Invoke(System.Delegate, System.Object[])' has suceeded. Last Event:";
        public const string CertNotValid = "Server security certificate not valid.";
        public const string FileExtractError= "File compression utility error:";
        public const string FailHashComp="Failed to compare file integrity with online source!";
    }
}
