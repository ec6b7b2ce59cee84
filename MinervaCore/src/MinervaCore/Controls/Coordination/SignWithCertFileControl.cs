/*
 * Adds a certificate-file row, with a Browse button limited to .p12 and .pfx, and a password row
 * to the shared fields, and signs by handing their current text and the shared page and box values
 * to the signer.
 */
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Certificates;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Signs a PDF with the private key of a certificate file (.p12 or .pfx) and its password.
    /// </summary>
    public class SignWithCertFileControl : SignPdfControl
    {
        internal LabeledTextBox m_certificateFile = new LabeledTextBox("Certificate file");
        internal LabeledPassword m_password = new LabeledPassword("Certificate password");

        public SignWithCertFileControl(Sequence parentSequence, Control parent) : base(parentSequence, parent, "Sign a PDF with a certificate file")
        {
            m_fields.Rows.Add(new TableRow(m_certificateFile, new TextButton("Browse", () => PickFile(m_certificateFile, "Certificate", ".p12", ".pfx")), null));
            m_fields.Rows.Add(new TableRow(m_password));
        }

        protected override bool Sign(PdfSigner signer, string pdfFilename, string signedPdfFilename, int page, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            // Both fields are read at signing time, so a file or password changed after browsing
            // is the one used.
            return signer.SignWithCertFile(pdfFilename, signedPdfFilename, m_certificateFile.TextBox.Text, m_password.TextBox.Text, page, relPosX, relPosY, relWidth, relHeight);
        }
    }
}
