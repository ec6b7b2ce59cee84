// Stand-in for iText's API (itext7, not served): names the PDF file a PdfSigner reads.
namespace iText.Kernel.Pdf
{
    public class PdfReader
    {
        internal string Filename { get; }

        public PdfReader(string filename)
        {
            Filename = filename;
        }
    }
}
