using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib.Common;
using CommonLib.Dto;
using CommonLib.Enums;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509.Extension;
using SmartCardLib;
using Xunit;
using static CAClient.Tests.Ui;

namespace CAClient.Tests
{
    /// <summary>
    /// The certificate workflow of the tests' own client (sidorov, no certificates at first) on a token of its own,
    /// driven through the main window and its forms against the CA stand-in.
    /// </summary>
    [Collection("StandIns")]
    public class CertificateWorkflowTests : IClassFixture<Token>
    {
        /// <summary>
        /// The Confirm delegates below answer yes to this question alone, so any other confirmation
        /// is declined.
        /// </summary>
        private const string WriteQuestion = "Записать сертификат на смарт-карту?";
        // The client's first certificate, on the card: approved at the CA's office, as no certificate could sign its application.
        private static string _signingSerialNumber;
        private readonly StandIns _standIns;
        private readonly Token _token;
        /// <summary>
        /// One entry per signing or preview form seen: its title, the offered certificates in
        /// brackets, then the document text on the next line.
        /// </summary>
        private readonly List<string> _shown = new List<string>();

        public CertificateWorkflowTests(StandIns standIns, Token token)
        {
            _standIns = standIns;
            _token = token;
        }

        [Fact]
        public void CertificateIsRequestedWithItsKeyOnTheCardTheApplicationSignedAndTheCertificateFetched()
        {
            using (var dialogs = new Dialogs { Confirm = text => text == WriteQuestion })
            {
                WithMainForm(dialogs, (main, grid) =>
                {
                    // Both tests sign their applications with the first certificate, which is
                    // created on the first call only.
                    string signer = SigningCertificate(main, grid, dialogs);
                    int id = Request(main, grid, dialogs, signer, emptySubjectFirst: true);
                    Assert.Contains("Введите общее имя (ФИО владельца сертификата).", dialogs.Messages);
                    // The application's signing form shows the request number. The invoice preview
                    // that follows offers no certificates, hence "[]".
                    Assert.Contains(_shown, x => x.StartsWith("Подписание документа: Заявление на выдачу сертификата [") && x.Contains($"Request No. {id}"));
                    Assert.Contains(_shown, x => x.StartsWith("Счет на оплату []") && x.Contains($"Invoice No. {id}"));
                    Assert.Equal(CertificateClientStatuses.InProcess, Row(grid, id).CertificateClientStatus);

                    Push(main, grid, id, viaMenu: false);
                    Pump(() => Row(grid, id).CertificateClientStatus == CertificateClientStatuses.Valid);
                    var certificate = new X509Certificate2(Convert.FromBase64String(Row(grid, id).RawCertificate));
                    Assert.Equal("CN=Сидоров Олег Иванович, E=sidorov@mail.example, O=Keyvora, L=Tiraspol, C=MD", certificate.Subject);
                    Assert.Equal(certificate.SerialNumber, Row(grid, id).SerialNumber);
                    var root = new X509Certificate2((byte[])new ResourceManager("CAClient.Properties.Resources", typeof(MainForm).Assembly).GetObject("ROOT_PMR_CA"));
                    // Verify throws if the root's key did not sign the certificate, so no
                    // assertion is needed.
                    DotNetUtilities.FromX509Certificate(certificate).Verify(DotNetUtilities.FromX509Certificate(root).GetPublicKey());
                    WriteToCard(main, grid, id);
                });
            }
        }

