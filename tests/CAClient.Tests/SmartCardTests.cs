using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib.Dto;
using CommonLib.Dto.Result;
using CommonLib.Enums;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SmartCardLib;
using Xunit;
using static CAClient.Tests.Ui;

namespace CAClient.Tests
{
    /// <summary>
    /// A SoftHSM token of its own (the card stand-in's init-token.sh in a temp folder, SOFTHSM2_CONF pointed at
    /// it), the one card reader; at the end it goes, with what the card stand-in left in Mono's key store, its
    /// reader folder and the user's My store.
    /// </summary>
    public sealed class Token : IDisposable
    {
        public const string Name = "Keyvora";
        public const string Pin = "12345678";
        /// <summary>
        /// A fresh folder per run, so tokens from earlier or parallel runs never collide.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "caclient-token-" + Guid.NewGuid().ToString("N"));
        private readonly string[] _monoFolders;
        private readonly string[] _monoFoldersMade;
        private readonly HashSet<string> _monoFiles;

        public Token()
        {
            string mono = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono");
            _monoFolders = new[] { Path.Combine(mono, "keypairs"), Path.Combine(mono, "smartcards"), Path.Combine(mono, "certs", "My") };
            // Only folders that did not exist yet are deleted at the end.
            _monoFoldersMade = _monoFolders.Where(x => !Directory.Exists(x)).ToArray();
            // A snapshot of the existing files, so that Dispose deletes only those added while the
            // token lived.
            _monoFiles = new HashSet<string>(MonoFiles());
            // Mono makes the user's My store only when it is first written (Windows always has it); the README start makes it too.
            new X509Store(StoreName.My, StoreLocation.CurrentUser).Open(OpenFlags.ReadWrite);
            // The script prints the configuration path. Standard output is read to the end before
            // WaitForExit, otherwise a full pipe would block both processes.
            var script = Process.Start(new ProcessStartInfo("sh", $"init-token.sh \"{_folder}\" {Name} {Pin}") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            string configuration = script.StandardOutput.ReadToEnd().Trim();
            script.WaitForExit();
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", configuration);
            // Exactly one reader must be present, or the fixture fails to build.
            Reader = new CardNative().ListReaders().Single();
        }

        public string Reader { get; }

        private IEnumerable<string> MonoFiles()
        {
            return _monoFolders.Where(Directory.Exists).SelectMany(Directory.GetFiles);
        }

        public void Dispose()
        {
            // Files go before folders, and only folders that this token caused to exist are
            // removed.
            foreach (string file in MonoFiles().Where(x => !_monoFiles.Contains(x))) File.Delete(file);
            foreach (string folder in _monoFoldersMade.Where(Directory.Exists)) Directory.Delete(folder, true);
            // Mono remembers its key store folder as made and would refuse the next token's keys: let it make it again.
            typeof(RSA).Assembly.GetType("Mono.Security.Cryptography.KeyPairPersistence").GetField("_userPathExists", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Environment.SetEnvironmentVariable("SOFTHSM2_CONF", null);
            // Removed last, once SOFTHSM2_CONF no longer points into it.
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// xUnit makes one Token for the whole class and disposes it after the last test. The tests
    /// here therefore share its PIN and objects and must leave them as found.
    /// </summary>
    [Collection("StandIns")]
    public class SmartCardTests : IClassFixture<Token>
    {
        /// <summary>
        /// Serial number of the certificate the server lists for this user; no key for it is on the
        /// card.
        /// </summary>
        private const string SeedSerialNumber = "1A2B3C4D5E6F7081";
        private readonly StandIns _standIns;
        private readonly Token _token;

        public SmartCardTests(StandIns standIns, Token token)
        {
            _standIns = standIns;
            _token = token;
        }

        /// <summary>Runs the test on the signed-in main window once it shows the server's two certificates.</summary>
        private void WithMainForm(Dialogs dialogs, Action<MainForm, GridControl> test)
        {
            using (var main = new MainForm(SignInTests.SignIn(_standIns, "ivanov", "ivanov-pass")))
            {
                main.Show();
                var grid = Find<GridControl>(main, "CertificatesGrid");
                Pump(() => grid.Rows.Count == 2);
                test(main, grid);
            }
        }

        /// <summary>
        /// Each row's Tag carries its CertificateDto; Single fails if the serial number is missing
        /// or listed twice.
        /// </summary>
        private static void Focus(GridControl grid, string serialNumber)
        {
            ((GridView)grid.MainView).FocusedRowHandle = grid.Rows.Cast<DataGridViewRow>().Single(x => ((CertificateDto)x.Tag).SerialNumber == serialNumber).Index;
        }

        [Fact]
        public void ReaderIsListedWithItsTokenNameAndSerialNumber()
        {
            using (var dialogs = new Dialogs())
            {
                WithMainForm(dialogs, (main, grid) =>
                {
                    Pump(() => Find<ComboBoxEdit>(main, "CardReadersComboBox").Text == _token.Reader);
                    Assert.Equal(Token.Name, Find<LabelControl>(main, "TokenNameLabel").Text);
                    Find<SimpleButton>(main, "GetTokenSerialNumberButton").PerformClick();
                    // The serial number shown must be 16 lowercase hexadecimal digits.
                    Assert.Contains(dialogs.Messages, x => Regex.IsMatch(x, "^Серийный номер=[0-9a-f]{16}$"));
                });
            }
        }

        [Fact]
        public void IssuedCertificateIsWrittenToTheCardWithItsPrivateKeyAndMarkedOnIt()
        {
            // The key pair and request are made on the card (the request job's first step); a CA signs the request.
            var request = new CertificateDto();
            var subject = new SubjectDto { CommonName = "Иванов Пётр", SubjectName = "CN=Иванов Пётр, E=ivanov@mail.example, O=Keyvora, C=MD" };
            // The callback answers with request 3; the row added below carries the same RequestId.
            CryptoAPI.CreateKeyPairAndCSR(_token.Reader, subject, request, (msg, important, closing) => { }, (s, c) => Task.FromResult(new AddCertificateRequestToCAResultDto { RequestId = 3 })).Wait();
            var certificate = new X509Certificate2(Issue(request.CSR));
            Assert.Equal("CN=Иванов Пётр, E=ivanov@mail.example, O=Keyvora, C=MD", certificate.Subject);

            using (var dialogs = new Dialogs { Confirm = text => text == "Записать сертификат на смарт-карту?" })
            {
                WithMainForm(dialogs, (main, grid) =>
                {
                    Focus(grid, SeedSerialNumber);
                    ClickRibbon(main, "Записать сертификат на смарт-карту");
                    // The listed certificate has no matching key on the card, so writing it is
                    // refused.
                    Assert.Contains("На смарт-карте не найден публичный ключ для данного сертификата.", dialogs.Messages);

                    ((IList)grid.DataSource).Add(new CertificateDto
                    {
                        Id = Guid.NewGuid(), RequestId = 3, CommonName = subject.CommonName, CertificateClientStatus = CertificateClientStatuses.Valid,
                        RawCertificate = Convert.ToBase64String(certificate.RawData), SerialNumber = certificate.SerialNumber, NotBefore = certificate.NotBefore, NotAfter = certificate.NotAfter
                    });
                    grid.RefreshDataSource();
                    Focus(grid, certificate.SerialNumber);
                    // Column 1 marks certificates already on the card: empty before writing, the
                    // save image after, and only on this row.
                    Assert.Equal("", grid.CurrentRow.Cells[1].FormattedValue);
                    ClickRibbon(main, "Записать сертификат на смарт-карту");
                    Assert.Contains("Сертификат успешно загружен на смарт-карту.", dialogs.Messages);
                    Assert.Equal("save.bmp", grid.CurrentRow.Cells[1].FormattedValue);
                    Assert.Equal("", grid.Rows.Cast<DataGridViewRow>().Single(x => ((CertificateDto)x.Tag).SerialNumber == SeedSerialNumber).Cells[1].FormattedValue);

                    Find<SimpleButton>(main, "ReadSmartCardCertificatesButton").PerformClick();
                    // Exactly one certificate is on the card after writing.
                    Assert.Contains("Сертификаты смарт-карты: 1", Find<TextBox>(main, "LogTextBox").Text);
                });
            }

            // The card's certificate is in the user's My store with a private key that signs (what signing needs).
            var onCard = CryptoAPI.GetCertificates(_token.Reader).Single();
            Assert.Equal(certificate.Thumbprint, onCard.Thumbprint);
            byte[] data = { 1, 2, 3 };
            // Signing with the card's key and verifying with the issued certificate's public key
            // proves the two form one pair.
            byte[] signature = ((RSA)onCard.PrivateKey).SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            Assert.True(((RSA)certificate.PublicKey.Key).VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            Assert.Equal(_token.Reader, CryptoAPI.GetCertificateCardReaderName(certificate, null));
        }

        /// <summary>The certificate a throw-away CA issues for the PEM request, whose signature must verify.</summary>
        private static byte[] Issue(string csrPem)
        {
            // Drops the PEM armour lines and joins the rest into one base64 string holding the DER
            // request.
            string base64 = string.Concat(csrPem.Split('\n').Where(x => !x.StartsWith("-----")).Select(x => x.Trim()));
            var csr = new Pkcs10CertificationRequest(Convert.FromBase64String(base64));
            Assert.True(csr.Verify());
            var keyGenerator = new RsaKeyPairGenerator();
            // A 1024-bit key serves a CA that signs one certificate and is then dropped.
            keyGenerator.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var issuerKey = keyGenerator.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            // Clock ticks keep serial numbers distinct between calls.
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(new X509Name("CN=Test CA"));
            generator.SetSubjectDN(csr.GetCertificationRequestInfo().Subject);
            // Set a minute back, so the certificate is already valid when it is checked straight
            // away.
            generator.SetNotBefore(DateTime.UtcNow.AddMinutes(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(csr.GetPublicKey());
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", issuerKey.Private)).GetEncoded();
        }

        [Fact]
        public void TokenPinIsChangedAfterAWrongCurrentPinIsRefusedAndTheNameChangeIsRefusedByTheToken()
        {
            using (var dialogs = new Dialogs())
            {
                using (var form = new ChangeTokenPINForm(_token.Reader))
                {
                    form.Show();
                    Find<TextEdit>(form, "CurrentPinTextBox").Text = "87654321";
                    Find<TextEdit>(form, "NewPinTextBox").Text = "11112222";
                    Find<TextEdit>(form, "ConfirmPinTextBox").Text = "11112222";
                    Find<SimpleButton>(form, "ChangeButton").PerformClick();
                    Assert.Equal("Неверный текущий PIN-код.", dialogs.Messages.Single());
                    // The refused attempt left the original PIN in force.
                    CryptoAPI.CheckLogin(_token.Reader, Token.Pin, false);

                    Find<TextEdit>(form, "CurrentPinTextBox").Text = Token.Pin;
                    Find<SimpleButton>(form, "ChangeButton").PerformClick();
                    Assert.Equal("PIN-код токена изменен.", dialogs.Messages.Last());
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                }
                CryptoAPI.CheckLogin(_token.Reader, "11112222", false);
                // The class shares one token, so the original PIN is restored for the other tests.
                CryptoAPI.SetTokenPin(_token.Reader, "11112222", Token.Pin);

                // SetTokenName writes a data object without a login: SoftHSM keeps such objects private and refuses.
                using (var form = new ChangeTokenNameForm(_token.Reader))
                {
                    form.Show();
                    var name = Find<TextEdit>(form, "NameTextBox");
                    Assert.Equal(Token.Name, name.Text);
                    name.Text = "Токен Иванова";
                    Find<SimpleButton>(form, "ChangeButton").PerformClick();
                    Assert.Equal("Ошибка при смене названия токена: Method C_CreateObject returned CKR_USER_NOT_LOGGED_IN", dialogs.Messages.Last());
                }
            }
        }

        [Fact]
        public void CertificateCheckedLocallyIsReportedUnverifiableWithoutARevocationSource()
        {
            using (var dialogs = new Dialogs())
            {
                WithMainForm(dialogs, (main, grid) =>
                {
                    Focus(grid, SeedSerialNumber);
                    ClickRibbon(main, "Проверить действительность сертификата");
                    // The chain may or may not reach a trusted root on this machine, so
                    // PartialChain is optional; the revocation status must be unknown.
                    Assert.Contains(dialogs.Messages, x => Regex.IsMatch(x, @"^Проверка сертификата: (PartialChain\.\s+)?RevocationStatusUnknown\."));
                });
            }
        }

        [Fact]
        public void CertificateIsShownInTheViewer()
        {
            string shown = null;
            using (var dialogs = new Dialogs())
            {
                dialogs.OnForm = form =>
                {
                    // Captured once, since the dialog timer may see the form several times before
                    // it closes.
                    if (form.Text == "Сертификат" && shown == null)
                    {
                        shown = Find<TextBox>(form, "CertificateTextBox").Text;
                        form.DialogResult = DialogResult.OK;
                    }
                };
                WithMainForm(dialogs, (main, grid) =>
                {
                    Focus(grid, SeedSerialNumber);
                    ClickRibbon(main, "Посмотреть сертификат");
                    Assert.Contains("Серийный номер: " + SeedSerialNumber, shown);
                    Assert.Contains("Субъект: C=MD, L=Tiraspol, O=Keyvora, E=ivanov@mail.example, CN=Иванов Пётр Сергеевич", shown);
                });
            }
        }
    }
}
