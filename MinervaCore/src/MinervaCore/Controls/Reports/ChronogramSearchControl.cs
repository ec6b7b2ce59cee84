/*
 * Lists CoordinationData's coordinated courses as "degree, course N". It hands the picked course
 * to the owning Lecturer screen's ShowChronogram. Besides Back, picking a course is the screen's
 * only action.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using System;

namespace MinervaCore.Controls.Reports
{
    /// <summary>
    /// The coordinated courses; picking one shows its chronogram.
    /// </summary>
    public class ChronogramSearchControl : SequenceItem
    {
        private MinervaCore.Controls.Coordination.Lecturer m_lecturer;
        private ListBox m_list = new ListBox();

        public ChronogramSearchControl(Sequence parentSequence, Control parent, MinervaCore.Controls.Coordination.Lecturer lecturer) : base(parentSequence, parent)
        {
            m_lecturer = lecturer;
            // Falls back to the raw degree id when the degree is not in DegreeById.
            m_list.ItemTextBinding = Binding.Delegate((CoordinatedCourse course) =>
                (CoordinationData.Instance.DegreeById.TryGetValue(course.DegreeId, out Degree degree) ? degree.NameCas : course.DegreeId) + ", course " + course.Course);
            // The list is bound once in the constructor, so it shows the coordinated courses as
            // they were when the screen was built.
            m_list.DataStore = CoordinationData.Instance.CoordinatedCourses;
            m_list.SelectedIndexChanged += OnCoursePicked;

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Eto.Drawing.Size(4, 8) };
            layout.Rows.Add(new TableRow(new Label() { Text = "Chronogram of a course (events of last year's subject reports)" }));
            layout.Rows.Add(new TableRow(m_list) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(new StackLayout() { Orientation = Orientation.Horizontal, Items = { new TextButton("Back", GoBack) } }));
            Content = layout;
        }

        /// <summary>
        /// If clearing the selection raises this handler again, SelectedValue is then null and the
        /// null check makes that call do nothing.
        /// </summary>
        private void OnCoursePicked(object sender, EventArgs e)
        {
            CoordinatedCourse course = m_list.SelectedValue as CoordinatedCourse;
            if (course != null)
            {
                // Cleared so that the same course can be picked again after going back.
                m_list.SelectedIndex = -1;
                m_lecturer.ShowChronogram(course);
            }
        }
    }
}
