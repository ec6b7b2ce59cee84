using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Link button in the program's main font.
    /// </summary>
    public class StyledLinkButton : LinkButton
    {
        public StyledLinkButton()
        {
            Font = new Font(Styles.MainFont(), 11);
        }
    }
}
