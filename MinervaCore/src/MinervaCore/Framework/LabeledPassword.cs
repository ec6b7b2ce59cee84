using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Password box with a label on the left; Enter in the box raises OnEnterPressed.
    /// </summary>
    public class LabeledPassword : LabeledTextControl<PasswordBox>
    {
        public LabeledPassword(string? labelText) : base(labelText)
        {
        }
    }
}
