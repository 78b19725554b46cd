using System.Globalization;
using System.Windows;
using BRIVAVIK.Setup.Properties;

namespace BRIVAVIK.Setup {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        /// <summary>
        /// The setup window closes only while this is true: it is false from the start of the
        /// install until the Close button of the install screen sets it again.
        /// </summary>
        public bool AllowClose { get; set; } = true;

        protected override void OnStartup(StartupEventArgs e) {
            // The labels are read on the installer's worker thread, so the setting goes to every
            // thread's default culture.
            if (!string.IsNullOrEmpty(Settings.Default.Locale))
                CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(Settings.Default.Locale);
            base.OnStartup(e);
        }
    }
}
