using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Dto.Request;
using CommonLib.Enums;

namespace CAClient
{
    /// <summary>
    /// Revokes or suspends (reason CertificateHold) a certificate: the CA's statement for the reason chosen is signed
    /// with the certificate itself, then the revocation action sends the signed request; closes once it succeeded.
    /// </summary>
    public partial class CertificateRevocationForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// The combo items are built from this array in this order, and the selected index is
        /// mapped straight back into it, so items must be added or reordered only here.
        /// </summary>
        private static readonly RevocationReasons[] Reasons =
        {
            RevocationReasons.KeyCompromise, RevocationReasons.AffiliationChanged, RevocationReasons.Superseded,
            RevocationReasons.CessationOfOperation, RevocationReasons.CertificateHold, RevocationReasons.Unspecified
        };
        private readonly CertificateDto _certificateDto;
        private readonly Func<CertificateDto, CertificateRevocationRequestDto, X509Certificate2, Task<bool>> _revokeCertificateAction;
        /// <summary>
        /// Stored before the signing dialog opens, because the post-signing callback reads it from
        /// here rather than from the combo box.
        /// </summary>
        private RevocationReasons _revocationReason;
        /// <summary>
        /// Set only by the post-signing callback. The form closes with OK only when the signing
        /// dialog returned OK and this is true.
        /// </summary>
        private bool _isRevoked;

        public CertificateRevocationForm(CertificateDto certificateDto, Func<CertificateDto, CertificateRevocationRequestDto, X509Certificate2, Task<bool>> revokeCertificateAction)
        {
            InitializeComponent();
            _certificateDto = certificateDto;
            _revokeCertificateAction = revokeCertificateAction;
            IconOptions.Icon = Properties.Resources.AppIcon;
            CertificateLabel.Text = $"Сертификат: {certificateDto.CommonName}, серийный номер {certificateDto.SerialNumber}";
            ReasonComboBox.Properties.Items.AddRange(Reasons.Select(x => x.DescriptionAttr()).ToArray());
        }

        private async void RevokeButton_Click(object sender, EventArgs e)
        {
            if (ReasonComboBox.SelectedIndex == -1)
            {
                Utils.MessageBoxWarning("Выберите причину отзыва сертификата.");
                return;
            }
            _revocationReason = Reasons[ReasonComboBox.SelectedIndex];
            try
            {
                Utils.LockForm(this, true);
                var reportData = await RestUtils.CreateStatementForRevokeResumeCertificateReport(new CreateStatementForRevokeResumeCertificateReportRequestDto()
                {
                    RevokeResumeAction = RevokeResumeActions.Revoke,
                    CertificateId = _certificateDto.Id
                });
                // The return leaves the form open and still runs the finally block, so the form is
                // unlocked again.
                if (reportData.IsNeedToVisitCAOffice)
                {
                    Utils.MessageBoxWarning("Вам необходимо обратиться в УЦ для отзыва сертификата.");
                    return;
                }
                var form = new DocSigningForm(reportData.ReportPdfBytes, RevokeCertificatePostSignedAction, reportData.DocumentRegistryDto.Title,
                    reportData.DocumentRegistryDto, _certificateDto, new[] { _certificateDto.SerialNumber });
                if (form.ShowDialog(this) == DialogResult.OK && _isRevoked)
                {
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при отзыве сертификата: " + ex.GetAllErrorMessages();
                CommonObject.WriteLog?.Invoke(msg);
                Utils.MessageBoxError(msg);
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        /// <summary>
        /// Passed to DocSigningForm as the action to run after signing. Its exceptions go to
        /// whoever invokes it, not to the catch in RevokeButton_Click.
        /// </summary>
        private async Task RevokeCertificatePostSignedAction(byte[] pdfSignedBytes, CertificateDto certificateDto, DocumentRegistryDto documentRegistryDto, string tokenSerialNumber, X509Certificate2 selectedCertificate)
        {
            _isRevoked = await _revokeCertificateAction(certificateDto, new CertificateRevocationRequestDto()
            {
                SerialNumber = certificateDto.SerialNumber,
                PdfSignedBytes = pdfSignedBytes,
                RevocationReason = _revocationReason,
                DocumentRegistryDto = documentRegistryDto
            }, selectedCertificate);
        }
    }
}
