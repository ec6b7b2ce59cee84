using Eto.Drawing;
using Eto.Forms;

namespace MinervaCore.Framework
{
    /// <summary>
    /// Fixed-size dialog whose content is a SimpleLayout of that size.
    /// </summary>
    public class StyledDialog : Dialog
    {
        public SimpleLayout ContentLayout { get; }

        public StyledDialog(string title, Size size)
        {
            Title = title;
            ClientSize = size;
            Resizable = false;
            ContentLayout = new SimpleLayout(size);
            Content = ContentLayout;
        }
    }
}
