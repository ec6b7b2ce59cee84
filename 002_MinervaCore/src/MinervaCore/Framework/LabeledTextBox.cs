using System;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Text box with a label on the left; Enter in the box raises OnEnterPressed.
    /// </summary>
    public class LabeledTextBox : LabeledProperty
    {
        protected Label m_label;
        protected TextBox m_textBox;

        public event Action? OnEnterPressed;

        public TextBox TextBox
        {
            get
            {
                return m_textBox;
            }
        }

        public LabeledTextBox(string? labelText)
        {
            m_label = new Label() { Text = labelText, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            m_label.Style = Framework.Styles.Names.PropertyLabel.ToString();
            m_label.Size = new Size(DefaultLabelSize, -1);
            m_textBox = new TextBox() { Style = Framework.Styles.Names.PropertyValue.ToString() };
            m_textBox.Size = new Size(DefaultLabelSize, -1);
            m_textBox.KeyDown += OnKeyDown;

            Items.Add(m_label);
            Items.Add(m_textBox);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                OnEnterPressed?.Invoke();
            }
        }
    }
}
