using System;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Panel that holds a set of screens (SequenceItems) and shows one of them at a time.
    /// The first one added is the sequence's start screen (its menu).
    /// </summary>
    public class Sequence : Panel
    {
        private List<SequenceItem> m_items = new List<SequenceItem>();

        public Sequence(Control parent)
        {
        }

        public void AddControl(SequenceItem item)
        {
            m_items.Add(item);
        }

        /// <summary>
        /// Shows the screen of that exact type.
        /// </summary>
        public void SetActiveControl(Type controlType)
        {
            Content = m_items.First(item => item.GetType() == controlType);
        }

        internal Type FirstControlType()
        {
            return m_items[0].GetType();
        }
    }
}
