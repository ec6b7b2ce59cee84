using Eto.Drawing;
using System;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Button with a text, at the default button size.
    /// </summary>
    public class TextButton : ButtonBase
    {
        public TextButton(string text, Action onButtonClicked) : base(onButtonClicked)
        {
            Text = text;
            Size = new Size(DefaultButtonSizeX, DefaultButtonSizeY);
        }
    }
}
