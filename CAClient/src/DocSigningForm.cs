using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Enums;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509.Store;
using SmartCardLib;

namespace CAClient
{
    /// <summary>
    /// Shows a document and signs it (CMS, the PDF inside) with a certificate of a smart card whose serial number
    /// the caller allows; the signed bytes, the token's serial number and the certificate go to the callback.
    /// </summary>
    public partial class DocSigningForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly byte[] _pdfBytes;
        private readonly Func<byte[], CertificateDto, DocumentRegistryDto, string, X509Certificate2, Task> _postSignedAction;
        private readonly DocumentRegistryDto _documentRegistryDto;
        private readonly CertificateDto _certificateDto;
        // The certificates offered, each with the card reader that holds its key.
        private readonly List<Tuple<X509Certificate2, string>> _certificates = new List<Tuple<X509Certificate2, string>>();

        public DocSigningForm(byte[] pdfBytes, Func<byte[], CertificateDto, DocumentRegistryDto, string, X509Certificate2, Task> postSignedAction,
            string documentTitle, DocumentRegistryDto documentRegistryDto, CertificateDto certificateDto, string[] validSerialNumbers)
        {
            InitializeComponent();
            _pdfBytes = pdfBytes;
            _postSignedAction = postSignedAction;
            _documentRegistryDto = documentRegistryDto;
            _certificateDto = certificateDto;
            Text = "Подписание документа: " + documentTitle;
            IconOptions.Icon = Properties.Resources.AppIcon;
            DocumentTextBox.Text = PreviewPdfDocumentForm.GetDocumentText(pdfBytes);

            // The card handle is disposed once the readers are listed; only the certificates and
            // their reader names outlive it.
            using (CardNative card = new CardNative())
            {
                // A null reader list counts as no readers, so nothing is offered and the combo box
                // keeps no selection.
                foreach (string cardReader in card.ListReaders() ?? new string[0])
                {
                    // Only certificates whose serial number appears in validSerialNumbers are
                    // offered, compared ignoring case.
                    foreach (var certificate in CryptoAPI.GetCertificates(cardReader, CommonObject.WriteLog).Where(x => validSerialNumbers.Contains(x.SerialNumber, StringComparer.OrdinalIgnoreCase)))
                    {
                        // Each item goes into _certificates and the combo box together, so a combo
                        // box index is also an index into _certificates.
                        _certificates.Add(Tuple.Create(certificate, cardReader));
                        CertificatesComboBox.Properties.Items.Add($"{certificate.GetNameInfo(X509NameType.SimpleName, false)}, серийный номер {certificate.SerialNumber}, действует до {certificate.NotAfter:dd.MM.yyyy}");
                    }
                }
            }
            // With no matching certificate the selection stays -1, and SignButton_Click only shows
            // a warning.
            if (_certificates.Count > 0)
            {
                CertificatesComboBox.SelectedIndex = 0;
            }
        }

        private async void SignButton_Click(object sender, EventArgs e)
        {
            if (CertificatesComboBox.SelectedIndex == -1)
            {
                Utils.MessageBoxWarning("Выберите действительный сертификат, записанный на смарт-карту.");
                return;
            }
            var certificate = _certificates[CertificatesComboBox.SelectedIndex].Item1;
            try
            {
                // The form stays locked until the callback has finished; finally unlocks it after
                // success and after failure.
                Utils.LockForm(this, true);
                byte[] pdfSignedBytes = SignPdf(_pdfBytes, certificate);
                // The serial number is read from the reader that listed the chosen certificate;
                // the manufacturer is not used.
                string tokenSerialNumber = CryptoAPI.GetCardSerialNumber(_certificates[CertificatesComboBox.SelectedIndex].Item2, out TokenManufacturers tokenManufacturer);
                // DialogResult is set only after the callback completes, so a throw anywhere above
                // leaves the form open and shows the error.
                await _postSignedAction(pdfSignedBytes, _certificateDto, _documentRegistryDto, tokenSerialNumber, certificate);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при подписании документа: " + ex.GetAllErrorMessages();
                CommonObject.WriteLog?.Invoke(msg);
                Utils.MessageBoxError(msg);
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }

        /// <summary>
        /// CMS SignedData (SHA-256 with RSA) that holds the PDF and the signer's certificate.
        /// </summary>
        private static byte[] SignPdf(byte[] pdfBytes, X509Certificate2 certificate)
        {
            var signerCertificate = DotNetUtilities.FromX509Certificate(certificate);
            var generator = new CmsSignedDataGenerator();
            // The key must be an RSA private key reachable through the certificate; any other key
            // type fails the cast, which the caller reports as a signing error.
            generator.AddSigner(DotNetUtilities.GetRsaKeyPair((RSA)certificate.PrivateKey).Private, signerCertificate, CmsSignedGenerator.DigestSha256);
            generator.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { signerCertificate })));
            // true encapsulates the PDF, so the result carries the document itself and not a
            // detached signature.
            return generator.Generate(new CmsProcessableByteArray(pdfBytes), true).GetEncoded();
        }
    }
}
