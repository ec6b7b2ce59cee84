/*
 * Shows one chronogram under a title as a three-column grid of subject, event and weeks.
 * UpdateView rebuilds the title and all rows on each call. Back returns through the parent
 * Sequence.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using System.Collections.Generic;

namespace MinervaCore.Controls.Reports
{
    /// <summary>
    /// A course's chronogram as a table of subject, event and weeks.
    /// </summary>
    public class ChronogramReportViewer : SequenceItem
    {
        private Label m_title = new Label();
        private GridView m_grid = new GridView();

        public ChronogramReportViewer(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            AddColumn("Subject", 0);
            AddColumn("Event", 1);
            AddColumn("Weeks", 2);

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Eto.Drawing.Size(4, 8) };
            layout.Rows.Add(new TableRow(m_title));
            layout.Rows.Add(new TableRow(m_grid) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(new StackLayout() { Orientation = Orientation.Horizontal, Items = { new TextButton("Back", GoBack) } }));
            Content = layout;
        }

        /// <summary>
        /// The index is the position, in each row's string array, that the column displays.
        /// </summary>
        private void AddColumn(string header, int index)
        {
            m_grid.Columns.Add(new GridColumn() { HeaderText = header, DataCell = new TextBoxCell(index) });
        }

        public void UpdateView(Chronogram chronogram, bool newChronogram)
        {
            // If the degree id is not in DegreeById, the title shows the id itself instead of a
            // name.
            string degree = CoordinationData.Instance.DegreeById.TryGetValue(chronogram.Course.DegreeId, out Degree d) ? d.NameCas : chronogram.Course.DegreeId;
            m_title.Text = $"Chronogram: {degree}, course {chronogram.Course.Course}";

            // A subject without events still gets a row, so that the table lists every subject.
            List<string[]> rows = new List<string[]>();
            foreach (ChronogramSection section in chronogram.Sections)
            {
                if (section.Events.Count == 0)
                {
                    rows.Add(new string[] { section.Subject.NameCas, "", "" });
                }
                // There is one row per event, each repeating the subject name: a section with two
                // events gives two rows, and one with none gives only the blank row above.
                foreach (ChronogramEvent chronogramEvent in section.Events)
                {
                    rows.Add(new string[] { section.Subject.NameCas, chronogramEvent.Name, chronogramEvent.Weeks });
                }
            }
            // Assigning a new list replaces the previous chronogram's rows entirely.
            m_grid.DataStore = rows;
        }
    }
}
