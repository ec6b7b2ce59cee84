// Stand-in for iText's API (itext7, not served): signs a PDF with a detached CMS signature, built with
// BouncyCastle from the signature value an IExternalSignature gives, embedded with PDFsharp's
// DigitalSignatureHandler.
using iText.Bouncycastle.X509;
using iText.Commons.Bouncycastle.Cert;
using iText.Kernel.Pdf;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Utilities.Collections;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;
using PdfSharp.Fonts;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;

namespace iText.Signatures
{
    public class PdfSigner
    {
        public enum CryptoStandard
        {
            CMS
        }

        // Room kept for the signature when the caller gives no estimate, as iText does.
        private const int DefaultEstimatedSize = 8192;

        private readonly iText.Kernel.Pdf.PdfDocument m_document;
        private readonly Stream m_outputStream;
        private readonly PdfSignatureAppearance m_appearance = new PdfSignatureAppearance();

        public PdfSigner(iText.Kernel.Pdf.PdfReader reader, Stream outputStream, StampingProperties properties)
        {
            m_document = new iText.Kernel.Pdf.PdfDocument(PdfSharp.Pdf.IO.PdfReader.Open(reader.Filename, PdfDocumentOpenMode.Modify));
            m_outputStream = outputStream;
        }

        public PdfSignatureAppearance GetSignatureAppearance() => m_appearance;

        public iText.Kernel.Pdf.PdfDocument GetDocument() => m_document;

        /// <summary>
        /// Writes the signed PDF to the output stream and closes it. The CMS signature covers the
        /// PDF's byte range and holds the chain's certificates; no CRL, OCSP or timestamp is added.
        /// </summary>
        public void SignDetached(IExternalSignature externalSignature, IX509Certificate[] chain, ICollection<ICrlClient>? crlList, IOcspClient? ocspClient, ITSAClient? tsaClient, int estimatedSize, CryptoStandard sigtype)
        {
            var certificates = chain.Select(c => ((X509CertificateBC)c).Certificate).ToList();
            var signer = new CmsSigner(externalSignature, certificates, estimatedSize > 0 ? estimatedSize : DefaultEstimatedSize);
            var rect = m_appearance.PageRect;
            var options = new DigitalSignatureOptions
            {
                PageIndex = m_appearance.PageNumber - 1,
                Rectangle = new XRect(rect.X, rect.Y, rect.GetWidth(), rect.GetHeight()),
                AppearanceHandler = new DescriptionAppearance(signer.CertificateName, m_appearance.Layer2FontSize)
            };
            DigitalSignatureHandler.ForDocument(m_document.Document, signer, options);

            // PDFsharp reads back what it wrote to sign it, so it writes into memory first.
            var signed = new MemoryStream();
            m_document.Document.Save(signed);
            m_outputStream.Write(signed.ToArray());
            m_outputStream.Dispose();
        }

        private class CmsSigner : IDigitalSigner
        {
            private readonly IExternalSignature m_externalSignature;
            private readonly List<Org.BouncyCastle.X509.X509Certificate> m_certificates;
            private readonly int m_estimatedSize;

            public CmsSigner(IExternalSignature externalSignature, List<Org.BouncyCastle.X509.X509Certificate> certificates, int estimatedSize)
            {
                m_externalSignature = externalSignature;
                m_certificates = certificates;
                m_estimatedSize = estimatedSize;
            }

            public string CertificateName => string.Join(", ", m_certificates[0].SubjectDN.GetValueList(X509Name.CN));

            public Task<int> GetSignatureSizeAsync() => Task.FromResult(m_estimatedSize);

            public Task<byte[]> GetSignatureAsync(Stream stream)
            {
                // PDFsharp hands over its ranged stream where writing left it, and that stream cannot
                // tell whether it seeks: it is rewound and copied with a given buffer size.
                var content = new MemoryStream();
                stream.Position = 0;
                stream.CopyTo(content, 81920);

                var generator = new CmsSignedDataGenerator();
                generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder().Build(new ExternalSignatureFactory(m_externalSignature), m_certificates[0]));
                generator.AddCertificates(CollectionUtilities.CreateStore(m_certificates));
                var signedData = generator.Generate(new CmsProcessableByteArray(content.ToArray()), false);
                return Task.FromResult(signedData.GetEncoded());
            }
        }

        /// <summary>
        /// Gives BouncyCastle the signature value from the external signature.
        /// </summary>
        private class ExternalSignatureFactory : ISignatureFactory
        {
            private readonly IExternalSignature m_externalSignature;

            public ExternalSignatureFactory(IExternalSignature externalSignature)
            {
                m_externalSignature = externalSignature;
            }

            public object AlgorithmDetails => Org.BouncyCastle.Operators.Utilities.DefaultSignatureAlgorithmFinder.Instance.Find(
                m_externalSignature.GetDigestAlgorithmName() + "WITH" + m_externalSignature.GetSignatureAlgorithmName());

            public IStreamCalculator<IBlockResult> CreateCalculator() => new ExternalSignatureCalculator(m_externalSignature);
        }

        private class ExternalSignatureCalculator : IStreamCalculator<IBlockResult>
        {
            private readonly IExternalSignature m_externalSignature;
            private readonly MemoryStream m_stream = new MemoryStream();

            public ExternalSignatureCalculator(IExternalSignature externalSignature)
            {
                m_externalSignature = externalSignature;
            }

            public Stream Stream => m_stream;

            public IBlockResult GetResult() => new SimpleBlockResult(m_externalSignature.Sign(m_stream.ToArray()));
        }

        /// <summary>
        /// Draws who signed and when, at the given size. The text needs a font: it is drawn only when
        /// the program has given PDFsharp a font resolver; otherwise the signature field is left blank.
        /// </summary>
        private class DescriptionAppearance : IAnnotationAppearanceHandler
        {
            private readonly string m_signerName;
            private readonly float m_fontSize;

            public DescriptionAppearance(string signerName, float fontSize)
            {
                m_signerName = signerName;
                m_fontSize = fontSize;
            }

            public void DrawAppearance(XGraphics gfx, XRect rect)
            {
                if (GlobalFontSettings.FontResolver == null)
                    return;

                string text = $"Digitally signed by {m_signerName}\nDate: {DateTime.Now:yyyy.MM.dd HH:mm:ss zzz}";
                new XTextFormatter(gfx).DrawString(text, new XFont("Arial", m_fontSize), XBrushes.Black,
                    new XRect(0, 0, rect.Width, rect.Height), XStringFormats.TopLeft);
            }
        }
    }
}
