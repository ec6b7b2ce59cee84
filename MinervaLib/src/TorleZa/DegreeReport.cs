using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Report that is linked to a degree.
    /// </summary>
    public class DegreeReport : Report
    {
        /// <summary>
        /// Degree.
        /// </summary>
        public string DegreeId { get; set; }

        /// <summary>
        /// Constructor that creates a report with the assigned parameters.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="degreeId">Degree.</param>
        /// <param name="courseYear">Course year.</param>
        public DegreeReport(string author, string degreeId, int courseYear) : 
            base(author, Type.DegreeReport, courseYear)
        {
            this.DegreeId = degreeId;
        }

        /// <summary>
        /// Constructor that creates a report from an XML node.
        /// </summary>
        /// <param name="author">Author of the report.</param>
        /// <param name="xmlNode">XML node.</param>
        /// <param name="courseYear">Course year.</param>
        public DegreeReport(string author, System.Xml.XmlNode xmlNode, int courseYear) : 
            base(author, Type.DegreeReport, courseYear)
        {
            ReportInfoFromXml(xmlNode);
        }

        /// <summary>
        /// A missing Degree attribute leaves DegreeId at its current value; a null node is
        /// tolerated.
        /// </summary>
        public override void ReportInfoFromXml(System.Xml.XmlNode xmlNode)
        {
            if (xmlNode?.Attributes?.GetNamedItem("Degree") != null)
                DegreeId = xmlNode.Attributes["Degree"].Value;
        }

        public override string ReportInfoAsXml()
        {
            // Leading and trailing spaces let this fragment be placed inside an element tag.
            return " Degree=\"" + DegreeId + "\" ";
        }

        public override string ReportId()
        {
            // The id is the bare degree id. It does not collide with course report ids, which add
            // "-course", or with meeting ids, which add a "Meeting-" prefix.
            return DegreeId;
        }

        /// <summary>
        /// Finds the report with the degree.
        /// </summary>
        /// <param name="reports">List of reports..</param>
        /// <param name="degreeId">Degree.</param>
        public static DegreeReport Find(List<Report> reports, string degreeId)
        {
            // Returns the first report for the degree, or null when none matches.
            foreach (Report report in reports)
            {
                if ((report is DegreeReport) && ((report as DegreeReport).DegreeId == degreeId))
                    return report as DegreeReport;
            }

            return null;
        }

        public override bool MatchesSearchText(string text)
        {
            // Empty or null text matches every report, before any degree lookup is made.
            if (string.IsNullOrEmpty(text) || CoordinationData.Instance.DegreeById.ContainsKey(DegreeId) &&
                CoordinationData.Instance.DegreeById[DegreeId].NameCas.ToLower().Contains(text.ToLower()))
                return true;

            return false;
        }
    }
}
