/*
 * Signs PDF files with a certificate taken either from the current user's Windows certificate
 * stores or from a password-protected certificate file. iText handles the PDF, and a small
 * IExternalSignature adapter signs with the certificate's RSA private key. Store certificates are
 * listed under a friendly name derived from their subject, and only those with a private key and
 * eight digits followed by a letter in the subject are kept. Both sign methods build an iText
 * signer that writes to the output file, place a visible text signature box from page-relative
 * coordinates, and produce a detached CMS signature. Failures return false instead of throwing.
 */
using iText.Bouncycastle.X509;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Commons.Bouncycastle.Cert;
using iText.Signatures;

namespace MinervaLib.Certificates
{
    public class PdfSigner
    {
        /// <summary>
        /// Reset to null at the start of CertificatesInSmartCard and of both sign methods, so it
        /// describes only the latest call.
        /// </summary>
        public string? LastError { get; set; }
        /// <summary>
        /// Accepts only subjects containing eight digits followed by a letter. It returns the
        /// trimmed common name when a CN= value followed by a comma exists, otherwise the matched
        /// digits and letter, and null for other subjects. Example: "CN=NAME 12345678Z, C=ES" gives
        /// "NAME 12345678Z". A CN placed last has no trailing comma, so the result falls back to
        /// the digits and letter.
        /// </summary>
        private string? FriendlyName(X509Certificate2 certificate)
        {
            string subject = certificate.Subject;
            Match match = Regex.Match(subject, @"(\d{8}[a-zA-Z])");

            if (match.Success)
            {
                Match commonNameMatch = Regex.Match(subject, @"CN=([^,]+),");

                if (commonNameMatch.Success)
                {
                    return commonNameMatch.Groups[1].Value?.Trim(' ');
                }
                else
                {
                    return match.Groups[1].Value;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Keys are friendly names, so of two certificates with the same name only the later one
        /// enumerated is kept. Certificates without a private key or a friendly name are dropped.
        /// Any exception is swallowed, and the entries gathered so far are returned, possibly none.
        /// </summary>
        private Dictionary<string, X509Certificate2> CertificatesInStore(StoreName storeName, StoreLocation storeLocation)
        {
            Dictionary<string, X509Certificate2> certificates = new();
            try
            {
                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadOnly);

                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey)
                    {
                        string? friendlyName = FriendlyName(certificate);
                        if (string.IsNullOrEmpty(friendlyName))
                            continue;

                        certificates[friendlyName] = certificate;
                    }
                }

                store.Close();
            }
            catch
            {
            }

            return certificates;
        }

        /// <summary>
        /// Merges the current user's personal store with the address book store. Address book
        /// entries overwrite personal ones that share a friendly name.
        /// </summary>
        public Dictionary<string, X509Certificate2> CertificatesInSmartCard()
        {
            LastError = null;

            Dictionary<string, X509Certificate2> certificates = CertificatesInStore(StoreName.My, StoreLocation.CurrentUser);
            Dictionary<string, X509Certificate2> cardCertificates = CertificatesInStore(StoreName.AddressBook, StoreLocation.CurrentUser);

            foreach(string key in cardCertificates.Keys)
                certificates[key] = cardCertificates[key];

            return certificates;
        }

