/*
 * Hosts the install progress page: loading it starts the installation, and the page then reacts to
 * the shared controller's change notifications. A "Tasks" notice redraws the task list. An
 * "InstallationFinished" notice colours the final status by whether any task reported an error,
 * copies the task report to the clipboard and reveals the finished panel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using ValvaVex.BusinessSytem;

namespace BRIVAVIK.Setup.Controls {
    /// <summary>
    /// Interaction logic for InstallScreen.xaml
    /// </summary>
    public partial class InstallScreen : Page {
        

        public InstallScreen() {
            InitializeComponent();

            InstallerController.Instance.PropertyChanged +=new PropertyChangedEventHandler(Instance_PropertyChanged);
        }

        /// <summary>
        /// RunInstall is called from Page_Loaded on the UI thread, so the BackgroundWorker raises
        /// the controller's events back on that thread. This is why the handler can touch controls
        /// directly.
        /// </summary>
        void Instance_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "Tasks") 
                TaskList.Refresh();

            if(e.PropertyName == "InstallationFinished") {
                // A single task with a non-empty Error makes the whole run red. For example, three
                // tasks where one has Error "x" give a count of 1, which is above 0.
                if(InstallerController.Instance.Tasks.Where(t=>!string.IsNullOrEmpty(t.Error)).Count() > 0) {
                    txtFinalStatus.Foreground = new SolidColorBrush(Colors.Red);
                    txtFinalStatus.Text = LocalizedStringTable.Installer_InstallationFinishedWithErrors;
                } else {
                    txtFinalStatus.Foreground = new SolidColorBrush(Colors.Green);
                    txtFinalStatus.Text = LocalizedStringTable.Installer_InstallationFinished;
                }

                // Clipboard.SetText can throw when the clipboard cannot be opened. Swallowing that
                // lets the finished panel still appear.
                try {
                    Clipboard.SetText(InstallerController.Instance.TasksToString());
                } catch {}

                stkFinished.Visibility = System.Windows.Visibility.Visible;
            } 
        }

        private void Page_Loaded(object sender, RoutedEventArgs e) {
            InstallerController.Instance.RunInstall();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e) {
             ((App)App.Current).AllowClose = true;
            Window.GetWindow(this).Close();
        }

        private void btnUpgradeLicense_Click(object sender, RoutedEventArgs e) {
            // False comes back both when the upgrade is not allowed and when the migration itself
            // fails, so both cases show the same message.
            if(!InstallerController.Instance.RunLicenseMigrator()) {
                MessageBox.Show("NOAH 4 license migrator exited with error code.");
            }
        }
    }
}
