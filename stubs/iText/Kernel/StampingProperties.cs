// Stand-in for iText's API (itext7, not served): the stamping options, of which the callers set none.
namespace iText.Kernel.Pdf
{
    public class StampingProperties
    {
    }
}
