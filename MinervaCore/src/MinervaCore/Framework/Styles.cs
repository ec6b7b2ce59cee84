using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Named Eto styles of the program's controls, and the colours and font they share.
    /// </summary>
    public static class Styles
    {
        public enum Names
        {
            Button,
            MouseOnButton,
            MouseOffButton,
            PropertyLabel,
            PropertyValue,
            InfoText
        }

        public static Color Valid { get; } = Colors.Black;
        public static Color Invalid { get; } = Colors.Red;

        public static string MainFont()
        {
            return FontFamilies.SansFamilyName;
        }

        /// <summary>
        /// Registers one Eto style per name; a control takes it when its Style is set to the name.
        /// </summary>
        public static void AddBasicStyles()
        {
            Eto.Style.Add<CommonControl>(Names.Button.ToString(), control =>
            {
                control.Font = new Font(MainFont(), 10);
            });
            Eto.Style.Add<Control>(Names.MouseOnButton.ToString(), control =>
            {
                control.BackgroundColor = Colors.LightSteelBlue;
            });
            Eto.Style.Add<Control>(Names.MouseOffButton.ToString(), control =>
            {
                control.BackgroundColor = Colors.Transparent;
            });
            Eto.Style.Add<CommonControl>(Names.PropertyLabel.ToString(), control =>
            {
                control.Font = new Font(MainFont(), 10, FontStyle.Bold);
            });
            Eto.Style.Add<CommonControl>(Names.PropertyValue.ToString(), control =>
            {
                control.Font = new Font(MainFont(), 10);
            });
            Eto.Style.Add<Label>(Names.InfoText.ToString(), label =>
            {
                label.Font = new Font(MainFont(), 10, FontStyle.Italic);
                label.Wrap = WrapMode.Word;
            });
        }
    }
}
