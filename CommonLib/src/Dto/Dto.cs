using System;
using CommonLib.Enums;

namespace CommonLib.Dto
{
    /// <summary>
    /// A client of the CA; the names pre-fill the subject of a certificate request.
    /// </summary>
    public class ClientDto
    {
        public Guid Id { get; set; }
        public string CommonName { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
        public string Locality { get; set; }
        public string Country { get; set; }
    }

    public class SubjectDto
    {
        public string CommonName { get; set; }
        /// <summary>
        /// X.500 distinguished name of the certificate request.
        /// </summary>
        public string SubjectName { get; set; }
        public int? SubjectSubTypeId { get; set; }
    }

    public class DocumentRegistryDto
    {
        public string Title { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// A certificate request of the client and, once issued, its certificate.
    /// </summary>
    public class CertificateDto
    {
        public Guid Id { get; set; }
        public int RequestId { get; set; }
        public string CommonName { get; set; }
        public string SubjectDN { get; set; }
        public PrivateKeyDeviceTypes PrivateKeyDeviceTypeId { get; set; }
        public string PrivateKeyDeviceTypeName { get; set; }
        public string PrivateKeyDeviceName { get; set; }
        public string TokenSerialNumber { get; set; }
        public int? SubjectSubTypeId { get; set; }
        public string SubjectSubTypeName { get; set; }
        /// <summary>
        /// PEM of the PKCS#10 request.
        /// </summary>
        public string CSR { get; set; }
        /// <summary>
        /// Base64 of the DER certificate.
        /// </summary>
        public string RawCertificate { get; set; }
        /// <summary>
        /// Upper-case hex, as X509Certificate2.SerialNumber gives it.
        /// </summary>
        public string SerialNumber { get; set; }
        public CertificateClientStatuses CertificateClientStatus { get; set; }
        public int CertificateClientStatusInt { get { return (int)CertificateClientStatus; } }
        public DateTime? NotBefore { get; set; }
        public DateTime? NotAfter { get; set; }
        public bool IsCertificateWrittenToSmartCard { get; set; }
    }
}
