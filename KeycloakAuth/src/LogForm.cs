namespace KeycloakAuth
{
    /// <summary>
    /// Shows the sign-in log as it was when the form was opened.
    /// </summary>
    public partial class LogForm : DevExpress.XtraEditors.XtraForm
    {
        public LogForm(string text)
        {
            InitializeComponent();
            LogTextBox.Text = text;
        }
    }
}
