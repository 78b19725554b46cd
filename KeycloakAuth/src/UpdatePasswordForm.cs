using CommonLib.Common;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace KeycloakAuth
{
    /// <summary>
    /// Asks for the new password twice and hands it to the sign-in flow; closes once the server took it.
    /// </summary>
    public partial class UpdatePasswordForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly Func<string, Task<bool>> _updatePasswordAction;

        public UpdatePasswordForm(Func<string, Task<bool>> updatePasswordAction)
        {
            InitializeComponent();
            _updatePasswordAction = updatePasswordAction;
        }

        private async void OkButton_Click(object sender, EventArgs e)
        {
            // Only emptiness is checked here; whitespace passes and any other password rule is
            // left to the action.
            if (string.IsNullOrEmpty(NewPasswordTextBox.Text))
            {
                Utils.MessageBoxWarning("Введите новый пароль!");
                return;
            }
            // An exact, case-sensitive comparison.
            if (NewPasswordTextBox.Text != ConfirmPasswordTextBox.Text)
            {
                Utils.MessageBoxWarning("Пароли не совпадают!");
                return;
            }
            // Disabled while awaiting, so a second click or Enter through AcceptButton cannot
            // start another change.
            OkButton.Enabled = false;
            try
            {
                // false keeps the form open for another try; an exception from the action is not
                // caught here, but finally still re-enables the button.
                if (await _updatePasswordAction(NewPasswordTextBox.Text))
                {
                    DialogResult = DialogResult.OK;
                }
            }
            finally
            {
                OkButton.Enabled = true;
            }
        }
    }
}
