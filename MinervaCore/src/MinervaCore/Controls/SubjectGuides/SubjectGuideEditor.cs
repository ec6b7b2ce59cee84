/*
 * Read-only view of a SubjectGuide: a title with year, subject id and name, then each section as a
 * bold label over a read-only wrapping text area inside a scrollable stack. UpdateView rebuilds
 * the stack on every call. Back returns through the parent Sequence.
 */
using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib;

namespace MinervaCore.Controls.SubjectGuides
{
    /// <summary>
    /// The sections of a subject's guide as GAUR publishes it, each a title over its text.
    /// </summary>
    public class SubjectGuideEditor : SequenceItem
    {
        private Label m_title = new Label();
        private Scrollable m_scrollable = new Scrollable();

        public SubjectGuideEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Size(4, 8) };
            layout.Rows.Add(new TableRow(m_title));
            layout.Rows.Add(new TableRow(m_scrollable) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(new StackLayout() { Orientation = Orientation.Horizontal, Items = { new TextButton("Back", GoBack) } }));
            Content = layout;
        }

        /// <summary>
        /// Sections appear in the order of subjectGuide.Sections. Replacing the scrollable's
        /// content drops the previous guide's controls.
        /// </summary>
        public void UpdateView(SubjectGuide subjectGuide, bool downloaded)
        {
            m_title.Text = $"Subject guide {subjectGuide.Year}: {subjectGuide.SubjectId} {subjectGuide.SubjectName}";

            StackLayout sections = new StackLayout() { Padding = 4, Spacing = 4, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            foreach (SubjectGuide.Section section in subjectGuide.Sections)
            {
                sections.Items.Add(new Label() { Text = section.Title, Font = SystemFonts.Bold() });
                sections.Items.Add(new TextArea() { Text = section.Text, ReadOnly = true, Wrap = true, Height = 100 });
            }
            m_scrollable.Content = sections;
        }
    }
}
