/*
 * Eto button that runs a supplied Action on mouse-down and swaps between hover and non-hover style
 * names as the pointer enters and leaves. Id is write-only and passes through to the control's ID.
 */
using Eto.Drawing;
using Eto.Forms;
using System;


namespace MinervaCore.Framework
{
    public class ButtonBase : Button
    {
        public const int DefaultButtonSizeX = 110;
        public const int DefaultButtonSizeY = 40;

        private Action m_onButtonClicked;

        public string Id { set { ID = value; } }

        public ButtonBase(Action onButtonClicked)
        {
            m_onButtonClicked = onButtonClicked;
            // The action runs on MouseDown rather than on a click event, so it fires as soon as
            // the button is pressed.
            MouseDown += OnButtonClicked;
            MouseEnter += OnEnter;
            MouseLeave += OnLeave;
            Style = Styles.Names.Button.ToString();
        }

        private void OnLeave(object sender, MouseEventArgs e)
        {
            Style = Styles.Names.MouseOffButton.ToString();
        }

        private void OnEnter(object sender, MouseEventArgs e)
        {
            Style = Styles.Names.MouseOnButton.ToString();
        }

        private void OnButtonClicked(object sender, MouseEventArgs e)
        {
            // A null action makes the button only show the hover styles.
            if (m_onButtonClicked != null)
            {
                m_onButtonClicked();
            }
        }

        public void Enable(bool enable)
        {
            this.Enabled = enable;
        }
    }
}
