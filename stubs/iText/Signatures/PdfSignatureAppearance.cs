// Stand-in for iText's API (itext7, not served): where the signature is shown and its text size.
using iText.Kernel.Geom;

namespace iText.Signatures
{
    /// <summary>
    /// The signature is always drawn as its description (signer and date), with no reason or
    /// location lines, and a new appearance is made each time; so the setters of those only
    /// answer this appearance.
    /// </summary>
    public class PdfSignatureAppearance
    {
        public enum RenderingMode
        {
            DESCRIPTION
        }

        internal Rectangle PageRect { get; private set; } = new Rectangle(0, 0, 0, 0);
        internal int PageNumber { get; private set; } = 1;
        internal float Layer2FontSize { get; private set; } = 12;

        public PdfSignatureAppearance SetReuseAppearance(bool reuseAppearance) => this;

        public PdfSignatureAppearance SetReasonCaption(string? reasonCaption) => this;

        public PdfSignatureAppearance SetLocationCaption(string? locationCaption) => this;

        public PdfSignatureAppearance SetRenderingMode(RenderingMode renderingMode) => this;

        public PdfSignatureAppearance SetLayer2FontSize(float fontSize)
        {
            Layer2FontSize = fontSize;
            return this;
        }

        /// <summary>
        /// The rectangle in PDF units, from the page's lower left corner.
        /// </summary>
        public PdfSignatureAppearance SetPageRect(Rectangle pageRect)
        {
            PageRect = pageRect;
            return this;
        }

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        public PdfSignatureAppearance SetPageNumber(int pageNumber)
        {
            PageNumber = pageNumber;
            return this;
        }
    }
}