        [Fact]
        public void CertificateIsSuspendedResumedAndRevokedWithSignedRequestsAndItsStatusAskedOfTheServerAndCheckedLocallyWithTheCrl()
        {
            using (var dialogs = new Dialogs { Confirm = text => text == WriteQuestion })
            {
                WithMainForm(dialogs, (main, grid) =>
                {
                    string signer = SigningCertificate(main, grid, dialogs);
                    int id = Request(main, grid, dialogs, signer);
                    Push(main, grid, id, viaMenu: false);
                    Pump(() => Row(grid, id).CertificateClientStatus == CertificateClientStatuses.Valid);
                    string serialNumber = WriteToCard(main, grid, id);
                    string raw = Row(grid, id).RawCertificate;
                    // CheckLocally gives "" for a valid certificate.
                    Assert.Equal("", CheckLocally(raw));

                    ClickMenu(main, grid, "Проверить статус сертификата на сервере УЦ");
                    Pump(() => dialogs.Messages.Last() == "Сертификат действителен.");

                    // Suspension: no reason chosen is refused; the statement is signed with the certificate itself.
                    Revoke(main, grid, dialogs, RevocationReasons.CertificateHold, serialNumber);
                    Assert.Contains("Выберите причину отзыва сертификата.", dialogs.Messages);
                    Assert.Equal("Сертификат успешно приостановлен.", dialogs.Messages.Last());
                    Assert.Equal(CertificateClientStatuses.Pause, Row(grid, id).CertificateClientStatus);
                    // Task.Run keeps any continuation of the call off the UI thread, which .Result
                    // blocks.
                    Assert.Equal(CertificateStatuses.Revoked, Task.Run(() => RestUtils.CheckIsValidCertificate(serialNumber)).Result);
                    // A held certificate is listed in the CRL, so the local check reports it as
                    // revoked.
                    Assert.Equal("Revoked.", CheckLocally(raw));

                    // Resumption: the suspended certificate is on the card but not offered; a valid one signs.
                    dialogs.OnForm = OnForms(signer);
                    Focus(grid, id);
                    ClickRibbon(main, "Возобновить сертификат");
                    Pump(() => dialogs.Messages.Last() == "Сертификат успешно возобновлен.");
                    // The first line holds the title and the offered certificates. The suspended
                    // serial number must not be among them.
                    Assert.Contains(_shown, x => x.StartsWith("Подписание документа: Заявление на возобновление") && x.Contains(signer) && !x.Split('\n')[0].Contains(serialNumber));
                    Assert.Equal(CertificateClientStatuses.Valid, Row(grid, id).CertificateClientStatus);
                    // Each check downloads the CRL afresh, so resumption clears the entry.
                    Assert.Equal("", CheckLocally(raw));

                    Revoke(main, grid, dialogs, RevocationReasons.KeyCompromise, serialNumber);
                    Assert.Equal("Сертификат успешно отозван.", dialogs.Messages.Last());
                    Assert.Equal(CertificateClientStatuses.Revoke, Row(grid, id).CertificateClientStatus);
                    Assert.Equal("Revoked.", CheckLocally(raw));
                });
            }
        }

        /// <summary>
        /// CryptoAPI.IsCertificateValid's error ("" when valid) in an AppDomain whose Mono stores lie under a temp
        /// HOME (Mono takes the folder at its first use in a domain), with the CA root in Trust and the CRL fetched
        /// from the certificate's distribution point into CA, as the README's step does.
        /// </summary>
        private static string CheckLocally(string rawCertificate)
        {
            byte[] certificate = Convert.FromBase64String(rawCertificate);
            // Exactly one distribution point is expected, and Single throws otherwise.
            var distributionPoint = CrlDistPoint.GetInstance(X509ExtensionUtilities.FromExtensionValue(DotNetUtilities.FromX509Certificate(new X509Certificate2(certificate)).GetExtensionValue(X509Extensions.CrlDistributionPoints))).GetDistributionPoints().Single();
            // A new folder for each call, so no stores from an earlier check are reused.
            string home = Path.Combine(Path.GetTempPath(), "caclient-home-" + Guid.NewGuid().ToString("N"));
            string certs = Path.Combine(home, ".config", ".mono", "certs");
            Directory.CreateDirectory(Path.Combine(certs, "Trust"));
            Directory.CreateDirectory(Path.Combine(certs, "CA"));
            File.WriteAllBytes(Path.Combine(certs, "Trust", "root.cer"), (byte[])new ResourceManager("CAClient.Properties.Resources", typeof(MainForm).Assembly).GetObject("ROOT_PMR_CA"));
            new WebClient().DownloadFile(((GeneralNames)distributionPoint.DistributionPointName.Name).GetNames().Single().Name.ToString(), Path.Combine(certs, "CA", "root.crl"));
            // Saved so that the finally block restores it, on failure too.
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            // A new domain for each call, because a domain keeps the store folder it first used
            // and the folder differs on every call.
            var domain = AppDomain.CreateDomain("CheckLocally", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.SetData("certificate", certificate);
                // Input and result pass through domain data, so only the byte array and a string
                // cross the domain boundary.
                domain.DoCallBack(() =>
                {
                    bool isValid = CryptoAPI.IsCertificateValid((byte[])AppDomain.CurrentDomain.GetData("certificate"), out string error);
                    AppDomain.CurrentDomain.SetData("error", isValid ? "" : error);
                });
                return (string)domain.GetData("error");
            }
            finally
            {
                // The domain is unloaded first, then the variable is restored and the folder
                // deleted.
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                Directory.Delete(home, true);
            }
        }

