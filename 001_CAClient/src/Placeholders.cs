using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CommonLib.Dto;
using CommonLib.Dto.Request;

namespace CAClient
{
    // Placeholders: the forms and the signing helper that MainForm calls for the certificate-workflow
    // jobs are not written yet. Each has only the constructor or method MainForm calls, and refuses;
    // MainForm's handlers log the refusal.

    public class CertificateRequestForm : DevExpress.XtraEditors.XtraForm
    {
        public CertificateRequestForm(Func<SubjectDto, string, Task<bool>> createCertificateRequestAction, ClientDto clientDto)
        {
            throw new NotImplementedException();
        }
    }

    public class DocSigningForm : DevExpress.XtraEditors.XtraForm
    {
        public DocSigningForm(byte[] pdfBytes, Func<byte[], CertificateDto, DocumentRegistryDto, string, X509Certificate2, Task> postSignedAction,
            string documentTitle, DocumentRegistryDto documentRegistryDto, CertificateDto certificateDto, string[] validSerialNumbers)
        {
            throw new NotImplementedException();
        }
    }

    public class PreviewPdfDocumentForm : DevExpress.XtraEditors.XtraForm
    {
        public PreviewPdfDocumentForm(byte[] pdfBytes, string documentTitle)
        {
            throw new NotImplementedException();
        }
    }

    public class CertificateRevocationForm : DevExpress.XtraEditors.XtraForm
    {
        public CertificateRevocationForm(CertificateDto certificateDto, Func<CertificateDto, CertificateRevocationRequestDto, X509Certificate2, Task<bool>> revokeCertificateAction)
        {
            throw new NotImplementedException();
        }
    }

    public static class SignHelper
    {
        public static string CreateCertificateRevocationRequestSignedXmlString(CertificateRevocationRequestDto dto, X509Certificate2 certificate)
        {
            throw new NotImplementedException();
        }

        public static string CreateCertificateResumeRequestSignedXmlString(ResumePausedCertificateRequestDto dto, X509Certificate2 certificate)
        {
            throw new NotImplementedException();
        }
    }
}
