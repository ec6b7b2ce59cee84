// Stand-in for iText's API (itext7, not served): digest names and their object identifiers.
using Org.BouncyCastle.Security;

namespace iText.Signatures
{
    public static class DigestAlgorithms
    {
        /// <summary>
        /// The name of the digest with that object identifier, without hyphens: "SHA256".
        /// </summary>
        public static string GetDigest(string oid)
        {
            return DigestUtilities.GetAlgorithmName(new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid)).Replace("-", "");
        }

        /// <summary>
        /// The object identifier of the named digest ("SHA256", "SHA-256"); null for an unknown name.
        /// </summary>
        public static string GetAllowedDigest(string name)
        {
            return DigestUtilities.GetObjectIdentifier(name)?.Id;
        }
    }
}
