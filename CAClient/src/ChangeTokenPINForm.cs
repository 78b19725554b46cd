using System;
using System.Windows.Forms;
using CommonLib.Common;
using Net.Pkcs11Interop.Common;
using SmartCardLib;

namespace CAClient
{
    /// <summary>
    /// Changes the user PIN of the token in the given reader. The current PIN is checked by a login first, so a
    /// wrong one is refused before anything changes.
    /// </summary>
    public partial class ChangeTokenPINForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly string _cardReader;

        public ChangeTokenPINForm(string cardReader)
        {
            InitializeComponent();
            _cardReader = cardReader;
            Text = "Смена PIN-кода токена " + cardReader;
            IconOptions.Icon = Properties.Resources.AppIcon;
        }

        private void ChangeButton_Click(object sender, EventArgs e)
        {
            // The comparison is exact and ordinal, so spaces and case count. The current PIN is
            // not checked here; the login below rejects a wrong one.
            if (NewPinTextBox.Text.Length == 0 || NewPinTextBox.Text != ConfirmPinTextBox.Text)
            {
                Utils.MessageBoxWarning("Новый PIN-код не введен или не совпадает с подтверждением.");
                return;
            }
            try
            {
                Utils.LockForm(this, true);
                // Only an incorrect PIN becomes a plain warning here. Any other PKCS#11 error goes
                // to the outer catch and is logged as a failure.
                try
                {
                    CryptoAPI.CheckLogin(_cardReader, CurrentPinTextBox.Text, false);
                }
                catch (Pkcs11Exception ex) when (ex.RV == CKR.CKR_PIN_INCORRECT)
                {
                    Utils.MessageBoxWarning("Неверный текущий PIN-код.");
                    return;
                }
                // Reached only after the login with the current PIN succeeded.
                CryptoAPI.SetTokenPin(_cardReader, CurrentPinTextBox.Text, NewPinTextBox.Text);
                CommonObject.WriteLog?.Invoke("PIN-код токена изменен.");
                Utils.MessageBoxInformation("PIN-код токена изменен.");
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при смене PIN-кода токена: " + ex.GetAllErrorMessages();
                CommonObject.WriteLog?.Invoke(msg);
                Utils.MessageBoxError(msg);
            }
            finally
            {
                Utils.LockForm(this, false);
            }
        }
    }
}
