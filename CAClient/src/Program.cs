/*
 * Starts the certificate client: reads the Keycloak sign-in settings from app.config, shows the
 * login dialog, and runs the main window with the resulting authentication.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using KeycloakAuth;

namespace CAClient
{
    static class Program
    {
        /// <summary>
        /// Sign-in first (settings from app.config); the main window opens only for a signed-in user.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            var appSettings = ConfigurationManager.AppSettings;
            var keycloakSettings = new KeycloakSettings
            {
                BaseUrl = appSettings["KeycloakBaseUrl"],
                Realm = appSettings["KeycloakRealm"],
                Client = appSettings["KeycloakClient"],
                SuccessPageUrl = appSettings["KeycloakSuccessPageUrl"]
            };
            using (var loginForm = new LoginForm(keycloakSettings, "Keyvora: Аутентификация"))
            {
                // A dialog closed with OK but without an AuthResult also ends the program, so
                // MainForm never receives null.
                if (loginForm.ShowDialog() != DialogResult.OK || loginForm.AuthResult == null)
                {
                    return;
                }
                // Run sits inside the using block, so the login form is disposed only after the
                // main window closes.
                Application.Run(new MainForm(loginForm.AuthResult));
            }
        }
    }
}
