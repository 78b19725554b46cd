using System.Collections.Generic;
using CommonLib.Enums;

namespace CommonLib.Dto.Result
{
    public class AddCertificateRequestToCAResultDto
    {
        public int RequestId { get; set; }
        public string WarningMessage { get; set; }
        /// <summary>
        /// PDF of the application to sign.
        /// </summary>
        public List<byte> ReportBody { get; set; }
        public string DocumentTitle { get; set; }
        public string DocumentRegistryCode { get; set; }
    }

    public class PushCertificateRequestResultDto
    {
        public int RequestId { get; set; }
        public string WarningMessage { get; set; }
        public bool IsCertificateApproved { get; set; }
        /// <summary>
        /// Arrives as a number by default, 0 or 1 in the enum's declared order.
        /// </summary>
        public ReportsDocumentsTypes ReportsDocumentsType { get; set; }
        public byte[] ReportBody { get; set; }
        public string DocumentTitle { get; set; }
        public string DocumentRegistryCode { get; set; }
    }

    public class ConfirmCertificateRequestResultDto
    {
        public byte[] BillReportPdfBytes { get; set; }
    }

    public class CreateStatementForRevokeResumeCertificateReportResultDto
    {
        public bool IsNeedToVisitCAOffice { get; set; }
        public DocumentRegistryDto DocumentRegistryDto { get; set; }
        public byte[] ReportPdfBytes { get; set; }
    }

    public class SoftVersionDto
    {
        public string Version { get; set; }
    }
}
