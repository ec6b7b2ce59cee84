// Stand-in for iText's API (itext7, not served): a PDF opened with PDFsharp, giving its pages' sizes.
using iText.Kernel.Geom;

namespace iText.Kernel.Pdf
{
    public class PdfDocument
    {
        internal PdfSharp.Pdf.PdfDocument Document { get; }

        internal PdfDocument(PdfSharp.Pdf.PdfDocument document)
        {
            Document = document;
        }

        /// <summary>
        /// Pages are numbered from 1.
        /// </summary>
        public PdfPage GetPage(int pageNum)
        {
            return new PdfPage(Document.Pages[pageNum - 1]);
        }
    }

    public class PdfPage
    {
        private readonly PdfSharp.Pdf.PdfPage m_page;

        internal PdfPage(PdfSharp.Pdf.PdfPage page)
        {
            m_page = page;
        }

        /// <summary>
        /// The page's media box.
        /// </summary>
        public Rectangle GetPageSize()
        {
            var box = m_page.MediaBox;
            return new Rectangle((float)box.X1, (float)box.Y1, (float)box.Width, (float)box.Height);
        }
    }
}
