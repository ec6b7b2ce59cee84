/*
 * Subject-report variant of ReportEditor. It titles the report with its year and subject name, or
 * the subject code when the subject is not in SubjectsById. It is editable only while
 * CanEditSubjectReport allows it for the report's course year at the current time, and it adds an
 * Export PDF button after Back and Save.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Export;
using MinervaLib.TorleZa;
using System;

namespace MinervaCore.Controls.Reports
{
    /// <summary>
    /// Editor of a subject report; also exports the report as PDF.
    /// </summary>
    public class SubjectReportEditor : ReportEditor
    {
        public SubjectReportEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            m_buttons.Items.Add(new TextButton("Export PDF", ExportPdf));
        }

        public void UpdateView(SubjectReport report, bool newReport)
        {
            string subject = CoordinationData.Instance.SubjectsById.TryGetValue(report.SubjectCode, out Subject s) ? s.NameCas : report.SubjectCode;
            ShowReport(report, $"Subject report {report.CourseYear}: {subject}", MinervaLib.Utils.CoordinationDates.CanEditSubjectReport(report.CourseYear, DateTime.Now));
        }

        /// <summary>
        /// Exports m_report as it is held in memory. Edits still only in the text areas are not
        /// included until Save copies them back. UpdateView must have run first, and cancelling the
        /// dialog does nothing.
        /// </summary>
        private void ExportPdf()
        {
            SaveFileDialog dialog = new SaveFileDialog() { Title = "Export report as PDF" };
            dialog.Filters.Add(new FileFilter("PDF", ".pdf"));
            if (dialog.ShowDialog(this) == DialogResult.Ok)
            {
                ReportPdfExporter.Export(m_report, dialog.FileName);
                MainWindow.GetInstance().SetStatus("Report exported to " + dialog.FileName);
            }
        }
    }
}
