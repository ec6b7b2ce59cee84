// Stand-in for iText's API (itext7, not served): iText's wrapper of a BouncyCastle certificate.
using iText.Commons.Bouncycastle.Cert;

namespace iText.Bouncycastle.X509
{
    public class X509CertificateBC : IX509Certificate
    {
        internal Org.BouncyCastle.X509.X509Certificate Certificate { get; }

        public X509CertificateBC(Org.BouncyCastle.X509.X509Certificate certificate)
        {
            Certificate = certificate;
        }
    }
}
