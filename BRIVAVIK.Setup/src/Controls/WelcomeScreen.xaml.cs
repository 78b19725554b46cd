using System.Windows;
using System.Windows.Controls;

namespace BRIVAVIK.Setup.Controls {
    /// <summary>
    /// Interaction logic for WelcomeScreen.xaml
    /// </summary>
    public partial class WelcomeScreen : Page {
        /// <summary>
        /// The page has no behaviour of its own; everything shown comes from its XAML.
        /// </summary>
        public WelcomeScreen() {
            InitializeComponent();
        }
    }
}
