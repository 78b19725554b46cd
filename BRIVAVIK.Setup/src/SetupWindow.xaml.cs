using System.ComponentModel;
using System.Windows;
using BRIVAVIK.Setup.Controls;
using ValvaVex.BusinessSytem;

namespace BRIVAVIK.Setup {
    /// <summary>
    /// Shows the welcome screen; Proceed moves on to the install screen, which starts the install.
    /// </summary>
    public partial class SetupWindow : Window {
        public SetupWindow() {
            InitializeComponent();

            txtWelcome1.Text = LocalizedStringTable.Installer_Welcome1;
            txtWelcome2.Text = LocalizedStringTable.Installer_Welcome2;
            btnProceed.Content = LocalizedStringTable.Installer_Proceed;
            btnCancel.Content = LocalizedStringTable.Installer_Cancel;
        }

        private void btnProceed_Click(object sender, RoutedEventArgs e) {
            ((App)App.Current).AllowClose = false;
            stkWelcome.Visibility = Visibility.Collapsed;
            frmContent.Navigate(new InstallScreen());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e) {
            // While AllowClose is false every close is refused, whether from Cancel or from the
            // title bar.
            e.Cancel = !((App)App.Current).AllowClose;
        }
    }
}
