using System;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Row of a label and its value controls; subclasses say whether the value is valid.
    /// </summary>
    public class LabeledProperty : StackLayout
    {
        public const int DefaultLabelSize = 200;
        public const int DefaultCheckSize = 20;
        public const int DefaultButtonSize = 24;
        public const int DefaultNumberTextSize = 60;

        public LabeledProperty()
        {
            Orientation = Orientation.Horizontal;
            VerticalContentAlignment = VerticalAlignment.Center;
            Spacing = 10;
        }

        public virtual bool IsValid()
        {
            return true;
        }

        protected virtual void SetValidationColor(bool valid)
        {
        }

        public void Validate(object? sender, EventArgs e)
        {
            SetValidationColor(IsValid());
        }
    }
}
