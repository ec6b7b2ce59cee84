/*
 * Helpers for comparing and tidying person names. Most comparisons split both names with
 * SplitNameParts and compare part i with part i, ignoring case. MatchAuthorNames instead uses its
 * own delimiters after ToAscii. Normalize and NormalizeCase share a case rule: mixed-case input
 * keeps its case, while all-upper or all-lower input is title-cased word by word. ToAscii maps a
 * few special characters to ASCII and can optionally strip accents.
 */
using MinervaLib.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace MinervaLib.Utils
{
    public class Names
    {
        /// <summary>
        /// Shared by IsNamePartDelimiter, SplitNameParts and both case-normalizing methods.
        /// </summary>
        private static char[] _namePartDelimiters = new char[] { ',', '.', ':', ';', ' ', '*', '-', '(', ')', '/', '&' };

        /// <summary>
        /// The code of Greek capital alpha and of 'A'; ToAscii uses them to map 20 Greek code
        /// points onward from alpha to 'A'..'T' by position.
        /// </summary>
        private const int greekCharsAsciiOffset = 913;
        private const int capitalLettersAsciiOffset = 65;

        public static bool IsNamePartDelimiter (char c)
        {
            foreach(char delim in _namePartDelimiters)
            {
                if (delim == c)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits names into parts
        /// </summary>
        public static string[] SplitNameParts(string name)
        {
            // RemoveEmptyEntries drops the empty parts between adjacent delimiters, e.g.
            // "Pérez-Gil, J." gives "Pérez", "Gil", "J".
            return name.Split(_namePartDelimiters, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// From names as 'Jose Maria' and 'Jose Manuel' returns 'JM'
        /// </summary>
        public static string NameInitials(string name)
        {
            if (name == null)
                return null;
            if (name == "")
                return null;
            // Only parts longer than three characters count, so "Jose Maria de la Cruz" gives
            // "JMC". Case is kept, and a name with only short parts gives "".
            string[] nameParts = SplitNameParts(name);
            var initials = "";
            foreach (string part in nameParts)
            {
                if (part.Length > 3)
                    initials += part[0];
            }
            return initials;
        }

        /// <summary>
        /// Checks if firstname (and lastname) initials are equal 
        /// </summary>
        public static bool AllInitials(string name1, string name2)
        {
            bool sameInitials = true;
            if (name1 == null || name2 == null)
                return false;
            string[] nameParts1 = SplitNameParts(name1);
            string[] nameParts2 = SplitNameParts(name2);
            // With equal part counts, each pair of parts must share its first letter ignoring
            // case, e.g. "Jose Maria" and "juan manuel" give true.
            if (nameParts1.Length == nameParts2.Length)
            {
                for (int i = 0; i < nameParts1.Length && (sameInitials != false); i++)
                {
                    if (char.ToLower(nameParts1[i][0]) != char.ToLower(nameParts2[i][0]))
                        sameInitials = false;
                }
            }
            return sameInitials;
        }


        /// <summary>
        /// Keeps the first three letters and a dot of each space-separated word longer than three characters
        /// </summary>
        public static string ShortenedName(string name)
        {
            if (name == null)
                return null;
            string norm = Normalize(name);
            // Normalize runs first, so all-upper input is title-cased; "UNIVERSIDAD DEL PAÍS
            // VASCO" gives "Uni.Paí.Vas.". Pieces are joined with no space, and null is returned
            // when no word is longer than three characters.
            string[] nameParts = norm.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            string shortName = null;
            foreach (string part in nameParts)
            {
                if (part.Length > 3)
                    shortName += part.Substring(0, 3) + ".";
            }
            return shortName;
        }

        public static string RemoveTextInParenthesis(string name)
        {
            if (name == null)
                return null;
            // Cuts at the first '(' even when no ')' follows, e.g. "Smith (ed.)" gives "Smith".
            int ipos = name.IndexOf('(');
            if (ipos >= 0)
                return name.Substring(0, ipos).TrimEnd(' ');
            else
                return name;
        }

        public static bool ExistingNameParts(string name1, string name2)
        {
            bool nameMatch = true;
            if (name1 == null || name2 == null)
                return false;
            string[] nameParts1 = SplitNameParts(name1);
            string[] nameParts2 = SplitNameParts(name2);
            // When name1 has at least as many parts, name2's parts must equal name1's leading
            // parts ignoring case, e.g. "Ana Ruiz Gil" and "ana ruiz" give true.
            if (nameParts1.Length >= nameParts2.Length)
            {
                for (int i = 0; i < nameParts2.Length && (nameMatch != false); i++)
                {
                    if (nameParts1[i].ToLower() != nameParts2[i].ToLower())
                        nameMatch = false;
                }
            }
            return nameMatch;
        }


        /// <summary>
        /// Checks if all names are equal (full words) or only initials (initials between dots allowed).
        /// </summary>
        public static bool AllWordsOrInitials(string name1, string name2)
        {
            bool nameMatch = true;
            if (name1 == null || name2 == null)
                return false;
            string[] nameParts1 = SplitNameParts(name1);
            string[] nameParts2 = SplitNameParts(name2);
            if (nameParts1.Length == nameParts2.Length)
            {
                for (int i = 0; i < nameParts1.Length && (nameMatch != false); i++)
                {
                    // A one-letter part, such as "J" from "J.", matches any part with the same
                    // first letter. Longer parts must match whole, so "J. Smith" and "John Smith"
                    // match.
                    if (nameParts1[i].Length == 1 || nameParts2[i].Length == 1)
                    {
                        if (char.ToLower(nameParts1[i][0]) != char.ToLower(nameParts2[i][0]))
                            nameMatch = false;
                    }
                    else if (nameParts1[i].Length != nameParts2[i].Length || nameParts1[i].ToLower() != nameParts2[i].ToLower())
                        nameMatch = false;
                }
            }
            else
            {
                nameMatch = false;
            }

            return nameMatch;
        }

        public static string ToAscii(string name, bool removeDiacritics = false)
        {
            if (name == null || name.Trim(' ') == "")
                return null;
            string normName = name;
            // Each replacement swaps one character for one, so indexes into the original name stay
            // aligned with normName. Blank input (null or only spaces) has already returned null
            // above.
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == 8217)
                    normName = normName.Substring(0, i) + "'" + normName.Substring(i + 1);
                else if (name[i] == 5667)
                    normName = normName.Substring(0, i) + "-" + normName.Substring(i + 1);
                else if (name[i] == 7363)
                    normName = normName.Substring(0, i) + "-" + normName.Substring(i + 1);
                else if (name[i] == 65533)
                    normName = normName.Substring(0, i) + "?" + normName.Substring(i + 1);
                else if (name[i] >= greekCharsAsciiOffset && name[i] - greekCharsAsciiOffset < 20)
                {
                    char upperCharConst = (char)(name[i] - greekCharsAsciiOffset + capitalLettersAsciiOffset);
                    normName = normName.Substring(0, i) + upperCharConst + normName.Substring(i + 1);
                }
            }

            if (!removeDiacritics)
                return normName;

            // FormD splits an accented letter into its base letter plus combining marks. The marks
            // are dropped and FormC recombines what is left, so "José" gives "Jose" and "ñ" gives
            // "n".
            string normalizedString = normName.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();

            foreach (char c in normalizedString)
            {
                UnicodeCategory unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(c);
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Moves to lower case, removes all except letters (plain or with acute accent) and numbers
        /// </summary>
        public static string LettersOnly(string input)
        {
            // "Peña-Ruiz 2" gives "pearuiz2", since ñ, '-' and the space are removed. Null or
            // empty input is returned as given.
            return string.IsNullOrEmpty(input) ? input : Regex.Replace(input, "[^a-zA-ZáéíóúÁÉÍÓÚ0-9]", "").ToLower();
        }

        public static bool ValidateNameForSearch(string name)
        {
            if (name == null)
                return false;
            // A valid name has at least three characters, only ASCII letters, '-' and '*', e.g.
            // "an*"; "Ana María" fails on the space and the í.
            if (name == "" || name == "*")
                return false;
            if (name.Length < 3)
                return false;
            foreach (char c in name)
            {
                if (!((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || c == '-' || c == '*'))
                    return false;
            }
            return true;
        }


        /// <summary>
        /// Only ASCII letters count, so accented letters are neither upper nor lower case for these
        /// checks.
        /// </summary>
        public static bool IsLowerCase(char c)
        {
            if (c >= 'a' && c <= 'z')
                return true;
            return false;
        }

        public static bool IsUpperCase(char c)
        {
            if (c >= 'A' && c <= 'Z')
                return true;
            return false;
        }

        /// <summary>
        /// True for any string with no ASCII lower-case letter, including "" or "123", so both
        /// IsAll checks can hold at once.
        /// </summary>
        public static bool IsAllUpperCase(string name)
        {
            foreach (char c in name)
            {
                if (IsLowerCase(c))
                    return false;
            }
            return true;
        }

        public static bool IsAllLowerCase(string name)
        {
            foreach (char c in name)
            {
                if (IsUpperCase(c))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// e.g. "JUAN CASTRO SERRANO" to "Juan Castro Serrano" while "Juan CASTRO Serrano" remains unchanged
        /// </summary>
        public static string NormalizeCase(string name, List<char> delimitersIgnored = null)
        {
            if (name == null)
                return null;
            // Supplying delimitersIgnored always recases, even mixed-case input.
            bool keepCase = (delimitersIgnored == null) && (!IsAllUpperCase(name)) && (!IsAllLowerCase(name));
            string s = null;
            bool firstLetterInWord = true;
            foreach (char c in name)
            {
                if (keepCase)
                    s += c.ToString();
                else if (firstLetterInWord)
                    s += Char.ToUpper(c);
                else
                    s += Char.ToLower(c);

                // Characters in delimitersIgnored do not start a new word; with '-' ignored,
                // "ANA-MARIA" gives "Ana-maria" instead of "Ana-Maria". Empty input leaves s null
                // and returns null.
                if (delimitersIgnored == null || !delimitersIgnored.Contains(c))
                {
                    if (IsNamePartDelimiter(c))
                    {
                        firstLetterInWord = true;
                        continue;
                    }
                }

                firstLetterInWord = false;
            }
            return s;
        }

        public static string Normalize(string name)
        {
            if (name == null || name == "")
                return name;
            string s = null;
            name = name?.Trim(' ');

            // Drops hexadecimal character references of one to three word characters, e.g.
            // "&#xE9;", then collapses runs of spaces into one.
            name = System.Text.RegularExpressions.Regex.Replace(name, @"&#x[\w]{1,3};", "");
            while (name.Contains("  "))
                name = name.Replace("  " , " ");

            bool firstLetterInWord = true;
            // É is not ASCII lower case, so "JUAN PÉREZ" counts as all upper and becomes "Juan
            // Pérez".
            bool keepCase = (!IsAllUpperCase(name)) && (!IsAllLowerCase(name));
            foreach (char c in name)
            {
                if (keepCase)
                    s += c.ToString();
                else if (firstLetterInWord)
                    s += Char.ToUpper(c);
                else
                    s += Char.ToLower(c);
                firstLetterInWord = IsNamePartDelimiter(c);
            }
            if (!String.IsNullOrEmpty(s))
                s = System.Text.RegularExpressions.Regex.Replace(s, "<[^>]+>", "");
            return s;
        }

        public static string NormalizeAuthorName(string name, string surname)
        {
            // Accents are kept, since removeDiacritics is left false.
            return ToAscii(name + " " + surname);
        }

        /// <summary>
        /// Compare each part of the names, e.g. 'Pepa Serrano-Campos' and 'Pepa Serrano' give a match
        /// </summary>
        public static bool MatchAuthorNames(string name1, string name2)
        {
            // A smaller delimiter set than SplitNameParts uses, with no brackets, slashes or '&'.
            var delimiters = new char[] { ',', ' ', '.', '-', '*' };
            // ToAscii returns null for blank input, which then has no parts.
            name1 = ToAscii(name1) ?? "";
            name2 = ToAscii(name2) ?? "";
            string[] nameParts1 = name1.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            string[] nameParts2 = name2.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

            // Only the leading parts up to the shorter count are compared, and each name needs at
            // least two. "Pepa Serrano-Campos" and "P. Serrano" give true: "p" is an initial
            // matching "pepa", and both names share "serrano".
            int min = Math.Min(nameParts1.Length, nameParts2.Length);
            if (min < 2)
                return false;
            for (int i = 0; i < min; i++)
            {
                string part1 = nameParts1[i].ToLower();
                string part2 = nameParts2[i].ToLower();

                if (part1.Length > 1 && part2.Length > 1)
                {
                    if (part1 != part2)
                        return false;
                }
                else
                {
                    if (part1.Length == 1 && part2.Length > 1 && part1[0] != part2[0])
                        return false;
                    if (part2.Length == 1 && part1.Length > 1 && part1[0] != part2[0])
                        return false;

                    // Both initials, accept like 'A.J.' and 'AJ.'
                }
            }

            return true;
        }
    }
}
