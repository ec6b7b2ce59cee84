/*
 * Turns a string dictionary into an XML text and back, and saves or loads that text from a file.
 * Save writes the output of ToXml. Load reads a file and hands its text to LoadXml. Errors are
 * printed to the console and make the loaders return null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;
using System.IO;

namespace MinervaLib.Utils
{
    /// <summary>
    /// Loads and saves data indexed by key as an XML document with a Data root
    /// holding DataItem elements, each with a Name and a Value
    /// </summary>
    public class KeyValueData
    {
        /// <summary>
        /// ToXml writes the root and item tags literally and uses only the Name and Value
        /// constants; LoadXml uses the item, Name and Value constants.
        /// </summary>
        private const string XmlRootNodeTag = "Data";
        private const string XmlDataItemTag = "DataItem";
        private const string XmlDataItemNameTag = "Name";
        private const string XmlDataItemValueTag = "Value";

        /// <summary>
        /// Items appear in the dictionary's enumeration order; an empty dictionary gives the
        /// declaration followed by "&lt;Data&gt;&lt;/Data&gt;".
        /// </summary>
        public static string ToXml(Dictionary<string, string> data)
        {
            string xml = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";
            xml += "<Data>";
            foreach (string dataKey in data.Keys)
            {
                // HtmlEncode escapes characters such as < and & so that keys and values cannot
                // break the markup; InnerText decodes them again when loading.
                string encodedKey = WebUtility.HtmlEncode(dataKey);

                string encodedValue = WebUtility.HtmlEncode(data[dataKey]);

                xml += "<DataItem>";
                xml += string.Format("<{0}>{1}</{0}>", XmlDataItemNameTag, encodedKey);
                xml += string.Format("<{0}>{1}</{0}>", XmlDataItemValueTag, encodedValue);
                xml += "</DataItem>";
            }
            xml += "</Data>";

            return xml;
        }

        public static void Save(string filename, Dictionary<string, string> data)
        {
            try
            {
                // File.CreateText overwrites any existing file and writes UTF-8.
                using (TextWriter tw = File.CreateText(filename))
                {
                    tw.Write(ToXml(data));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        public static Dictionary<string, string> LoadXml(string xml)
        {
            try
            {
                var data = new Dictionary<string, string>();
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources that the document references are not
                // fetched.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                // The relative path "DataItem" matches only direct children of the root, whatever
                // the root is named.
                XmlNodeList nodes = doc.DocumentElement?.SelectNodes(XmlDataItemTag);
                if (nodes != null)
                {
                    foreach (XmlNode xmlNode in nodes)
                    {
                        var name = xmlNode.SelectSingleNode("./" + XmlDataItemNameTag)?.InnerText;
                        var value = xmlNode.SelectSingleNode("./" + XmlDataItemValueTag)?.InnerText;
                        // Items with a missing or empty name or value are skipped. For a repeated
                        // name, the later item wins.
                        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                        {
                            data[name] = value;
                        }
                    }
                }
                return data;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }

        /// <summary>
        /// Returns null both for a missing file and for a read or parse failure.
        /// </summary>
        public static Dictionary<string, string> Load(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    string xml = File.ReadAllText(filename);
                    return LoadXml(xml);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return null;
        }
    }
}
