using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using KeycloakAuth;
using Xunit;
using static CAClient.Tests.Ui;

namespace CAClient.Tests
{
    /// <summary>
    /// Same collection as the other UI tests, so one user's access codes are never requested by two
    /// tests at once.
    /// </summary>
    [Collection("StandIns")]
    public class SignInTests
    {
        private readonly StandIns _standIns;

        public SignInTests(StandIns standIns)
        {
            _standIns = standIns;
        }

        /// <summary>Signs the user in through LoginForm and returns its AuthResult.</summary>
        public static AuthResult SignIn(StandIns standIns, string user, string password)
        {
            using (var login = new LoginForm(standIns.Keycloak, "Вход"))
            {
                login.Show();
                var loginButton = Find<SimpleButton>(login, "LoginButton");
                Pump(() => loginButton.Enabled);
                Find<TextEdit>(login, "UsernameTextBox").Text = user;
                Find<TextEdit>(login, "PasswordTextBox").Text = password;
                // The count is taken before the click, so the wait below returns only a code sent
                // by this sign-in, not an older one.
                int codes = standIns.AccessCodeCount(user);
                loginButton.PerformClick();
                Find<TextEdit>(login, "OTPCodeTextBox").Text = standIns.WaitAccessCode(user, codes);
                Pump(() => Find<PanelControl>(login, "ConfirmOTPCodePanel").Visible);
                Find<SimpleButton>(login, "ConfirmOTPCodeButton").PerformClick();
                Pump(() => login.AuthResult != null);
                return login.AuthResult;
            }
        }

        [Fact]
        public void SignInRefusesWrongPasswordAndCodeResendsCodeAndShowsLog()
        {
            using (var dialogs = new Dialogs())
            using (var login = new LoginForm(_standIns.Keycloak, "Вход"))
            {
                login.Show();
                var loginButton = Find<SimpleButton>(login, "LoginButton");
                var status = Find<LabelControl>(login, "StatusLabel");
                var code = Find<TextEdit>(login, "OTPCodeTextBox");
                Pump(() => loginButton.Enabled);

                // The handler is called directly with Ctrl+L, which opens the log window.
                CallHandler(login, "LoginForm_KeyDown", login, new KeyEventArgs(Keys.Control | Keys.L));
                var logForm = Application.OpenForms.OfType<LogForm>().Single();
                Assert.Contains("Извлечен loginUrl: " + _standIns.Keycloak.BaseUrl, Find<TextBox>(logForm, "LogTextBox").Text);
                logForm.Close();

                Find<TextEdit>(login, "UsernameTextBox").Text = "ivanov";
                Find<TextEdit>(login, "PasswordTextBox").Text = "wrong-pass";
                loginButton.PerformClick();
                Pump(() => status.Text == "Неверный логин/email или пароль");

                Find<TextEdit>(login, "PasswordTextBox").Text = "ivanov-pass";
                int codes = _standIns.AccessCodeCount("ivanov");
                loginButton.PerformClick();
                string firstCode = _standIns.WaitAccessCode("ivanov", codes);
                Pump(() => status.Text == "Отправлено на Вашу электронную почту.");

                code.Text = "wrong";
                Find<SimpleButton>(login, "ConfirmOTPCodeButton").PerformClick();
                Pump(() => status.Text == "Неверный код OTP");

                Find<SimpleButton>(login, "ResendOTPCodeButton").PerformClick();
                // The resent code is the second one since the count, so the wait skips the refused
                // first code.
                code.Text = _standIns.WaitAccessCode("ivanov", codes + 1);
                Find<SimpleButton>(login, "ConfirmOTPCodeButton").PerformClick();
                Pump(() => login.AuthResult != null);

                Assert.Equal(DialogResult.OK, login.DialogResult);
                Assert.Equal("6b0c2f3e-5d1a-4c7e-9b8f-2a4d6e8f0a11", login.AuthResult.GetUserId());
                // No message box opened at any step; refusals show only in the status label.
                Assert.Empty(dialogs.Messages);
            }
        }

        [Fact]
        public void ForcedPasswordChangeRefusesTheOldPasswordAndTakesANewOne()
        {
            int attempts = 0;
            using (var dialogs = new Dialogs())
            using (var login = new LoginForm(_standIns.Keycloak, "Вход"))
            {
                dialogs.OnForm = form =>
                {
                    // The timer calls this every 50 ms. Entering a password only when the message
                    // count equals the attempts made types it once per refusal. The first attempt
                    // repeats the old password, which the server refuses with one message box; the
                    // second attempt sets the new password.
                    if (form is UpdatePasswordForm && Find<SimpleButton>(form, "OkButton").Enabled && dialogs.Messages.Count == attempts)
                    {
                        string password = attempts++ == 0 ? "petrov-pass" : "petrov-new-pass";
                        Find<TextEdit>(form, "NewPasswordTextBox").Text = password;
                        Find<TextEdit>(form, "ConfirmPasswordTextBox").Text = password;
                        Find<SimpleButton>(form, "OkButton").PerformClick();
                    }
                };
                login.Show();
                var loginButton = Find<SimpleButton>(login, "LoginButton");
                Pump(() => loginButton.Enabled);
                Find<TextEdit>(login, "UsernameTextBox").Text = "petrov";
                Find<TextEdit>(login, "PasswordTextBox").Text = "petrov-pass";
                int codes = _standIns.AccessCodeCount("petrov");
                loginButton.PerformClick();
                Find<TextEdit>(login, "OTPCodeTextBox").Text = _standIns.WaitAccessCode("petrov", codes);
                // This user's code goes to the phone, not to e-mail.
                Pump(() => Find<LabelControl>(login, "StatusLabel").Text == "Отправлено на Ваш телефон.");
                Find<SimpleButton>(login, "ConfirmOTPCodeButton").PerformClick();
                Pump(() => login.AuthResult != null);

                // Exactly one refusal and one accepted change.
                Assert.Equal(2, attempts);
                Assert.Equal(new[] { "Некорректный пароль: Вы не можете использовать текущий пароль." }, dialogs.Messages);
                Assert.Equal("9e4a7c21-3b8d-4f60-a5c2-7d1e9f3b4c22", login.AuthResult.GetUserId());
            }
        }
    }
}
