using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Report that is linked to a subject of a coordination degree group.
    /// </summary>
    public class SubjectReport : Report
    {
        public string DegreeGroupId { get; set; }

        public string SubjectCode { get; set; }

        public SubjectReport(string author, string degreeGroupId, string subjectCode, int courseYear) :
            base(author, Type.SubjectReport, courseYear)
        {
            DegreeGroupId = degreeGroupId;
            SubjectCode = subjectCode;
        }

        public SubjectReport(string author, System.Xml.XmlNode xmlNode, int courseYear) :
            base(author, Type.SubjectReport, courseYear)
        {
            ReportInfoFromXml(xmlNode);
        }

        public override void ReportInfoFromXml(System.Xml.XmlNode xmlNode)
        {
            if (xmlNode.Attributes.GetNamedItem("DegreeGroup") != null)
                DegreeGroupId = xmlNode.Attributes["DegreeGroup"].Value;
            if (xmlNode.Attributes.GetNamedItem("Subject") != null)
                SubjectCode = xmlNode.Attributes["Subject"].Value;
        }

        public override string ReportInfoAsXml()
        {
            return " DegreeGroup=\"" + DegreeGroupId + "\" Subject=\"" + SubjectCode + "\" ";
        }

        public override string ReportId()
        {
            return DegreeGroupId + "-" + SubjectCode;
        }

        /// <summary>
        /// Returns the first report of the subject in the degree group, or null when none matches.
        /// </summary>
        public static SubjectReport? Find(List<Report> reports, string degreeGroupId, string subjectId)
        {
            foreach (Report report in reports)
            {
                if ((report is SubjectReport subjectReport) && subjectReport.DegreeGroupId == degreeGroupId
                    && subjectReport.SubjectCode == subjectId)
                    return subjectReport;
            }

            return null;
        }

        public override bool MatchesSearchText(string text)
        {
            // Matches the exact subject code or a case-insensitive part of the subject's Spanish or
            // Basque name.
            if (SubjectCode == text)
                return true;

            if (CoordinationData.Instance.SubjectsById.TryGetValue(SubjectCode, out Subject subject) &&
                (subject.NameCas.ToLower().Contains(text.ToLower()) || subject.NameEus.ToLower().Contains(text.ToLower())))
                return true;

            return false;
        }
    }
}
