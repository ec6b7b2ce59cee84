/*
 * Builds a menu screen holding one "Edit admins" link inside a scrollable list. A click on the
 * link is passed to the owning sequence's EditAdmins, but only when that sequence is a God.
 */
using Eto.Forms;
using MinervaCore.Framework;
using System;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Main menu for GOD role
    /// </summary>
    public class GodMenu : SequenceItem
    {
        public GodMenu(Sequence parentSequence, Control parent) : base(parentSequence, parent)
        {
            SimpleLayout simpleLayout = new SimpleLayout(parent, 0.9, 0.9);

            var list = new ScrollableVerticalList(simpleLayout, 0.9, 0.9);
            var admin = new StyledLinkButton { Text = "Edit admins" };
            admin.Click += OnUpdateAdminsButtonClick;
            list.Items.Add(admin);

            // The list is placed 5% in from the top-left and takes 90% of each dimension.
            simpleLayout.AddWithRelativeSize(list, 0.05, 0.05, 0.9, 0.9);

            Content = simpleLayout;
        }

        private void OnUpdateAdminsButtonClick(object sender, EventArgs e)
        {
            God parent = m_parentSequence as God;
            // Any other sequence type makes the click a no-op.
            if (parent != null)
                parent.EditAdmins();
        }
    }
}
