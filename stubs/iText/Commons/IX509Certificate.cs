// Stand-in for iText's API (itext7, not served): the certificate interface of iText's BouncyCastle adapter.
namespace iText.Commons.Bouncycastle.Cert
{
    public interface IX509Certificate
    {
    }
}
