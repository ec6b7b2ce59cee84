using System;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// One screen of a Sequence.
    /// </summary>
    public class SequenceItem : Panel
    {
        protected Sequence m_parentSequence;

        /// <summary>
        /// Screen that GoBack shows; when null, GoBack shows the sequence's first screen.
        /// </summary>
        public Type? PreviousControl { get; set; }

        public SequenceItem(Sequence parentSequence, Control parent)
        {
            m_parentSequence = parentSequence;
        }

        /// <summary>
        /// What a Back button does: shows PreviousControl, or the sequence's first screen (its menu).
        /// </summary>
        public void GoBack()
        {
            m_parentSequence.SetActiveControl(PreviousControl ?? m_parentSequence.FirstControlType());
        }
    }
}
