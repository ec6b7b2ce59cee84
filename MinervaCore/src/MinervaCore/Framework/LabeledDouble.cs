using Eto.Drawing;
using MinervaLib.Utils;
using System;


namespace MinervaCore.Framework
{
    /// <summary>
    /// Number field. Invalid text colours the label during validation.
    /// </summary>
    public class LabeledDouble : LabeledTextBox
    {
        public LabeledDouble(string labelText = null) : base(labelText)
        {
            m_textBox.Width = DefaultNumberTextSize;
            m_textBox.TextChanged += Validate;
        }

        public override bool IsValid()
        {
            bool valid = Numbers.TryParseDouble(TextBox.Text, out _);
            if (valid) m_label.TextColor = Framework.Styles.Valid;
            else m_label.TextColor = Framework.Styles.Invalid;
            return valid;
        }

        /// <summary>
        /// Returns 0 for text that is not valid, so it cannot be told apart from an entered 0.
        /// </summary>
        public double Value()
        {
            double result;
            if (Numbers.TryParseDouble(TextBox.Text, out result))
            {
                return result;
            }
            return 0;
        }
    }
}
