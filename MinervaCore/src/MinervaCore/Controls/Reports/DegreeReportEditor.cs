/*
 * Shows a degree report in the shared ReportEditor, titled with its year and degree name (or id
 * when unknown). It is editable only when CoordinationDates.CanEditDegreeReport allows it for the
 * report's course year at the current time.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using System;

namespace MinervaCore.Controls.Reports
{
    public class DegreeReportEditor : ReportEditor
    {
        public DegreeReportEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
        }

        public void UpdateView(DegreeReport report, bool newReport)
        {
            string degree = CoordinationData.Instance.DegreeById.TryGetValue(report.DegreeId, out Degree d) ? d.NameCas : report.DegreeId;
            ShowReport(report, $"Degree report {report.CourseYear}: {degree}", MinervaLib.Utils.CoordinationDates.CanEditDegreeReport(report.CourseYear, DateTime.Now));
        }
    }
}
