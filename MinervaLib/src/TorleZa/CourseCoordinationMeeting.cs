using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// A class that represents the meeting of the subject coordinators in a course
    /// </summary>
    public class CourseCoordinationMeeting : Report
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
        /// Unique identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Constructor that creates a report with the assigned parameters.
        /// </summary>
        /// <param name="author">author of the report.</param>
        /// <param name="course">course.</param>
        /// <param name="degreeId">Degree.</param>
        /// <param name="courseYear">Course year.</param>
        /// <param name="id">unique identifier.</param>
        public CourseCoordinationMeeting(string author, int course, string degreeId, int courseYear, int id) :
            base(author, Type.CourseCoordinationMeeting, courseYear)
        {
            this.Course = course;
            this.DegreeId = degreeId;
            this.Id = id;
        }

        /// <summary>
        /// Constructor that creates a report from an XML node.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="xmlNode">XML node.</param>
        /// <param name="courseYear">Course year.</param>
        public CourseCoordinationMeeting(string author, System.Xml.XmlNode xmlNode, int courseYear) :
            base(author, Type.CourseCoordinationMeeting, courseYear)
        {
            ReportInfoFromXml(xmlNode);
        }

        /// <summary>
        /// Each attribute is optional; a missing or non-integer value leaves the current property
        /// value untouched, so the constructor defaults stay (0 for Course and Id, null for
        /// DegreeId).
        /// </summary>
        public override void ReportInfoFromXml(System.Xml.XmlNode xmlNode)
        {
            int course;
            if (xmlNode.Attributes.GetNamedItem("Course") != null && int.TryParse(xmlNode.Attributes["Course"].Value, out course))
                Course = course;
            if (xmlNode.Attributes.GetNamedItem("Degree") != null)
                DegreeId = xmlNode.Attributes["Degree"].Value;
            int id;
            if (xmlNode.Attributes.GetNamedItem("Id") != null && int.TryParse(xmlNode.Attributes["Id"].Value, out id))
                Id = id;
        }

        public override string ReportInfoAsXml()
        {
            // Returns an attribute fragment with leading and trailing spaces so it can be spliced
            // into an element tag. DegreeId is inserted without escaping.
            return " Course=\"" + Course.ToString() + "\" Degree=\"" + DegreeId + "\" " + "Id=\"" + Id.ToString() + "\" ";
        }

        public override string ReportId()
        {
            // The "Meeting-" prefix and the trailing Id keep this apart from a CourseReport id for
            // the same degree and course. Example: degree "X", course 2, id 5 gives
            // "Meeting-X-2-5".
            return "Meeting-" + DegreeId + "-" + Course.ToString() + "-" + Id.ToString();
        }

        /// <summary>
        /// Finds all the meetings of a course.
        /// </summary>
        /// <param name="reports">The list of reports to search in.</param>
        /// <param name="degreeId">The degree.</param>
        /// <param name="course">The course.</param>
        public static List<Report> FindAll(List<Report> reports, string degreeId, int course)
        {
            List<Report> matchingReports = new List<Report>();

            foreach (Report report in reports)
            {
                CourseCoordinationMeeting courseCoordinationMeetingReport = report as CourseCoordinationMeeting;
                if ((courseCoordinationMeetingReport != null) && (courseCoordinationMeetingReport.Course == course)
                    && (courseCoordinationMeetingReport.DegreeId == degreeId))
                    matchingReports.Add(courseCoordinationMeetingReport);
            }

            return matchingReports;
        }

        public override bool MatchesSearchText(string text)
        {
            // Matches the course number exactly, or any case-insensitive part of the degree's
            // Spanish name; an unknown degree can match only by course.
            if (Course.ToString() == text)
                return true;

            if (CoordinationData.Instance.DegreeById.ContainsKey(DegreeId) &&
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

            // May be null when the degree belongs to no group; then no coordinated subject matches
            // and the list stays empty.
            string degreeGroupId = CoordinationData.Instance.DegreeGroupIdFromDegree(DegreeId);

            // A missing course gives an empty loop through the ?? fallback, not an exception.
            foreach (Subject subject in CoordinationData.Instance.CoordinatedCourses.Find(
                (CoordinatedCourse c) => { return ((c.DegreeId == DegreeId) && (c.Course == Course)); })?.Subjects
                ?? new List<Subject>())
            {
                CoordinatedSubject coordSubject = CoordinationData.Instance.CoordinatedSubjects.Find(
                    (CoordinatedSubject s) =>
                    {
                        return ((s.SubjectId == subject.Id) && (s.DegreeGroupId == degreeGroupId));
                    });

                // Only the first matching coordinated subject counts, so each subject adds at most
                // one lecturer; duplicate lecturers across subjects are kept.
                if (coordSubject != null)
                    attendants.Add(coordSubject.LecturerId);
            }

            return attendants;
        }
    }
}
