using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using CommonLib.Common;
using SmartCardLib;

namespace CAClient
{
    public partial class MainForm
    {
        /// <summary>
        /// Marks each certificate of the list that the selected card holds (matched by serial number) and
        /// refreshes the grid. With no reader selected every mark is cleared.
        /// </summary>
        private void ReadSmartCardCertificates(bool isWriteResultToLog)
        {
            try
            {
                // Starts empty, so with no reader selected or a null result every certificate is
                // marked as not on the card.
                var cardCertificates = new List<X509Certificate2>();
                if (CardReadersComboBox.SelectedIndex != -1 && !string.IsNullOrWhiteSpace(CardReadersComboBox.Text))
                {
                    cardCertificates = CryptoAPI.GetCertificates(CardReadersComboBox.Text, WriteLog) ?? cardCertificates;
                }
                foreach (var certificate in _certificatesList)
                {
                    // Compared ignoring case, like the filter in DocSigningForm.
                    certificate.IsCertificateWrittenToSmartCard = cardCertificates.Any(x => string.Equals(x.SerialNumber, certificate.SerialNumber, StringComparison.OrdinalIgnoreCase));
                }
                if (isWriteResultToLog)
                {
                    WriteLog("Сертификаты смарт-карты: " + cardCertificates.Count);
                    foreach (var cert in cardCertificates)
                    {
                        WriteLog(cert.Subject + ", серийный номер " + cert.SerialNumber + ", действует до " + cert.NotAfter.ToShortDateString());
                    }
                }
                // Refreshed only after every mark is set; ValidateButtons then sees the new marks.
                CertificatesGrid.RefreshDataSource();
                ValidateButtons();
            }
            catch (Exception ex)
            {
                // Errors are only logged; marks set before the failure stay, and the grid is not
                // refreshed.
                WriteLog("Ошибка чтения сертификатов смарт-карты: " + ex.GetAllErrorMessages());
            }
        }
    }
}
