/*
 * Maps a group code to the Spanish name of a teaching language by the number in the code.
 */
using System;

namespace MinervaLib.Utils
{
    public class Languages
    {
        public const string CastellanoSp = "Castellano";
        public const string EuskaraSp = "Euskera";
        public const string EnglishSp = "Inglés";

        /// <summary>
        /// Only the text after the last '-' counts, and only its leading digits. "ABC-45B" gives
        /// 45, which is Euskera; 12 gives Castellano and 75 gives Inglés. With no leading digits
        /// the result is Castellano.
        /// </summary>
        public static string LangSpanishNameFromCode(string groupCode)
        {
            if (groupCode.Contains("-"))
                groupCode = groupCode.Substring(groupCode.LastIndexOf("-") + 1);
            int idx = 0;
            while (idx < groupCode.Length && char.IsDigit(groupCode[idx]))
                idx++;

            int groupNumber;
            if (int.TryParse(groupCode.Substring(0, idx), out groupNumber))
            {
                if (groupNumber < 31)
                    return CastellanoSp;
                if (groupNumber < 61)
                    return EuskaraSp;
                return EnglishSp;
            }
            return CastellanoSp;
        }
    }
}
