// Stand-in for the framework's certificate dialog X509Certificate2UI (System.Security), whose DisplayCertificate
// throws NotImplementedException on Mono: a plain WinForms window listing the certificate's fields. Declared in
// CAClient, so MainForm's lines find it before the framework's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace CAClient
{
    internal static class X509Certificate2UI
    {
        public static void DisplayCertificate(X509Certificate2 certificate, IntPtr hwndParent)
        {
            // A null certificate fails here with NullReferenceException, unlike the framework's
            // dialog, which throws ArgumentNullException.
            var lines = new List<string>
            {
                "Версия: V" + certificate.Version,
                "Серийный номер: " + certificate.SerialNumber,
                "Алгоритм подписи: " + certificate.SignatureAlgorithm.FriendlyName,
                "Издатель: " + certificate.Issuer,
                "Действителен с: " + certificate.NotBefore,
                "Действителен по: " + certificate.NotAfter,
                "Субъект: " + certificate.Subject,
                "Открытый ключ: " + certificate.PublicKey.Oid.FriendlyName + " (" + certificate.PublicKey.Key.KeySize + " бит)"
            };
            foreach (X509Extension extension in certificate.Extensions)
            {
                lines.Add((string.IsNullOrEmpty(extension.Oid.FriendlyName) ? extension.Oid.Value : extension.Oid.FriendlyName) + ": " + extension.Format(false));
            }
            lines.Add("Отпечаток: " + certificate.Thumbprint);
            using (var form = new Form { Text = "Сертификат", ClientSize = new Size(560, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false })
            {
                form.Controls.Add(new TextBox { Name = "CertificateTextBox", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Text = string.Join(Environment.NewLine, lines) });
                form.ShowDialog(Control.FromHandle(hwndParent));
            }
        }
    }
}
