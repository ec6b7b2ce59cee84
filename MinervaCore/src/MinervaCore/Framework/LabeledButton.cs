/*
 * Makes a row with a right-aligned label on the left and a square image button of
 * DefaultButtonSize on the right. Focus goes to the button.
 */
using Eto.Drawing;
using Eto.Forms;
using System;


namespace MinervaCore.Framework
{
    /// <summary>
    /// Label with an image button. The label width takes off the button and a 10-pixel gap so that
    /// rows line up.
    /// </summary>
    public class LabeledButton : LabeledProperty
    {
        protected Label m_label;
        protected ImageButton m_button;

        /// <summary>
        /// Sets the ImageButton panel's own ID. ImageButton.Id sets the inner image's ID instead,
        /// so the two are separate values.
        /// </summary>
        public string Id { set { m_button.ID = value; } }

        public Label Label
        {
            get
            {
                return m_label;
            }
        }

        public ImageButton Button
        {
            get
            {
                return m_button;
            }
        }

        public LabeledButton(byte[] bitmap, Action onButtonPressed, string labelText)
        {
            m_label = new Label() { VerticalAlignment = VerticalAlignment.Center };
            m_label.Style = Framework.Styles.Names.PropertyLabel.ToString();
            m_label.Size = new Size(DefaultLabelSize - DefaultButtonSize - 10, -1);
            m_label.TextAlignment = TextAlignment.Right;
            m_label.Text = labelText;
            // A null onButtonPressed leaves the button with hover styling only, and hovering
            // replaces this PropertyValue style.
            m_button = new ImageButton(bitmap, DefaultButtonSize, DefaultButtonSize, onButtonPressed) { Style = Framework.Styles.Names.PropertyValue.ToString() };

            Items.Add(m_label);
            Items.Add(m_button);
        }

        public override void Focus()
        {
            m_button.Focus();
        }
    }
}
