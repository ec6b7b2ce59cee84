/*
 * Writes a string dictionary as {key="value",...} text and reads it back. ParseItemsProperties
 * cuts a string holding several such items into pieces that ParseItem turns into dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace MinervaLib.Utils
{
    public static class MicroJson
    {
        /// <summary>
        /// Keys and values are inserted as they are, e.g. a→1, b→x gives {a="1",b="x"}; an empty
        /// dictionary gives "{}".
        /// </summary>
        public static string ToMicroJson(Dictionary<string, string> dictionary)
        {
            string itemMicroJson = "{";
            foreach (string key in dictionary.Keys)
            {
                itemMicroJson += key;
                itemMicroJson += "=\"";
                itemMicroJson += dictionary[key];
                itemMicroJson += "\",";
            }
            itemMicroJson = itemMicroJson.TrimEnd(',') + "}";
            return itemMicroJson;
        }

        public static Dictionary<string, string> ParseItem(string itemMicroJson)
        {
            var data = new Dictionary<string, string>();
            string propertiesString = itemMicroJson.Trim(new char[] { '{', '}' });
            // A key is any run of characters other than '=' and ','. A value must be non-empty and
            // contain no quote, so k="" is never matched. A repeated key keeps its last value.
            string pattern = "([^=,]+)=\"([^\"]+)\"";
            foreach (Match m in Regex.Matches(propertiesString, pattern))
            {
                // Trimming removes the space after a comma, e.g. ` b="x"` gives key "b".
                string key = m.Groups[1].Value.Trim(' ');
                string value = m.Groups[2].Value.Trim(' ');

                data[key] = value;
            }
            return data;
        }


        /// <summary>
        /// Split string with any number of items encoded as MicroJSON into several strings
        /// </summary>
        public static List<string> ParseItemsProperties(string microJson)
        {
            var itemsProperties = new List<string>();
            int beginIdx = microJson.IndexOf('{');
            if (beginIdx < 0)
                return itemsProperties;
            // Each piece runs from a '{' to the first '}' after it, braces included, so
            // "{a=\"1\"}x{b=\"2\"}" gives two pieces and the "x" is dropped. A final '{' with no
            // '}' after it ends the loop.
            int endIdx = microJson.IndexOf('}', beginIdx + 1);
            if (endIdx < 0)
                return itemsProperties;
            while (beginIdx >= 0 && endIdx >= 0)
            {
                var itemProps = microJson.Substring(beginIdx, endIdx - beginIdx + 1);
                itemsProperties.Add(itemProps);
                beginIdx = microJson.IndexOf('{', endIdx + 1);
                if (beginIdx >= 0)
                    endIdx = microJson.IndexOf('}', beginIdx + 1);
            }

            return itemsProperties;
        }
    }
}
