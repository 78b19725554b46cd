using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using KeycloakAuth;
using Xunit;
using static CAClient.Tests.Ui;

namespace CAClient.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one at a time and gives them the same StandIns
    /// instance, so these tests share the sign-in server and the codes it sends.
    /// </summary>
    [Collection("StandIns")]
    public class MainFormTests
    {
        private const string SessionExpired = "Ваша сессия истекла, пожалуйста выполните повторный вход в программу!";
        private readonly StandIns _standIns;

        public MainFormTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        private AuthResult SignIn()
        {
            return SignInTests.SignIn(_standIns, "ivanov", "ivanov-pass");
        }

        [Fact]
        public void MainWindowLoadsTheClientsCertificatesRefreshesAndReportsAnExpiredSession()
        {
            // Started before sign-in, so the token is issued after this point and the elapsed time
            // never underestimates its age.
            var signedIn = Stopwatch.StartNew();
            using (var dialogs = new Dialogs())
            using (var main = new MainForm(SignIn()))
            {
                main.Show();
                var grid = Find<GridControl>(main, "CertificatesGrid");
                Pump(() => grid.Rows.Count == 2);
                Assert.Equal(new object[] { "2", "1" }, grid.Rows.Cast<DataGridViewRow>().Select(x => x.Cells[2].FormattedValue).ToArray());
                Assert.Equal(new object[] { "Запрос", "Сертификат выдан" }, grid.Rows.Cast<DataGridViewRow>().Select(x => x.Cells[0].FormattedValue).ToArray());
                Assert.Equal("1A2B3C4D5E6F7081", grid.Rows[1].Cells[4].FormattedValue);

                ((IList)grid.DataSource).Clear();
                grid.RefreshDataSource();
                ClickRibbon(main, "Обновить список");
                Pump(() => grid.Rows.Count == 2);
                Assert.DoesNotContain(SessionExpired, dialogs.Messages);

                // Waits until a second past the token lifetime, with a timeout nine seconds beyond
                // that, in milliseconds. With a 5-second lifetime, it waits until over 6 s and
                // fails at 15000 ms.
                Pump(() => signedIn.Elapsed.TotalSeconds > StandIns.TokenLifetimeSeconds + 1, (StandIns.TokenLifetimeSeconds + 10) * 1000);
                ClickRibbon(main, "Обновить список");
                Pump(() => dialogs.Messages.Contains(SessionExpired));
            }
        }

        [Fact]
        public void RootCertificateIsOfferedAtStartAndInstalledFromTheRibbon()
        {
            // The certificate the program carries as a resource, so the test checks the very one
            // it offers.
            var root = new X509Certificate2((byte[])new ResourceManager("CAClient.Properties.Resources", typeof(MainForm).Assembly).GetObject("ROOT_PMR_CA"));
            bool wasInstalled = IsInstalled(root);
            try
            {
                // Removed first so that start-up finds it missing and offers it.
                UpdateRootStore(store => store.Remove(root));
                // Only the start-up offer is accepted; any other question gets No.
                using (var dialogs = new Dialogs { Confirm = text => text.StartsWith("На компьютере не установлен корневой сертификат") })
                using (var main = new MainForm(SignIn()))
                {
                    main.Show();
                    Pump(() => dialogs.Messages.Contains("Корневой сертификат успешно установлен."));
                    Assert.True(IsInstalled(root));

                    ClickRibbon(main, "Установить корневые сертификаты");
                    Pump(() => dialogs.Messages.Count(x => x == "Корневой сертификат успешно установлен.") == 2);
                    // The ribbon installs without asking again, so the offer was shown only once.
                    Assert.Single(dialogs.Messages, x => x.StartsWith("На компьютере не установлен корневой сертификат"));
                }
            }
            finally
            {
                // Leaves the store as found. It is removed only if it was absent before; if it was
                // present, the program's install has put it back.
                if (!wasInstalled) UpdateRootStore(store => store.Remove(root));
            }
        }

        [Fact]
        public void NewerVersionOnTheServerIsOfferedByTheVersionCheckAndTheAutoUpdater()
        {
            using (var dialogs = new Dialogs())
            using (var main = new MainForm(SignIn()))
            {
                main.Show();
                // The version check and the auto-updater report separately, so both messages are
                // waited for.
                Pump(() => dialogs.Messages.Any(x => x.StartsWith("Доступна новая версия программы.")) && dialogs.Messages.Any(x => x.StartsWith("Update available")));
                Assert.Contains(dialogs.Messages, x => x.Contains("Текущая версия 1.0.0.0 - новая версия 1.1.0.0"));
                Assert.Contains(dialogs.Messages, x => x.StartsWith("Update available: version 1.1.0.0 (installed: 1.0.0.0)"));
            }
        }

        [Fact]
        public void LogPaneIsClearedAndAboutShowsTheProgramVersion()
        {
            string about = null;
            using (var dialogs = new Dialogs())
            using (var main = new MainForm(SignIn()))
            {
                dialogs.OnForm = form =>
                {
                    // The dialog timer calls this every 50 ms while the window is visible; the
                    // null check reads the labels only once.
                    if (form is AboutForm && about == null)
                    {
                        about = string.Join("\n", form.Controls.OfType<LabelControl>().Select(x => x.Text));
                        // Setting DialogResult closes the modal window and returns control to the
                        // ribbon handler.
                        form.DialogResult = DialogResult.OK;
                    }
                };
                main.Show();
                var log = Find<TextBox>(main, "LogTextBox");
                CallHandler(main, "WriteLog", "Строка лога", false, false);
                Assert.Contains("Строка лога", log.Text);
                // Mono raises ItemClicked for mouse clicks only, not for PerformClick: the handler is called.
                CallHandler(main, "LogPopupMenu_ItemClicked", log.ContextMenuStrip, new ToolStripItemClickedEventArgs(log.ContextMenuStrip.Items["ClearLogPopupMenuItem"]));
                Assert.Equal("", log.Text);

                ClickRibbon(main, "О программе");
                Pump(() => about != null);
                Assert.Contains("Версия 1.0.0.0", about);
            }
        }

        private static bool IsInstalled(X509Certificate2 certificate)
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadOnly);
                return store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count > 0;
            }
        }

        private static void UpdateRootStore(Action<X509Store> update)
        {
            using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.ReadWrite);
                update(store);
            }
        }
    }
}
