/*
 * Builds the update list address from the product name, starting four characters past its first
 * dot.
 */
using System.Windows.Forms;

namespace Norvetor.PBox.AbstractAutoUpdaterSpace
{
    class AbstractUpdaterProperties
    {
        public static readonly string UpdateSourceHTTPS =
      @"https://"
      + Application.ProductName.Substring(Application.ProductName.IndexOf(".") + 4) + @"/Update/version.txt";
    }
}
