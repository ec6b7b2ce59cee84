/*
 * Date entry made of a right-aligned label and three text boxes for day, month and year. Every
 * text change is wired to the inherited Validate, and this class supplies IsValid, which checks
 * the ranges, and SetValidationColor, which colours the label. Value turns the boxes into a
 * DateTime and falls back to DateTime.MinValue when that is not possible.
 */
using System;
using Eto.Forms;


namespace MinervaCore.Framework
{
    public class LabeledDate : LabeledProperty
    {
        Label m_label;
        TextBox m_day;
        TextBox m_month;
        TextBox m_year;

        public Label Label
        {
            get
            {
                return m_label;
            }
        }

        public TextBox Day
        {
            get
            {
                return m_day;
            }
        }

        public TextBox Month
        {
            get
            {
                return m_month;
            }
        }

        public TextBox Year
        {
            get
            {
                return m_year;
            }
        }

        /// <summary>
        /// The label gets the bare id and the boxes get suffixed ones; "Birth" gives "BirthDay",
        /// "BirthMonth" and "BirthYear".
        /// </summary>
        public string Id { set { m_label.ID = value; m_day.ID = value + "Day"; m_month.ID = value + "Month"; m_year.ID = value + "Year"; } }

        public LabeledDate()
        {
            m_label = new Label() { TextAlignment = TextAlignment.Right };
            m_label.Size = new Eto.Drawing.Size(DefaultLabelSize, -1);
            // MaxLength caps the boxes at 2, 2 and 4 characters but does not limit them to digits;
            // IsValid rejects text that is not a number.
            m_day = new TextBox() { MaxLength = 2 };
            m_day.Size = new Eto.Drawing.Size(DefaultNumberTextSize, -1);
            m_month = new TextBox() { MaxLength = 2 };
            m_month.Size = new Eto.Drawing.Size(DefaultNumberTextSize, -1);
            m_year = new TextBox() { MaxLength = 4 };
            m_year.Size = new Eto.Drawing.Size(DefaultNumberTextSize, -1);

            Items.Add(m_label);
            Items.Add(m_day);
            Items.Add(m_month);
            Items.Add(m_year);

            m_day.TextChanged += Validate;
            m_month.TextChanged += Validate;
            m_year.TextChanged += Validate;
        }

        public override bool IsValid()
        {
            int day;
            int month;
            int year;
            // Day must be 1 to 31 whatever the month, month 1 to 12, and year from 1901 through
            // three years after the current year. The && chain stops at the first failed parse.
            bool valid = Int32.TryParse(m_day.Text, out day) &&
                Int32.TryParse(m_month.Text, out month) &&
                Int32.TryParse(m_year.Text, out year) && 
                0 < day && day <= 31 &&
                0 < month && month < 13 &&
                1900 < year && year < DateTime.Now.Year + 4;

            return valid;
        }

        protected override void SetValidationColor(bool valid)
        {
            if (valid)
            {
                m_label.TextColor = Framework.Styles.Valid;
            }
            else
            {
                m_label.TextColor = Framework.Styles.Invalid;
            }
        }

        public DateTime Value()
        {
            try
            {
                int day;
                int month;
                int year;
                // Parses again because IsValid does not hand back the numbers it parsed.
                if (IsValid() &&
                    Int32.TryParse(m_day.Text, out day) &&
                    Int32.TryParse(m_month.Text, out month) &&
                    Int32.TryParse(m_year.Text, out year))
                {
                    // A day that is in range but not in the month, such as 31 with month 2, passes
                    // IsValid; the constructor then throws, and the catch below returns the
                    // default.
                    return new DateTime(year, month, day);
                }
            }
            catch (Exception) { }

            // new DateTime() equals DateTime.MinValue, which callers get for any invalid or
            // impossible entry.
            return new DateTime();
        }
    }
}
