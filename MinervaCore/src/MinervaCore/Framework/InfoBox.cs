/*
 * Panel that shows a message with a help icon for the Info type; Warning and Error show the text
 * alone because they get no image. The label width is capped at a fraction of the parent's width,
 * minus the icon width. When the parent is missing or has no width yet, the width is left unset.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    public class InfoBox : Panel
    {
        public enum Type
        {
            Info,
            Warning,
            Error
        }

        StackLayout Stack;
        private Label m_label;

        public InfoBox(Control parent, Type type, string text, double relWidth = 1.0)
        {
            Stack = new StackLayout() { Orientation = Orientation.Horizontal };
            Stack.Style = Framework.Styles.Names.InfoText.ToString();
            Stack.Spacing = 4;

            ImageView image = null;

            switch (type)
            {
                case Type.Info: image = Utils.ImageViewFromBitmap(Resources.help); break;
                default: break;
            }

            if (image != null)
            {
                Stack.Items.Add(image);
            }

            // -1 leaves the label width unset when there is no parent or the parent has zero
            // width.
            int maxWidth = -1;

            if(parent != null)
            {
                if (parent.Size.Width > 0)
                {
                    // A parent 600 wide with relWidth 0.8 gives 480, and a 20-pixel icon brings it
                    // down to 460.
                    maxWidth = (int)(parent.Size.Width * relWidth);

                    if (image != null)
                    {
                        maxWidth -= image.Width;
                    }
                }
            }

            m_label = new Label { Width = maxWidth, Style = Framework.Styles.Names.InfoText.ToString(), Text = text };

            Stack.Items.Add(m_label);
            Content = Stack;
        }
    }
}
