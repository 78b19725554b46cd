using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Serialization;
using CommonLib.Dto.Request;

namespace CAClient
{
    /// <summary>
    /// The requests that change a certificate's status, as XML with an enveloped XML signature made with the
    /// private key of the given certificate, which the signature's KeyInfo carries.
    /// </summary>
    public static class SignHelper
    {
        public static string CreateCertificateRevocationRequestSignedXmlString(CertificateRevocationRequestDto dto, X509Certificate2 certificate)
        {
            return CreateSignedXmlString(dto, certificate);
        }

        public static string CreateCertificateResumeRequestSignedXmlString(ResumePausedCertificateRequestDto dto, X509Certificate2 certificate)
        {
            return CreateSignedXmlString(dto, certificate);
        }

        private static string CreateSignedXmlString<T>(T dto, X509Certificate2 certificate)
        {
            // The XML is kept exactly as serialized, so the digest covers the same text that is
            // sent; any whitespace change after signing breaks verification.
            var document = new XmlDocument { PreserveWhitespace = true };
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, dto);
                document.LoadXml(writer.ToString());
            }
            var signedXml = new SignedXml(document) { SigningKey = certificate.PrivateKey };
            // The empty URI covers the whole document; the enveloped transform leaves out the
            // Signature element, so appending it below does not change the digest.
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();
            // This must be the last change to the document; anything altered after
            // ComputeSignature no longer matches the signature.
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            return document.OuterXml;
        }
    }
}
