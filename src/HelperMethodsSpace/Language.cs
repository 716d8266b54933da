/*
 * Keeps the texts as readonly fields on one shared instance, CurrentLanguage. Besides messages,
 * some fields hold other values, such as a zip file name.
 */
namespace Norvetor.PBox.HelperMethodsSpace
{
    /// <summary>
    /// The texts of the language in use.
    /// </summary>
    public class Language
    {
        public static readonly Language CurrentLanguage = new Language();

        public readonly string Sentence68 = "Could not check for a program update.";
        public readonly string Sentence84 = "APP_DOWNLOAD_KEY";
        public readonly string Sentence87 = "Could not compare the program version with the update site.";
        public readonly string Sentence88 = "Could not start the program update: ";
        public readonly string Sentence123 = "PBoxUpdate.zip";
    }
}
