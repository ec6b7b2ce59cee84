/*
 * Builds a four-row grid that counts, for each kind of coordinated item, how many have the status
 * Completed, Due or NotYetDue in the current month. The statuses come from CoordinationDates
 * checks over CoordinationData's coordinated subjects, courses and degrees and over Data.Reports
 * and Data.GradesRecords. They are all read once in the constructor, so the counts stay as they
 * were when the screen was built. The Back button returns through the parent Sequence.
 */
using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Common;
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// How many coordinated reports and grades records are completed, due and not yet due this
    /// month, over the reports and records loaded when the screen is built.
    /// </summary>
    public class ViewStats : SequenceItem
    {
        internal GridView m_table = new GridView();

        public ViewStats(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            CoordinationData data = CoordinationData.Instance;
            // The month number (1 to 12) is passed to every status check, so all four rows are
            // judged against the same month.
            int month = DateTime.Now.Month;

            m_table.Columns.Add(new GridColumn() { HeaderText = "", DataCell = new TextBoxCell(0), Width = 200 });
            m_table.Columns.Add(new GridColumn() { HeaderText = "Completed", DataCell = new TextBoxCell(1) });
            m_table.Columns.Add(new GridColumn() { HeaderText = "Due", DataCell = new TextBoxCell(2) });
            m_table.Columns.Add(new GridColumn() { HeaderText = "Not yet due", DataCell = new TextBoxCell(3) });
            // Each row is a string[] whose positions 0 to 3 match the TextBoxCell indexes of the
            // four columns above. The subject and grades rows index SubjectsById directly, so
            // every coordinated subject's SubjectId must be a key there or the dictionary indexer
            // throws.
            m_table.DataStore = new List<string[]>()
            {
                Row("Subject reports", data.CoordinatedSubjects.Select(subject =>
                    CoordinationDates.CheckSubjectReportStatus(Data.Reports, subject.DegreeGroupId, data.SubjectsById[subject.SubjectId], month))),
                Row("Course reports", data.CoordinatedCourses.Select(course => CoordinationDates.CheckCourseReportStatus(Data.Reports, course, month))),
                Row("Degree reports", data.CoordinatedDegrees.Select(degree => CoordinationDates.CheckDegreeReportStatus(Data.Reports, degree, month))),
                Row("Grades records", data.CoordinatedSubjects.Select(subject =>
                    CoordinationDates.CheckSubjectGradesReportsStatus(Data.GradesRecords, subject.DegreeGroupId, data.SubjectsById[subject.SubjectId], month))),
            };

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Size(4, 8) };
            layout.Rows.Add(new TableRow(new Label() { Text = "Coordination reports this month" }));
            layout.Rows.Add(new TableRow(m_table) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(new StackLayout() { Items = { new TextButton("Back", GoBack) } }));
            Content = layout;
        }

        /// <summary>
        /// Row materialises the statuses once, so the three counts don't rerun the status checks.
        /// Empty input gives "0" in every column, and any value other than these three is counted
        /// in no column. For example, Completed, Due, Due gives "1", "2", "0".
        /// </summary>
        private static string[] Row(string title, IEnumerable<CoordinationDates.Status> statuses)
        {
            List<CoordinationDates.Status> list = statuses.ToList();
            return new string[]
            {
                title,
                list.Count(s => s == CoordinationDates.Status.Completed).ToString(),
                list.Count(s => s == CoordinationDates.Status.Due).ToString(),
                list.Count(s => s == CoordinationDates.Status.NotYetDue).ToString(),
            };
        }
    }
}
