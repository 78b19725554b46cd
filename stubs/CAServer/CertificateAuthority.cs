// Part of the CA server stand-in: the certificate authority's own work. It issues certificates for PKCS#10
// requests with the root whose key is root-ca.key (the root the client installs, ROOT_PMR_CA.cer), checks the
// CMS signature of a signed document and the XML signature of a signed request, writes its reports as small
// one-page PDF documents (Helvetica, Latin text), and its CRL of the revoked and suspended certificates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Extension;

namespace CAServer
{
    static class CertificateAuthority
    {
        static readonly SecureRandom Random = new SecureRandom();
        static X509Certificate _root;
        static AsymmetricKeyParameter _rootKey;
        static string _crlUrl;
        static int _crlNumber;

        /// <summary>Loads the root; crlUrl is where the CRL is served, named in each certificate issued.</summary>
        public static void Load(string folder, string crlUrl)
        {
            _crlUrl = crlUrl;
            _root = new X509CertificateParser().ReadCertificate(File.ReadAllBytes(Path.Combine(folder, "ROOT_PMR_CA.cer")));
            using (var reader = File.OpenText(Path.Combine(folder, "root-ca.key")))
            {
                _rootKey = (AsymmetricKeyParameter)new PemReader(reader).ReadObject();
            }
        }

        /// <summary>The request of a PEM CSR, or null when its signature does not verify.</summary>
        public static Pkcs10CertificationRequest ReadRequest(string csrPem)
        {
            string base64 = string.Concat((csrPem ?? "").Split('\n').Where(x => !x.StartsWith("-----")).Select(x => x.Trim()));
            var csr = new Pkcs10CertificationRequest(Convert.FromBase64String(base64));
            return csr.Verify() ? csr : null;
        }

        /// <summary>The DER of a two-year certificate for the request's subject and key, signed by the root.</summary>
        public static byte[] Issue(Pkcs10CertificationRequest csr)
        {
            var serialNumber = new byte[8];
            Random.NextBytes(serialNumber);
            serialNumber[0] = (byte)(serialNumber[0] & 0x7F | 0x10);
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(new BigInteger(1, serialNumber));
            generator.SetIssuerDN(_root.SubjectDN);
            generator.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
            generator.SetPublicKey(csr.GetPublicKey());
            generator.AddExtension(X509Extensions.KeyUsage, true, new KeyUsage(KeyUsage.DigitalSignature | KeyUsage.NonRepudiation | KeyUsage.KeyEncipherment));
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, false, new ExtendedKeyUsage(KeyPurposeID.IdKPClientAuth, KeyPurposeID.IdKPEmailProtection));
            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(_root));
            generator.AddExtension(X509Extensions.SubjectKeyIdentifier, false, new SubjectKeyIdentifierStructure(csr.GetPublicKey()));
            generator.AddExtension(X509Extensions.CrlDistributionPoints, false, new CrlDistPoint(new[] { new DistributionPoint(new DistributionPointName(new GeneralNames(new GeneralName(GeneralName.UniformResourceIdentifier, _crlUrl))), null, null) }));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", _rootKey)).GetEncoded();
        }

        /// <summary>
        /// The DER of the root's CRL, valid for an hour, listing the certificates with their revocation date and
        /// reason (a suspended one's is certificate hold).
        /// </summary>
        public static byte[] Crl(IEnumerable<StoredCertificate> revoked)
        {
            var generator = new X509V2CrlGenerator();
            generator.SetIssuerDN(_root.SubjectDN);
            generator.SetThisUpdate(DateTime.UtcNow);
            generator.SetNextUpdate(DateTime.UtcNow.AddHours(1));
            foreach (var certificate in revoked)
            {
                generator.AddCrlEntry(new BigInteger(certificate.SerialNumber, 16), certificate.RevocationDate ?? certificate.NotBefore.Value, (int)certificate.RevocationReason);
            }
            generator.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifierStructure(_root));
            generator.AddExtension(X509Extensions.CrlNumber, false, new CrlNumber(BigInteger.ValueOf(++_crlNumber)));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", _rootKey)).GetEncoded();
        }

        /// <summary>
        /// The DER of the certificate that signed the CMS SignedData, when the signature verifies and the signed
        /// content is the document; else null.
        /// </summary>
        public static byte[] DocumentSigner(byte[] signedBytes, byte[] document)
        {
            var cms = new CmsSignedData(signedBytes);
            foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
            {
                foreach (X509Certificate certificate in cms.GetCertificates("Collection").GetMatches(signer.SignerID))
                {
                    if (signer.Verify(certificate) && ((byte[])cms.SignedContent.GetContent()).SequenceEqual(document))
                        return certificate.GetEncoded();
                }
            }
            return null;
        }

        /// <summary>
        /// The DER of the certificate in the KeyInfo of the XML's enveloped signature, when the signature covers
        /// the whole document and verifies with it; else null.
        /// </summary>
        public static byte[] XmlSigner(XmlDocument document)
        {
            var signature = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl).OfType<XmlElement>().FirstOrDefault();
            if (signature == null)
                return null;
            var signedXml = new SignedXml(document);
            signedXml.LoadXml(signature);
            var certificate = signedXml.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(x => x.Certificates.Cast<System.Security.Cryptography.X509Certificates.X509Certificate2>()).FirstOrDefault();
            bool isWholeDocument = signedXml.SignedInfo.References.Cast<Reference>().All(x => x.Uri == "");
            return certificate != null && isWholeDocument && signedXml.CheckSignature(certificate, true) ? certificate.RawData : null;
        }

        /// <summary>A one-page PDF with the lines (ASCII) from the top down.</summary>
        public static byte[] Pdf(params string[] lines)
        {
            var content = new StringBuilder("BT /F1 12 Tf 50 780 Td 18 TL\n");
            foreach (string line in lines)
            {
                content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
            }
            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
                $"<< /Length {content.Length} >>\nstream\n{content}\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (int offset in offsets)
            {
                pdf.Append($"{offset:D10} 00000 n \n");
            }
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }
    }
}
