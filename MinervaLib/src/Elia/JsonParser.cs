/*
 * Extracts the translated_text field from a JSON response, turns closing div tags into newlines
 * and strips the remaining HTML tags. Any parse error or missing field is printed to the console
 * and yields null.
 */
using Newtonsoft.Json.Linq;
using System;
using MinervaLib.Utils;

namespace MinervaLib.Elia
{
    public static class JsonParser
    {
        public static string? ParseQueryResponse(string json)
        {
            try
            {
                dynamic? obj = JObject.Parse(json);

                string html = (string)obj.translated_text;
                return Html.RemoveHtmlTags(html.Replace("</div>", "\n"));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error parsing Elia's json response: " + ex.ToString());
            }
            return null;
        }
    }
}
