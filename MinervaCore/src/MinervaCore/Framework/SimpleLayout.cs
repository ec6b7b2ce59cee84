using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Pixel layout whose children are placed (and sized) by fractions of the layout's own size.
    /// </summary>
    public class SimpleLayout : PixelLayout
    {
        private const int Margin = 10;

        private Size m_size;

        public SimpleLayout(Size size)
        {
            Size = size;
        }

        public SimpleLayout(Control parent, double relWidth, double relHeight)
            : this(new Size((int)(parent.Size.Width * relWidth), (int)(parent.Size.Height * relHeight)))
        {
        }

        /// <summary>
        /// The size the layout was given: Gtk answers a control's allocation once it is in a window,
        /// which is 1x1 until the window is shown, while children are placed before that.
        /// </summary>
        public override Size Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
                base.Size = value;
            }
        }

        /// <summary>
        /// Places the control at the relative position; it keeps its own size.
        /// </summary>
        public void AddWithFixedSize(Control control, double relPosX, double relPosY)
        {
            Add(control, (int)(m_size.Width * relPosX), (int)(m_size.Height * relPosY));
        }

        public void AddWithRelativeSize(Control control, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            control.Size = new Size((int)(m_size.Width * relWidth), (int)(m_size.Height * relHeight));
            AddWithFixedSize(control, relPosX, relPosY);
        }

        /// <summary>
        /// Places the buttons in one row, in list order, ending a margin from the right edge.
        /// </summary>
        public void AddAlignedToRight(List<ButtonBase> buttons, double relPosY)
        {
            int x = m_size.Width;
            for (int i = buttons.Count - 1; i >= 0; i--)
            {
                x -= Margin + buttons[i].Width;
                Add(buttons[i], x, (int)(m_size.Height * relPosY));
            }
        }
    }
}
