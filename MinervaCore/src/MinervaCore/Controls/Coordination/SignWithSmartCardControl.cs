using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Certificates;
using System.Linq;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Signs a PDF with one of the certificates of the user's stores (where a smart card's
    /// certificates appear), listed by name when the screen is built.
    /// </summary>
    public class SignWithSmartCardControl : SignPdfControl
    {
        internal DropDown m_certificates = new DropDown();

        public SignWithSmartCardControl(Sequence parentSequence, Control parent) : base(parentSequence, parent, "Sign a PDF with a smart card")
        {
            m_certificates.DataStore = new PdfSigner().CertificatesInSmartCard().Keys.ToList();
            m_fields.Rows.Add(new TableRow(new Label() { Text = "Certificate" }, m_certificates, null));
        }

        protected override bool Sign(PdfSigner signer, string pdfFilename, string signedPdfFilename, int page, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            return signer.SignWithSmartCard(pdfFilename, signedPdfFilename, m_certificates.SelectedValue as string, page, relPosX, relPosY, relWidth, relHeight);
        }
    }
}
