using System;
using CommonLib.Enums;

namespace CommonLib.Dto.Request
{
    public class ConfirmCertificateRequestRequestDto
    {
        /// <summary>
        /// Also placed in the URL path by RestUtils.ConfirmCertificateRequest.
        /// </summary>
        public int RequestId { get; set; }
        public byte[] PdfSignedBytes { get; set; }
        public string DocumentTitle { get; set; }
        public string DocumentRegistryCode { get; set; }
        public string TokenSerialNumber { get; set; }
    }

    /// <summary>
    /// SignHelper serializes this with XmlSerializer before signing, so renaming a property changes
    /// the signed XML the server receives.
    /// </summary>
    public class CertificateRevocationRequestDto
    {
        public string SerialNumber { get; set; }
        public byte[] PdfSignedBytes { get; set; }
        public RevocationReasons RevocationReason { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
    }

    /// <summary>
    /// Serialized and signed the same way as CertificateRevocationRequestDto.
    /// </summary>
    public class ResumePausedCertificateRequestDto
    {
        public string SerialNumber { get; set; }
        public byte[] PdfSignedBytes { get; set; }
    }

    public class CertificateSignedRequestDto
    {
        /// <summary>
        /// RestUtils.RevokeCertificate and ResumeCertificate send this as their JSON body.
        /// </summary>
        public string SignedXmlString { get; set; }
        public string TokenSerialNumber { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
    }

    public class CreateStatementForRevokeResumeCertificateReportRequestDto
    {
        public RevokeResumeActions RevokeResumeAction { get; set; }
        /// <summary>
        /// Newtonsoft writes the enum as its number by default: Revoke 0, Resume 1.
        /// </summary>
        public Guid CertificateId { get; set; }
    }
}
