/*
 * Builds an identifier from label text by keeping only ASCII letters.
 */
using System.Text.RegularExpressions;

namespace MinervaLib.Utils
{
    public class UITests
    {
        public static string IdFromText(string labelText)
        {
            if (labelText == null)
                return null;
            // Null gives null, and "Save file (2)" gives "Savefile".
            Regex rgx = new Regex("[^a-zA-Z]");
            return rgx.Replace(labelText, "");
        }
    }
}
