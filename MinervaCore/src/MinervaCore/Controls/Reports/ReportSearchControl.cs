/*
 * Lists Data.Reports filtered by the text in a FilterBox and opens the picked report through the
 * owning Lecturer screen's ShowReport. Each line shows the course year, the report type, the
 * report id and the author in brackets.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Common;
using MinervaLib.TorleZa;
using System;

namespace MinervaCore.Controls.Reports
{
    /// <summary>
    /// Loaded reports filtered by a search text; picking one opens it in its editor.
    /// </summary>
    public class ReportSearchControl : SequenceItem
    {
        private MinervaCore.Controls.Coordination.Lecturer m_lecturer;
        private ListBox m_list = new ListBox();

        public ReportSearchControl(Sequence parentSequence, Control parent, MinervaCore.Controls.Coordination.Lecturer lecturer) : base(parentSequence, parent)
        {
            m_lecturer = lecturer;
            m_list.ItemTextBinding = Binding.Delegate((Report report) => $"{report.CourseYear}  {Report.TypeAsString(report.ReportType)}  {report.ReportId()}  ({report.Author})");
            m_list.SelectedIndexChanged += OnReportPicked;
            // Fills the list once, using the empty search text, before the user types anything.
            ShowMatchingReports("");

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Eto.Drawing.Size(4, 8) };
            layout.Rows.Add(new TableRow(new FilterBox(ShowMatchingReports)));
            layout.Rows.Add(new TableRow(m_list) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(new StackLayout() { Orientation = Orientation.Horizontal, Items = { new TextButton("Back", GoBack) } }));
            Content = layout;
        }

        private void ShowMatchingReports(string text)
        {
            // A null text is treated as empty. FindAll returns a new list, so each call replaces
            // the data store without changing Data.Reports.
            m_list.DataStore = Data.Reports.FindAll((Report report) => report.MatchesSearchText(text ?? ""));
        }

        /// <summary>
        /// If clearing the selection raises this handler again, SelectedValue is then null and the
        /// null check makes that call do nothing.
        /// </summary>
        private void OnReportPicked(object sender, EventArgs e)
        {
            Report report = m_list.SelectedValue as Report;
            if (report != null)
            {
                // Cleared so that the same report can be picked again after going back.
                m_list.SelectedIndex = -1;
                m_lecturer.ShowReport(report);
            }
        }
    }
}
