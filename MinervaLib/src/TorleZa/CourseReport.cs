using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Report that is linked to a course.
    /// </summary>
    public class CourseReport : Report
    {
        /// <summary>
        /// Course.
        /// </summary>
        public int Course { get; set; }
        /// <summary>
        /// Degree.
        /// </summary>
        public string DegreeId { get; set; }

        /// <summary>
        /// Constructor that creates a report with the information from the specified variables. 
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="course">Course.</param>
        /// <param name="degreeId">Degree.</param>
        /// <param name="courseYear">Course year.</param>
        public CourseReport(string author, int course, string degreeId, int courseYear) :
            base(author, Type.CourseReport, courseYear)
        {
            this.Course = course;
            this.DegreeId = degreeId;
        }

        /// <summary>
        /// Constructor that creates a report from an XML node.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="xmlNode">XML node.</param>
        /// <param name="courseYear">Course year.</param>
        public CourseReport(string author, System.Xml.XmlNode xmlNode, int courseYear) : 
            base(author, Type.CourseReport, courseYear)
        {
            ReportInfoFromXml(xmlNode);
        }

        /// <summary>
        /// Attributes are optional; a missing or unparsable Course keeps the current value.
        /// </summary>
        public override void ReportInfoFromXml(System.Xml.XmlNode xmlNode)
        {
            int course;
            if (xmlNode.Attributes.GetNamedItem("Course") != null && int.TryParse(xmlNode.Attributes["Course"].Value, out course))
                Course = course;
            if (xmlNode.Attributes.GetNamedItem("Degree") != null)
                DegreeId = xmlNode.Attributes["Degree"].Value;
        }

        public override string ReportInfoAsXml()
        {
            // Leading and trailing spaces let this fragment be placed directly inside an element
            // tag.
            return " Course=\"" + Course.ToString() + "\" Degree=\"" + DegreeId + "\" ";
        }

        public override string ReportId()
        {
            // Example: degree "X", course 2 gives "X-2". Meeting ids carry a "Meeting-" prefix, so
            // the two do not collide.
            return DegreeId + "-" + Course.ToString();
        }

        /// <summary>
        /// Returns the first match only, or null when no report matches.
        /// </summary>
        public static CourseReport Find(List<Report> reports, string degreeId, int course)
        {
            foreach (Report report in reports)
            {
                if ((report is CourseReport) && ((report as CourseReport).Course == course)
                    && (report as CourseReport).DegreeId == degreeId)
                    return report as CourseReport;
            }

            return null;
        }

        public override bool MatchesSearchText(string text)
        {
            // Matches the exact course number or a case-insensitive part of the degree's Spanish
            // name.
            if (Course.ToString() == text)
                return true;

            if (CoordinationData.Instance.DegreeById.ContainsKey(DegreeId) &&
                CoordinationData.Instance.DegreeById[DegreeId].NameCas.ToLower().Contains(text.ToLower()))
                return true;

            return false;
        }
    }
}
