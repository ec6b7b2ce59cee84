using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Report that is linked to a degree and records the meeting of coordinators in a degree.
    /// </summary>
    public class DegreeCoordinationMeeting : Report
    {
        /// <summary>
        /// Degree.
        /// </summary>
        public string DegreeId { get; set; }
        /// <summary>
        /// Unique identifier
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Constructor that creates a report with the assigned parameters.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="degreeId">Degree.</param>
        /// <param name="courseYear">Course year.</param>
        /// <param name="id">Unique identifier.</param>
        public DegreeCoordinationMeeting(string author, string degreeId, int courseYear, int id) :
            base(author, Type.DegreeCoordinationMeeting, courseYear)
        {
            this.DegreeId = degreeId;
            this.Id = id;
        }

        /// <summary>
        /// Constructor that creates a report from an XML node.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="xmlNode">XML node.</param>
        /// <param name="courseYear">Course year.</param>
        public DegreeCoordinationMeeting(string author, System.Xml.XmlNode xmlNode, int courseYear) :
            base(author, Type.DegreeCoordinationMeeting, courseYear)
        {
            ReportInfoFromXml(xmlNode);
        }

        public override void ReportInfoFromXml(System.Xml.XmlNode xmlNode)
        {
            // The null-conditional guard covers only this attribute; a null node still throws on
            // the Id lookup below.
            if (xmlNode?.Attributes?.GetNamedItem("Degree") != null)
                DegreeId = xmlNode.Attributes["Degree"].Value;

            int id;
            if (xmlNode.Attributes.GetNamedItem("Id") != null && int.TryParse(xmlNode.Attributes["Id"].Value, out id))
                Id = id;
        }

        public override string ReportInfoAsXml()
        {
            // Leading and trailing spaces let this fragment be placed inside an element tag.
            return " Degree=\"" + DegreeId + "\" " + "Id=\"" + Id.ToString() + "\" ";
        }

        public override string ReportId()
        {
            // Example: degree "X", id 3 gives "Meeting-X-3". Course meetings add a course number
            // between the two.
            return "Meeting-" + DegreeId + "-" + Id.ToString();
        }

        /// <summary>
        /// Finds all the meetings of a degree.
        /// </summary>
        /// <param name="reports">Reports to search in.</param>
        /// <param name="degreeId">Degree.</param>
        public static List<Report> FindAll(List<Report> reports, string degreeId)
        {
            List<Report> matchingReports = new List<Report>();

            foreach (Report report in reports)
            {
                DegreeCoordinationMeeting degreeCoordinationMeetingReport = report as DegreeCoordinationMeeting;
                if ((degreeCoordinationMeetingReport != null) && (degreeCoordinationMeetingReport.DegreeId == degreeId))
                    matchingReports.Add(degreeCoordinationMeetingReport);
            }

            return matchingReports;
        }

        public override bool MatchesSearchText(string text)
        {
            // An empty or null search text matches every degree meeting. Because && binds tighter
            // than ||, the name check applies only when the text is non-empty.
            if (string.IsNullOrEmpty(text) || CoordinationData.Instance.DegreeById.ContainsKey(DegreeId) &&
                CoordinationData.Instance.DegreeById[DegreeId].NameCas.ToLower().Contains(text.ToLower()))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the list of email of the attendants to the meeting.
        /// </summary>
        public List<string> Attendants()
        {
            List<string> attendants = new List<string>();

            // Every coordinated course of the degree contributes its lecturer, so one lecturer can
            // appear more than once.
            foreach (CoordinatedCourse course in CoordinationData.Instance.CoordinatedCourses.FindAll((CoordinatedCourse c) => { return c.DegreeId == DegreeId; }))
            {
                // Lecturers not found by email are skipped.
                if (CoordinationData.Instance.LecturerByEmail.ContainsKey(course.LecturerId))
                    attendants.Add(course.LecturerId);
            }

            return attendants;
        }
   }
}
