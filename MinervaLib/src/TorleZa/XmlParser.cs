/*
 * Turns the XML text of the web API's Reports and GradesRecords answers into Report and
 * GradesRecord objects. Both parsers load the text through LoadRoot, which gives null for text
 * that is not well-formed XML, so each of them then returns an empty list. Attributes are read
 * through Attribute, which gives null for a missing attribute. Numbers that are missing or don't
 * parse become 0 and don't reject the record.
 */
using System.Collections.Generic;
using System.Xml;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Reads the lists of reports and grades records that the web API answers.
    /// </summary>
    public static class XmlParser
    {
        /// <summary>
        /// Parses a Reports element; a report of an unknown type is skipped, and text that is not XML
        /// gives an empty list.
        /// </summary>
        public static List<Report> ParseReports(string xml)
        {
            List<Report> reports = new List<Report>();

            XmlElement root = LoadRoot(xml);
            if (root == null)
                return reports;

            // Only the root's direct Report children are read; the root element's own name is not
            // checked.
            foreach (XmlNode node in root.SelectNodes("Report"))
            {
                string author = Attribute(node, "Author");
                // A missing or non-numeric Year leaves year at 0, because TryParse sets its out
                // value to 0 on failure; the report is still built.
                int.TryParse(Attribute(node, "Year"), out int year);

                Report report;
                // A missing Type gives null, which matches no case and falls to default like an
                // unknown name, so that report is skipped before any of its data items are read.
                switch (Attribute(node, "Type"))
                {
                    case "SubjectReport":
                        report = new SubjectReport(author, node, year);
                        break;
                    case "CourseReport":
                        report = new CourseReport(author, node, year);
                        break;
                    case "DegreeReport":
                        report = new DegreeReport(author, node, year);
                        break;
                    case "CourseCoordinationMeeting":
                        report = new CourseCoordinationMeeting(author, node, year);
                        break;
                    case "DegreeCoordinationMeeting":
                        report = new DegreeCoordinationMeeting(author, node, year);
                        break;
                    default:
                        continue;
                }

                // Each DataItem child is stored in Data under its Name text. An item whose Name is
                // missing or empty is dropped, and a missing Value is stored as "".
                foreach (XmlNode dataItem in node.SelectNodes("DataItem"))
                {
                    string name = dataItem.SelectSingleNode("Name")?.InnerText;
                    if (!string.IsNullOrEmpty(name))
                        report.Data[name] = dataItem.SelectSingleNode("Value")?.InnerText ?? "";
                }

                reports.Add(report);
            }

            return reports;
        }

        /// <summary>
        /// Parses a GradesRecords element; text that is not XML gives an empty list.
        /// </summary>
        public static List<GradesRecord> ParseGradesRecords(string xml)
        {
            List<GradesRecord> gradesRecords = new List<GradesRecord>();

            XmlElement root = LoadRoot(xml);
            if (root == null)
                return gradesRecords;

            foreach (XmlNode node in root.SelectNodes("GradesRecord"))
            {
                // As in ParseReports, a count that is missing or unreadable becomes 0; for
                // example, Enrolled="abc" gives enrolled 0.
                int.TryParse(Attribute(node, "Year"), out int year);
                int.TryParse(Attribute(node, "Enrolled"), out int enrolled);
                int.TryParse(Attribute(node, "Presented"), out int presented);
                int.TryParse(Attribute(node, "Passed"), out int passed);

                // Subject and Degree are passed as read, so either may be null. A missing
                // DateModified reaches Dates.FromString as "".
                gradesRecords.Add(new GradesRecord(
                    new GradesRecord.GradesRecordId(Attribute(node, "Subject"), Attribute(node, "Degree"), year),
                    Utils.Dates.FromString(Attribute(node, "DateModified") ?? ""), enrolled, presented, passed));
            }

            return gradesRecords;
        }

        /// <summary>
        /// Returns the document element of the text, or null when loading throws an XmlException;
        /// no other exception is caught here.
        /// </summary>
        internal static XmlElement LoadRoot(string xml)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources that the text refers to, such as an
                // external DTD, are not fetched.
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                return doc.DocumentElement;
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gives null both when the node has no attribute collection and when the named attribute
        /// is absent, so callers never index a null.
        /// </summary>
        internal static string Attribute(XmlNode node, string name)
        {
            return node.Attributes?[name]?.Value;
        }
    }
}
