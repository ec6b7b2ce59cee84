using System;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Password box with a label on the left; Enter in the box raises OnEnterPressed.
    /// </summary>
    public class LabeledPassword : LabeledProperty
    {
        protected Label m_label;
        protected PasswordBox m_textBox;

        public event Action? OnEnterPressed;

        public PasswordBox TextBox
        {
            get
            {
                return m_textBox;
            }
        }

        public LabeledPassword(string? labelText)
        {
            m_label = new Label() { Text = labelText, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            m_label.Style = Framework.Styles.Names.PropertyLabel.ToString();
            m_label.Size = new Size(DefaultLabelSize, -1);
            m_textBox = new PasswordBox() { Style = Framework.Styles.Names.PropertyValue.ToString() };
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
