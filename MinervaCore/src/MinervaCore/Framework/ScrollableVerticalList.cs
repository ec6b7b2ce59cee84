/*
 * Scrollable whose content is a vertical stack. Callers add controls through Items, which is the
 * stack's own collection.
 */
using System.Collections.ObjectModel;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Scrollable column of controls, sized as a fraction of its parent.
    /// </summary>
    public class ScrollableVerticalList : Scrollable
    {
        private StackLayout m_stack;

        public Collection<StackLayoutItem> Items
        {
            get
            {
                return m_stack.Items;
            }
        }

        /// <summary>
        /// The size is computed from the parent's size at construction and truncated to whole
        /// pixels. For example, a 1200x760 parent with 0.5 and 0.25 gives 600x190.
        /// </summary>
        public ScrollableVerticalList(Control parent, double relWidth, double relHeight)
        {
            Size = new Size((int)(parent.Size.Width * relWidth), (int)(parent.Size.Height * relHeight));
            m_stack = new StackLayout() { Orientation = Orientation.Vertical, Spacing = 8, Padding = 10 };
            Content = m_stack;
        }
    }
}