        private void WithMainForm(Dialogs dialogs, Action<MainForm, GridControl> test)
        {
            using (var main = new MainForm(SignInTests.SignIn(_standIns, "sidorov", "sidorov-pass")))
            {
                main.Show();
                var grid = Find<GridControl>(main, "CertificatesGrid");
                // The form is ready once the token's reader is chosen and the private _clientDto
                // has been set.
                Pump(() => Find<ComboBoxEdit>(main, "CardReadersComboBox").Text == _token.Reader && typeof(MainForm).GetField("_clientDto", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(main) != null);
                // Certificates are loaded through the private method and waited for, so the grid
                // holds its rows before the test starts.
                Wait((Task)typeof(MainForm).GetMethod("LoadCertificates", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { null }));
                // A dialog a failed step leaves open is closed after a minute: the test fails instead of waiting on it.
                using (var watchdog = new System.Windows.Forms.Timer { Interval = 60000, Enabled = true })
                {
                    // Closes every modal form that is still open, whichever step opened it.
                    watchdog.Tick += (s, e) => Application.OpenForms.Cast<Form>().Where(x => x.Modal).ToList().ForEach(x => x.Close());
                    test(main, grid);
                }
            }
        }

        /// <summary>
        /// The client's first certificate: its application can't be signed, the push hands it back unsigned, the CA's
        /// operator approves the request and the next push (from the grid's menu) issues it; it is written to the card.
        /// </summary>
        private string SigningCertificate(MainForm main, GridControl grid, Dialogs dialogs)
        {
            // Static because xUnit makes a new instance for each test. Whichever test runs first
            // requests the certificate and writes it to the shared token; the other test reuses
            // that serial number.
            if (_signingSerialNumber == null)
            {
                // A null serial number makes Fill cancel the signing form, so the application goes
                // out unsigned.
                int id = Request(main, grid, dialogs, null);
                Push(main, grid, id, viaMenu: false);
                // The application is shown twice, once at the request and once when the push hands
                // it back. The wait also needs the signing form closed before the operator step.
                Pump(() => _shown.Count(x => x.Contains($"Request No. {id}")) == 2 && !Application.OpenForms.OfType<DocSigningForm>().Any());
                Assert.Equal(CertificateClientStatuses.InProcess, Row(grid, id).CertificateClientStatus);
                // UploadString sends a POST. CaApiUrl must end with a slash for this path to join
                // correctly.
                new WebClient().UploadString($"{ConfigurationManager.AppSettings["CaApiUrl"]}operator/certificate-requests/{id}/approve", "");
                Push(main, grid, id, viaMenu: true);
                Pump(() => Row(grid, id).CertificateClientStatus == CertificateClientStatuses.Valid);
                _signingSerialNumber = WriteToCard(main, grid, id);
            }
            return _signingSerialNumber;
        }

        /// <summary>The certificate request form sends a request; the application is signed with the certificate of the serial number (none: cancelled).</summary>
        private int Request(MainForm main, GridControl grid, Dialogs dialogs, string signingSerialNumber, bool emptySubjectFirst = false)
        {
            dialogs.OnForm = OnForms(signingSerialNumber, emptySubjectFirst);
            // Each step that reaches the CA sets a fresh sign-in result before it runs.
            RestUtils.AuthResult = SignInTests.SignIn(_standIns, "sidorov", "sidorov-pass");
            int requests = Rows(grid).Count();
            ClickRibbon(main, "Cоздать запрос на сертификат");
            // The new row must already be in the grid when ClickRibbon returns. It is the newest
            // request, so it has the highest RequestId.
            Assert.Equal(requests + 1, Rows(grid).Count());
            return Rows(grid).Max(x => x.RequestId);
        }

        /// <summary>
        /// Fills each form that opens, once, after the timer's tick (message boxes it raises then get answered): the
        /// request form, the revocation form, the signing form (the certificate with the serial number, or cancel), the preview.
        /// </summary>
        private Action<Form> OnForms(string signingSerialNumber, bool emptySubjectFirst = false, RevocationReasons? reason = null)
        {
            // The callback can see the same form more than once, and each form is filled only on
            // its first sighting.
            var handled = new HashSet<Form>();
            return form =>
            {
                // BeginInvoke defers the filling until the form's message loop is running, so a
                // modal form is up and message boxes it raises can be answered.
                if (handled.Add(form)) form.BeginInvoke(new Action(() => Fill(form, signingSerialNumber, emptySubjectFirst, reason)));
            };
        }

        private void Fill(Form form, string signingSerialNumber, bool emptySubjectFirst, RevocationReasons? reason)
        {
            if (form is CertificateRequestForm)
            {
                var name = Find<TextEdit>(form, "CommonNameTextBox");
                string commonName = name.Text;
                // A single space counts as an empty common name. The first click brings up the
                // "enter common name" message, then the name is restored for the real click.
                if (emptySubjectFirst)
                {
                    name.Text = " ";
                    Find<SimpleButton>(form, "CreateButton").PerformClick();
                    name.Text = commonName;
                }
                Find<SimpleButton>(form, "CreateButton").PerformClick();
            }
            else if (form is CertificateRevocationForm)
            {
                // The first click with no reason chosen brings up the "choose reason" message. A
                // revocation form therefore needs a reason, or reason.Value throws.
                Find<SimpleButton>(form, "RevokeButton").PerformClick();
                var reasons = Find<ComboBoxEdit>(form, "ReasonComboBox");
                reasons.SelectedIndex = reasons.Properties.Items.IndexOf(reason.Value.DescriptionAttr());
                Find<SimpleButton>(form, "RevokeButton").PerformClick();
            }
            else if (form is DocSigningForm || form is PreviewPdfDocumentForm)
            {
                // A preview has no certificate list. Its empty list gives index -1, so every
                // preview is closed with Cancel.
                var certificates = form is DocSigningForm ? Find<ComboBoxEdit>(form, "CertificatesComboBox").Properties.Items.Cast<string>().ToList() : new List<string>();
                _shown.Add($"{form.Text} [{string.Join(" | ", certificates)}]\n{Find<TextBox>(form, "DocumentTextBox").Text}");
                // A null serial number matches nothing, which cancels the signing.
                int index = certificates.FindIndex(x => signingSerialNumber != null && x.Contains(signingSerialNumber));
                if (index < 0)
                {
                    form.DialogResult = DialogResult.Cancel;
                    return;
                }
                Find<ComboBoxEdit>(form, "CertificatesComboBox").SelectedIndex = index;
                Find<SimpleButton>(form, "SignButton").PerformClick();
            }
        }

        private void Revoke(MainForm main, GridControl grid, Dialogs dialogs, RevocationReasons reason, string serialNumber)
        {
            dialogs.OnForm = OnForms(serialNumber, reason: reason);
            Focus(grid, Rows(grid).Single(x => x.SerialNumber == serialNumber).RequestId);
            RestUtils.AuthResult = SignInTests.SignIn(_standIns, "sidorov", "sidorov-pass");
            ClickRibbon(main, "Отозвать/приостановить сертификат");
        }

        private void Push(MainForm main, GridControl grid, int id, bool viaMenu)
        {
            Focus(grid, id);
            RestUtils.AuthResult = SignInTests.SignIn(_standIns, "sidorov", "sidorov-pass");
            if (viaMenu) ClickMenu(main, grid, "Получить сертификат");
            else ClickRibbon(main, "Получить сертификат");
        }

        private string WriteToCard(MainForm main, GridControl grid, int id)
        {
            Focus(grid, id);
            ClickRibbon(main, "Записать сертификат на смарт-карту");
            Assert.Contains(CryptoAPI.GetCertificates(_token.Reader), x => x.SerialNumber == Row(grid, id).SerialNumber);
            return Row(grid, id).SerialNumber;
        }

        private static void ClickMenu(MainForm main, GridControl grid, string caption)
        {
            // A row hit makes the handler build the row's context menu. OnClick is invoked through
            // reflection because it is not public.
            var args = new PopupMenuShowingEventArgs(new GridHitInfo { HitTest = GridHitTest.Row }, new DXPopupMenu());
            CallHandler(main, "CertificatesGridView_PopupMenuShowing", grid.MainView, args);
            typeof(DXMenuItem).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(args.Menu.Items.Single(x => x.Caption == caption), null);
        }

        private static IEnumerable<CertificateDto> Rows(GridControl grid)
        {
            return ((IEnumerable)grid.DataSource).Cast<CertificateDto>();
        }

        private static CertificateDto Row(GridControl grid, int id)
        {
            return Rows(grid).Single(x => x.RequestId == id);
        }

        private static void Focus(GridControl grid, int id)
        {
            ((GridView)grid.MainView).FocusedRowHandle = grid.Rows.Cast<DataGridViewRow>().Single(x => ((CertificateDto)x.Tag).RequestId == id).Index;
        }

        private static void Wait(Task task)
        {
            Pump(() => task.IsCompleted);
        }
    }
}
