/*
 * String helpers that each work alone, with no shared state. They remove XML elements, normalize
 * XML entity text, count leading spaces, replace repeatedly, truncate, filter lines and join lists
 * with a delimiter.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace MinervaLib.Utils
{
    public class Strings
    {
        public static string RemoveXmlTags(string xml, string tag)
        {
            // The non-greedy ".*?" ends each match at the nearest closing tag, and '.' does not
            // cross newlines. So "<a>x</a>y<a>z</a>" with tag "a" gives "y". The tag is inserted
            // into the pattern as regex text.
            var pattern = "<" + tag + ">.*?</" + tag + ">";
            return Regex.Replace(xml, pattern, "");
        }

        public static string DecodeXmlString(string xml)
        {
            // The five XML entities are escaped a second time so that HtmlDecode turns them back
            // into themselves, e.g. "&lt;" becomes "&amp;lt;" and decodes to "&lt;".
            var decodedStr = xml
                .Replace("&amp;", "&amp;amp;")
                .Replace("&gt;", "&amp;gt;")
                .Replace("&lt;", "&amp;lt;")
                .Replace("&quot;", "&amp;quot;")
                .Replace("&apos;", "&amp;apos;");

            // Decodes every other HTML entity and numeric reference, e.g. "&eacute;" becomes "é"
            // and "&#38;" becomes a bare "&".
            decodedStr = WebUtility.HtmlDecode(decodedStr);

            var pattern = @"&(?!amp;|quot;|apos;|lt;|gt;)";
            // Any '&' left that does not start one of the five XML entities is escaped to "&amp;".
            decodedStr = Regex.Replace(decodedStr, pattern, "&amp;");

            return decodedStr;
        }

        public static int NumSpacesFromBeginning(string line)
        {
            int numSpaces = 0;
            // Only ' ' is counted; a tab stops the count, and an empty line gives 0.
            for (int i = 0; i < line.Length && line[i] == ' '; i++)
                numSpaces++;
            return numSpaces;
        }

        /// <summary>
        /// Replaces until no occurrence is left, e.g. "a___b" replacing "__" by "_" gives "a_b"
        /// </summary>
        public static string ReplaceRecursive(string line, string replace, string by)
        {
            var str = line;
            // Takes two passes for "a___b": the first gives "a__b", the second "a_b". replace must
            // be non-empty, and by must not contain it, or the loop does not end.
            while (str.IndexOf(replace) >= 0)
                str = str.Replace(replace, by);
            return str;
        }

        /// <summary>
        /// Takes only the first maxNumChars characters
        /// </summary>
        public static string LimitLength(string input, int maxNumChars)
        {
            if (input == null)
                return null;
            // maxNumChars must not be negative, or Substring throws.
            if (input.Length > maxNumChars)
                return input.Substring(0, maxNumChars);
            return input;
        }

        /// <summary>
        /// Returns the non-empty lines that contain none of the forbidden words
        /// </summary>
        public static List<string> FilterLines(string[] inputTextLines, List<string> forbiddenWords)
        {
            var cleanLines = new List<string>();
            foreach (string line in inputTextLines)
            {
                if (line != "")
                {
                    bool containsForbiddenWord = false;
                    for (int i = 0; containsForbiddenWord == false && i < forbiddenWords.Count; i++)
                    {
                        // The match is case-sensitive, and an empty forbidden word matches every
                        // line. Lines of only spaces are kept, since only "" is skipped.
                        if (line.Contains(forbiddenWords[i]))
                            containsForbiddenWord = true;
                    }
                    if (!containsForbiddenWord)
                        cleanLines.Add(line);
                }
            }
            return cleanLines;
        }

        /// <summary>
        /// Comma or any other char
        /// </summary>
        public static string AsCommaSeparatedValues<T>(List<T> values, char delimiter = ',')
        {
            string valuesString = "";
            if (values == null || values.Count == 0)
                return valuesString;
            foreach (T val in values)
            {
                // Null values are skipped, e.g. 1, null, 3 give "1,3".
                if (val != null)
                    valuesString += val.ToString() + delimiter;
            }
            return valuesString?.TrimEnd(delimiter);
        }

        /// <summary>
        /// Comma or any string
        /// </summary>
        public static string AsCommaSeparatedValues<T>(List<T> values, string delimiter)
        {
            string valuesString = "";
            if (values == null || values.Count == 0)
                return valuesString;
            foreach (T val in values)
            {
                // Exactly one trailing delimiter is cut by length, e.g. 1 and 2 with ", " give "1,
                // 2".
                if (val != null)
                    valuesString += val.ToString() + delimiter;
            }
            // Every value null leaves the string empty, with no delimiter to remove.
            return valuesString == "" ? valuesString : valuesString.Substring(0, valuesString.Length - delimiter.Length);
        }

        public static string ListAsString(List<string> values, string delimiter = ",")
        {
            string valuesString = null;
            // A null or empty list gives null here, where the AsCommaSeparatedValues overloads
            // give "".
            if (values == null || values.Count == 0)
                return valuesString;
            foreach (string val in values)
            {
                // Null items add nothing but still get a delimiter, e.g. "a", null, "b" give
                // "a,,b".
                valuesString += val + delimiter;
            }
            if (valuesString.EndsWith(delimiter))
                return valuesString.Substring(0, valuesString.LastIndexOf(delimiter));
            return valuesString;
        }


    }
}
