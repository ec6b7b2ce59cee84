// Stand-in for iText's API (itext7, not served): the signing interfaces PdfSigner.cs names.
namespace iText.Signatures
{
    /// <summary>
    /// Signs the bytes given (for CMS, the DER encoding of the signed attributes) with the digest
    /// and signature algorithms it names.
    /// </summary>
    public interface IExternalSignature
    {
        string GetDigestAlgorithmName();
        string GetSignatureAlgorithmName();
        ISignatureMechanismParams GetSignatureMechanismParameters();
        byte[] Sign(byte[] message);
    }

    public interface ISignatureMechanismParams
    {
    }

    public interface ICrlClient
    {
    }

    public interface IOcspClient
    {
    }

    public interface ITSAClient
    {
    }
}
