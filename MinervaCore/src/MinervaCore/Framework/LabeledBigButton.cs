/*
 * Lays out one row of controls. The title and subtitle labels are stacked in a vertical layout,
 * that layout and the image button sit side by side in a horizontal layout 8 pixels apart, and
 * that horizontal layout is added to the base class's Items as a single entry. The read-only
 * properties return the same control instances, so callers can change text, fonts or handlers
 * after construction.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Right-aligned bold title over an italic subtitle, with a 32x32 image button to their right.
    /// </summary>
    public class LabeledBigButton : LabeledProperty
    {
        protected Label m_title;
        protected Label m_subTitle;
        protected ImageButton m_button;

        /// <summary>
        /// Sets the ID of the button, not of the labels.
        /// </summary>
        public string Id { set { m_button.ID = value; } }
        public Label Title
        {
            get
            {
                return m_title;
            }
        }

        public Label SubTitle
        {
            get
            {
                return m_subTitle;
            }
        }

        public ImageButton Button
        {
            get
            {
                return m_button;
            }
        }

        public LabeledBigButton(byte[] bitmap, Action onButtonPressed, string title, string subtitle)
        {
            m_title = new Label() { VerticalAlignment = VerticalAlignment.Center };
            // Fixed 300-pixel width with -1 height, so the height follows the text.
            m_title.Size = new Size(300, -1);
            m_title.TextAlignment = TextAlignment.Right;
            m_title.Font = new Font(Framework.Styles.MainFont(), 11, FontStyle.Bold);
            m_title.Text = title;
            m_subTitle = new Label() { VerticalAlignment = VerticalAlignment.Center };
            // The subtitle has the same 300-pixel width and right alignment as the title, so the
            // right edges of both lines match next to the button.
            m_subTitle.Size = new Size(300, -1);
            m_subTitle.TextAlignment = TextAlignment.Right;
            m_subTitle.Font = new Font(Framework.Styles.MainFont(), 11, FontStyle.Italic);
            m_subTitle.Text = subtitle;
            // This Style is set on the ImageButton panel, but ImageButton's MouseEnter and
            // MouseLeave handlers overwrite the panel's Style with the hover styles, so
            // PropertyValue lasts only until the pointer first enters. A null onButtonPressed
            // gives a button that only changes style on hover.
            m_button = new ImageButton(bitmap, 32, 32, onButtonPressed) { Style = Framework.Styles.Names.PropertyValue.ToString() };
            StackLayout layout = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Right };
            layout.Items.Add(m_title);
            layout.Items.Add(m_subTitle);
            StackLayout buttonLayout = new StackLayout() { Orientation = Orientation.Horizontal, Spacing = 8 };
            buttonLayout.Items.Add(layout);
            buttonLayout.Items.Add(m_button);
            Items.Add(buttonLayout);
        }
    }
}
