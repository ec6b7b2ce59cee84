/*
 * Shows a course report in the shared ReportEditor, titled with its year, degree name (or id when
 * unknown) and course. It is editable only when CoordinationDates.CanEditCourseReport allows it
 * for the report's course year at the current time.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using System;

namespace MinervaCore.Controls.Reports
{
    public class CourseReportEditor : ReportEditor
    {
        public CourseReportEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
        }

        public void UpdateView(CourseReport report, bool newReport)
        {
            string degree = CoordinationData.Instance.DegreeById.TryGetValue(report.DegreeId, out Degree d) ? d.NameCas : report.DegreeId;
            ShowReport(report, $"Course report {report.CourseYear}: {degree}, course {report.Course}", MinervaLib.Utils.CoordinationDates.CanEditCourseReport(report.CourseYear, DateTime.Now));
        }
    }
}
