using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Sequence for the administrators of the degree groups
    /// </summary>
    public class God : Sequence
    {
        private AdminsEditor m_adminsEditor;

        public God(Control parent) : base(parent)
        {
            AddControl(new GodMenu(this, parent));

            m_adminsEditor = new AdminsEditor(this, parent);
            m_adminsEditor.PreviousControl = typeof(GodMenu);
            AddControl(m_adminsEditor);

            SetActiveControl(typeof(GodMenu));
        }

        /// <summary>
        /// Show the administrators of every degree group for editing
        /// </summary>
        public void EditAdmins()
        {
            m_adminsEditor.UpdateView();
            SetActiveControl(typeof(AdminsEditor));
        }
    }

    /// <summary>
    /// The administrators of each degree group, one e-mail a line. Save writes them into the
    /// CoordinationDegreeGroups configuration item, keeping the rest of the item as it is.
    /// </summary>
    public class AdminsEditor : SequenceItem
    {
        private Scrollable m_scrollable = new Scrollable();
        internal Dictionary<string, TextArea> m_administrators = new Dictionary<string, TextArea>();

        public AdminsEditor(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            StackLayout buttons = new StackLayout() { Orientation = Orientation.Horizontal, Spacing = 8 };
            buttons.Items.Add(new TextButton("Back", GoBack));
            buttons.Items.Add(new TextButton("Save", async () => await Save()));

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Size(4, 8) };
            layout.Rows.Add(new TableRow(new Label() { Text = "Administrators of each degree group (one e-mail a line)" }));
            layout.Rows.Add(new TableRow(m_scrollable) { ScaleHeight = true });
            layout.Rows.Add(new TableRow(buttons));
            Content = layout;
        }

        public void UpdateView()
        {
            m_administrators.Clear();
            TableLayout fields = new TableLayout() { Padding = 4, Spacing = new Size(8, 4) };
            foreach (CoordinationDegreeGroup group in CoordinationData.Instance.DegreeGroupsById.Values)
            {
                TextArea emails = new TextArea() { Text = string.Join("\n", group.Administrators), Height = 80 };
                m_administrators[group.Id] = emails;
                fields.Rows.Add(new TableRow(new Label() { Text = group.NameCas, Width = 300 }, emails));
            }
            fields.Rows.Add(new TableRow() { ScaleHeight = true });
            m_scrollable.Content = fields;
        }

        /// <summary>
        /// Replaces the Administrator elements of each degree group shown in the stored item and
        /// sends the item back; the loaded degree groups take the new lists too.
        /// </summary>
        internal async Task Save()
        {
            Api.Client client = MainWindow.GetInstance().Client;
            MainWindow.GetInstance().SetStatus("Saving administrators");
            MainWindow.GetInstance().SetWorking(true);

            XmlDocument document = new XmlDocument();
            document.LoadXml(await client.GetConfigItem(Api.Client.ConfigItemId.CoordinationDegreeGroups, Dates.CurrentCourseYear()));

            foreach (XmlElement groupElement in document.DocumentElement.SelectNodes("DegreeGroup"))
            {
                if (!m_administrators.TryGetValue(groupElement.GetAttribute("Id"), out TextArea emails))
                    continue;

                foreach (XmlNode administrator in groupElement.SelectNodes("Administrator").Cast<XmlNode>().ToList())
                    groupElement.RemoveChild(administrator);

                List<string> administrators = emails.Text.Split('\n').Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
                // Administrators go between the degrees and the course coordinators, as the item
                // lists them.
                XmlNode firstCourseCoordinator = groupElement.SelectSingleNode("CourseCoordinator");
                foreach (string email in administrators)
                {
                    XmlElement administrator = document.CreateElement("Administrator");
                    administrator.SetAttribute("Email", email);
                    groupElement.InsertBefore(administrator, firstCourseCoordinator);
                }

                CoordinationData.Instance.DegreeGroupsById[groupElement.GetAttribute("Id")].Administrators = administrators;
            }

            await client.AddConfigItem(Api.Client.ConfigItemId.CoordinationDegreeGroups, document.OuterXml);
            MainWindow.GetInstance().SetWorking(false);
            MainWindow.GetInstance().SetStatus("Administrators saved");
        }
    }
}