        /// <summary>
        /// Converts page-relative fractions to points, truncating each one. iText places the
        /// rectangle by its lower-left corner, so relPosY is measured from the top edge down to the
        /// box's lower edge. Example on an 842-point-high page: relPosY 0.1 and relHeight 0.05 give
        /// a box from 757 up to 799. Null captions drop the reason and location labels, and only
        /// description text is drawn at size 12.
        /// </summary>
        private PdfSignatureAppearance CreateSignatureAppearance(iText.Signatures.PdfSigner signer, int page, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            PdfSignatureAppearance appearance = signer.GetSignatureAppearance().SetReuseAppearance(false);

            int pageWidth = (int) signer.GetDocument().GetPage(page).GetPageSize().GetWidth();
            int pageHeight = (int) signer.GetDocument().GetPage(page).GetPageSize().GetHeight();

            appearance.SetReasonCaption(null);
            appearance.SetLocationCaption(null);
            appearance.SetRenderingMode(PdfSignatureAppearance.RenderingMode.DESCRIPTION);
            appearance.SetLayer2FontSize(12);

            int absPosX = (int)(pageWidth * relPosX);
            int absPosY = (int)(pageHeight * (1 - relPosY)); //Abs pos is in the lower left corner
            int absWidth = (int)(pageWidth * relWidth);
            int absHeight = (int)(pageHeight * relHeight);

            Rectangle rect = new Rectangle(absPosX, absPosY, absWidth, absHeight);
            appearance.SetPageRect(rect);
            appearance.SetPageNumber(page);

            return appearance;

        }
        /// <summary>
        /// The output file is created or truncated before the certificate lookup. page is passed
        /// through unchanged, unlike in SignWithCertFile, and must be a valid 1-based page number.
        /// </summary>
        public bool SignWithSmartCard(string pdfFilename, string signedPdfFilename, string certificateFriendlyName, int page, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            try
            {
                LastError = null;

                iText.Signatures.PdfSigner signer = new(new PdfReader(pdfFilename), new FileStream(signedPdfFilename, FileMode.Create, FileAccess.Write), new StampingProperties());
                PdfSignatureAppearance appearance = CreateSignatureAppearance(signer, page, relPosX, relPosY, relWidth, relHeight);

                X509Certificate2? cert = SmartCardCertificateByAlias(certificateFriendlyName);

                if (cert == null)
                {
                    LastError = "Not found selected certificate";
                    return false;
                }

                //https://codesigningstore.com/sign-pdf-files-with-a-code-signing-certificate#:~:text=User%20the%20following%20code%20to,private%20key%20from%20the%20certificate.
                //https://kb.itextpdf.com/itext/introduction-to-pdf-security-part-4-certificate-signing
                //https://kb.itextpdf.com/itext/digital-signatures-in-net--itext-signature-4

                var bouncyCertificate = new Org.BouncyCastle.X509.X509Certificate(
                    X509CertificateStructure.GetInstance(cert.RawData));

                // The chain holds only the signing certificate; no issuer certificates are added.
                IX509Certificate[] chain = new IX509Certificate[] { new X509CertificateBC(bouncyCertificate) };

                // Smart-card signatures use SHA-384, while certificate-file signatures use
                // SHA-256.
                X509Certificate2Signature signature = new X509Certificate2Signature(cert, "SHA384");

                // Produces a detached CMS signature with no CRL, OCSP or timestamp clients and an
                // estimated size of 0.
                signer.SignDetached(signature, chain, null, null, null, 0, iText.Signatures.PdfSigner.CryptoStandard.CMS);

                return true;
            }
            catch (Exception)
            {
                LastError = "Unhandled error signing Pdf file";
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the whole certificate list on each call and matches the alias exactly, letter
        /// case included. Returns null when no friendly name equals it.
        /// </summary>
        public X509Certificate2? SmartCardCertificateByAlias(string alias)
        {
            var certificates = CertificatesInSmartCard();
            foreach (string key in certificates.Keys)
            {
                if (key == alias)
                {
                    return certificates[alias];
                }
            }

            return null;
        }

        /// <summary>
        /// page is clamped to at least 1. If several imported certificates carry a private key, the
        /// last one is used. With none, the method returns false without setting LastError.
        /// </summary>
        public bool SignWithCertFile(string pdfFilename, string signedPdfFilename, string certificateFilename, string certificatePassword, int page, double relPosX, double relPosY, double relWidth, double relHeight)
        {
            try
            {
                LastError = null;
                page = Math.Max(1, page);

                iText.Signatures.PdfSigner signer = new(new PdfReader(pdfFilename), new FileStream(signedPdfFilename, FileMode.Create, FileAccess.Write), new StampingProperties());
                PdfSignatureAppearance appearance = CreateSignatureAppearance(signer, page, relPosX, relPosY, relWidth, relHeight);

                X509Certificate2Collection certCollection = new X509Certificate2Collection();
                certCollection.Import(certificateFilename, certificatePassword, X509KeyStorageFlags.DefaultKeySet);

                X509Certificate2? cert = null;

                foreach (var certificate in certCollection)
                {
                    if (certificate.HasPrivateKey)
                    {
                        cert = certificate;
                    }
                }

                if (cert == null) return false;

                //https://codesigningstore.com/sign-pdf-files-with-a-code-signing-certificate#:~:text=User%20the%20following%20code%20to,private%20key%20from%20the%20certificate.
                //https://kb.itextpdf.com/itext/introduction-to-pdf-security-part-4-certificate-signing
                //https://kb.itextpdf.com/itext/digital-signatures-in-net--itext-signature-4

                var bouncyCertificate = new Org.BouncyCastle.X509.X509Certificate(
                    X509CertificateStructure.GetInstance(cert.RawData));

                IX509Certificate[] chain = new IX509Certificate[] { new X509CertificateBC(bouncyCertificate) };

                X509Certificate2Signature signature = new X509Certificate2Signature(cert, "SHA256");

                signer.SignDetached(signature, chain, null, null, null, 0, iText.Signatures.PdfSigner.CryptoStandard.CMS);

                return true;
            }
            catch (Exception)
            {
                LastError = "Unhandled error signing Pdf file";
                return false;
            }
        }
    }

    /// <summary>
    /// Adapts an X509Certificate2 that has an RSA private key to iText's IExternalSignature, so
    /// iText can request raw signatures over the data it prepares.
    /// </summary>
    public class X509Certificate2Signature : IExternalSignature
    {
        private string hashAlgorithm;

        private string encryptionAlgorithm;

        private X509Certificate2 certificate;

        /// <summary>
        /// Throws when the certificate has no private key. The hash name is turned by
        /// DigestAlgorithms into the form iText allows, and the encryption algorithm is fixed to
        /// RSA.
        /// </summary>
        public X509Certificate2Signature(X509Certificate2 certificate, string hashAlgorithm)
        {
            if (!certificate.HasPrivateKey)
                throw new ArgumentException("No private key.");

            this.certificate = certificate;

            this.hashAlgorithm = DigestAlgorithms.GetDigest(DigestAlgorithms.GetAllowedDigest(hashAlgorithm));

            this.encryptionAlgorithm = "RSA";
        }

        /// <summary>
        /// Hashes and signs message with the stored algorithm using PKCS#1 v1.5 padding. Only RSA
        /// keys fit, matching the fixed "RSA" name.
        /// </summary>
        public virtual byte[] Sign(byte[] message)
        {
            var rsa = this.certificate.GetRSAPrivateKey();

            return rsa.SignData(message, new System.Security.Cryptography.HashAlgorithmName(this.hashAlgorithm), System.Security.Cryptography.RSASignaturePadding.Pkcs1);
        }

        public virtual string GetHashAlgorithm()
        {
            return this.hashAlgorithm;
        }

        public virtual string GetEncryptionAlgorithm()
        {
            return this.encryptionAlgorithm;
        }

        public string GetDigestAlgorithmName()
        {
            return hashAlgorithm;
        }

        public string GetSignatureAlgorithmName()
        {
            return encryptionAlgorithm;
        }

        /// <summary>
        /// No mechanism parameters are supplied; PKCS#1 v1.5 padding takes none.
        /// </summary>
        public ISignatureMechanismParams GetSignatureMechanismParameters()
        {
            return null;
        }
    }
}
