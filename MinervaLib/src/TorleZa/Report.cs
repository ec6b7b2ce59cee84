using System.Collections.Generic;
using System.Net;
using System.Xml;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A report written by a lecturer for a course year: the report's own identification (its info
    /// attributes) plus the values entered by the author, keyed by name.
    /// </summary>
    public abstract class Report
    {
        public enum Type
        {
            SubjectReport,
            CourseReport,
            DegreeReport,
            CourseCoordinationMeeting,
            DegreeCoordinationMeeting,
        }

        /// <summary>
        /// Values of a report keyed by name; a name the report does not hold reads as null.
        /// </summary>
        public class DataItems : Dictionary<string, string>
        {
            public new string this[string key]
            {
                get { return TryGetValue(key, out string value) ? value : null; }
                set { base[key] = value; }
            }
        }

        /// <summary>
        /// E-mail of the lecturer who wrote the report.
        /// </summary>
        public string Author { get; private set; }

        public int CourseYear { get; private set; }

        public Type ReportType { get; private set; }

        public DataItems Data { get; } = new DataItems();

        protected Report(string author, Type type, int courseYear)
        {
            Author = author;
            ReportType = type;
            CourseYear = courseYear;
        }

        public static string TypeAsString(Type type)
        {
            return type.ToString();
        }

        /// <summary>
        /// Reads the attributes that identify the report (degree, course, subject...).
        /// </summary>
        public abstract void ReportInfoFromXml(XmlNode xmlNode);

        /// <summary>
        /// The attributes that identify the report, as a fragment to place inside the Report tag.
        /// </summary>
        public abstract string ReportInfoAsXml();

        public abstract string ReportId();

        public abstract bool MatchesSearchText(string text);

        /// <summary>
        /// The report as a Report element; names and values are HTML-encoded as KeyValueData does.
        /// </summary>
        public string ToXml()
        {
            string xml = string.Format("<Report Type=\"{0}\" Author=\"{1}\" Year=\"{2}\" {3}>",
                TypeAsString(ReportType), WebUtility.HtmlEncode(Author), CourseYear, ReportInfoAsXml());
            foreach (string key in Data.Keys)
            {
                xml += "<DataItem>";
                xml += "<Name>" + WebUtility.HtmlEncode(key) + "</Name>";
                xml += "<Value>" + WebUtility.HtmlEncode(Data[key]) + "</Value>";
                xml += "</DataItem>";
            }
            xml += "</Report>";

            return xml;
        }
    }
}
