/*
 * Check box with a right-aligned label to its left, built on LabeledProperty. Clicking the label
 * also toggles the check box, and Focus moves keyboard focus to the check box. The Label and Check
 * properties let callers set the text and read the state.
 */
using Eto.Drawing;
using Eto.Forms;
using System;


namespace MinervaCore.Framework
{
    public class LabeledBool : LabeledProperty
    {
        protected Label m_label;
        protected CheckBox m_check;

        public string Id { set { m_label.ID = value; } }

        public Label Label
        {
            get
            {
                return m_label;
            }
        }

        public CheckBox Check
        {
            get
            {
                return m_check;
            }
        }

        public LabeledBool()
        {
            m_label = new Label() { VerticalAlignment = VerticalAlignment.Center };
            m_label.Style = Framework.Styles.Names.PropertyLabel.ToString();
            // Narrows the label so that it, the check box and a 10-pixel gap fit within
            // DefaultLabelSize; a height of -1 leaves the height automatic.
            m_label.Size = new Size(DefaultLabelSize - DefaultCheckSize - 10, -1);
            m_label.TextAlignment = TextAlignment.Right;

            m_check = new CheckBox() { Style = Framework.Styles.Names.PropertyValue.ToString() };
            m_check.Size = new Size(DefaultCheckSize, DefaultCheckSize);

            Items.Add(m_label);
            Items.Add(m_check);

            m_label.MouseDown += OnLabelClicked;
        }

        public override void Focus()
        {
            m_check.Focus();
        }

        private void OnLabelClicked(object sender, EventArgs args)
        {
            m_check.Checked = !m_check.Checked;
        }
    }
}
