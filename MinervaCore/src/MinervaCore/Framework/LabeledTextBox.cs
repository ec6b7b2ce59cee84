using System;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Text box with a label on the left; Enter in the box raises OnEnterPressed.
    /// </summary>
    public class LabeledTextBox : LabeledTextControl<TextBox>
    {
        public LabeledTextBox(string? labelText) : base(labelText)
        {
        }
    }

    /// <summary>
    /// Text entry of type T with a label on the left; Enter in it raises OnEnterPressed.
    /// </summary>
    public class LabeledTextControl<T> : LabeledProperty where T : Control, new()
    {
        protected Label m_label;
        protected T m_textBox;

        public event Action? OnEnterPressed;

        public T TextBox
        {
            get
            {
                return m_textBox;
            }
        }

        public LabeledTextControl(string? labelText)
        {
            m_label = new Label() { Text = labelText, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
            m_label.Style = Framework.Styles.Names.PropertyLabel.ToString();
            m_label.Size = new Size(DefaultLabelSize, -1);
            m_textBox = new T() { Style = Framework.Styles.Names.PropertyValue.ToString() };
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
