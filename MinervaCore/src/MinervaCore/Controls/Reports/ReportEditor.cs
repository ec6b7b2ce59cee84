/*
 * Base screen that shows one report's Data entries as labelled text areas and writes them back on
 * Save. Subclasses call ShowReport with a title and an editable flag. Save copies every text area
 * into that same report object and uploads it through the main window's Client, showing progress
 * in the status line. m_buttons is protected so subclasses can add buttons after Back and Save.
 */
using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MinervaCore.Controls.Reports
{
    /// <summary>
    /// Editor of a report's values, one text area per value, shared by the three report editors.
    /// Outside the report's edit window the values are read-only and Save is disabled.
    /// </summary>
    public abstract class ReportEditor : SequenceItem
    {
        private Label m_title = new Label();
        private Scrollable m_scrollable = new Scrollable();
        /// <summary>
        /// Maps each Data key to the text area showing its value. It is rebuilt by every
        /// ShowReport, so Save writes only the keys of the report shown last.
        /// </summary>
        private Dictionary<string, TextArea> m_values = new Dictionary<string, TextArea>();
        private TextButton m_saveButton;
        protected StackLayout m_buttons;
        protected Report m_report;

        protected ReportEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            m_saveButton = new TextButton("Save", async () => await Save());
            m_buttons = new StackLayout() { Orientation = Orientation.Horizontal, Spacing = 8 };
            m_buttons.Items.Add(new TextButton("Back", GoBack));
            m_buttons.Items.Add(m_saveButton);

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Size(4, 8) };
            layout.Rows.Add(new TableRow(m_title));
            layout.Rows.Add(new TableRow(m_scrollable) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(m_buttons));
            Content = layout;
        }

        /// <summary>
        /// Must run before Save, since Save writes into m_report.
        /// </summary>
        protected void ShowReport(Report report, string title, bool editable)
        {
            m_report = report;
            m_title.Text = editable ? title : title + " (read-only: out of its edit period)";
            m_saveButton.Enabled = editable;

            // Clearing first keeps text areas from a previously shown report from being written
            // into this one.
            m_values.Clear();
            TableLayout fields = new TableLayout() { Padding = 4, Spacing = new Size(8, 4) };
            // Rows follow the enumeration order of report.Data.
            foreach (KeyValuePair<string, string> item in report.Data)
            {
                TextArea value = new TextArea() { Text = item.Value, ReadOnly = !editable, Wrap = true, Height = 60 };
                m_values[item.Key] = value;
                fields.Rows.Add(new TableRow(new Label() { Text = item.Key, Width = 220 }, value));
            }
            m_scrollable.Content = fields;
        }

        /// <summary>
        /// Copies the values shown into the report and sends it to the server.
        /// </summary>
        public async Task Save()
        {
            // Values go back under the keys they were shown with, so no key is added or removed.
            // With keys "A" and "B", only those two values are overwritten. The report is changed
            // in memory before the upload starts.
            foreach (KeyValuePair<string, TextArea> value in m_values)
            {
                m_report.Data[value.Key] = value.Value.Text;
            }

            MainWindow.GetInstance().SetStatus("Saving report");
            MainWindow.GetInstance().SetWorking(true);
            await MainWindow.GetInstance().Client.AddReport(m_report);
            MainWindow.GetInstance().SetWorking(false);
            MainWindow.GetInstance().SetStatus("Report sent to the server");
        }
    }
}
