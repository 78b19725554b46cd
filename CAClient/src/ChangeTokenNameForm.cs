using System;
using System.Windows.Forms;
using CommonLib.Common;
using SmartCardLib;

namespace CAClient
{
    /// <summary>
    /// Shows the name of the token in the given reader and writes the name the user types.
    /// </summary>
    public partial class ChangeTokenNameForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly string _cardReader;

        public ChangeTokenNameForm(string cardReader)
        {
            InitializeComponent();
            _cardReader = cardReader;
            Text = "Название токена " + cardReader;
            IconOptions.Icon = Properties.Resources.AppIcon;
            // This runs outside any try, so a failure reading the token name reaches the code that
            // creates the form.
            NameTextBox.Text = CryptoAPI.GetTokenName(cardReader);
        }

        private void ChangeButton_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only name is refused. Otherwise the name is trimmed before
            // writing, so surrounding spaces are never stored.
            if (string.IsNullOrWhiteSpace(NameTextBox.Text))
            {
                Utils.MessageBoxWarning("Введите название токена.");
                return;
            }
            try
            {
                Utils.LockForm(this, true);
                CryptoAPI.SetTokenName(_cardReader, NameTextBox.Text.Trim());
                CommonObject.WriteLog?.Invoke("Название токена изменено.");
                Utils.MessageBoxInformation("Название токена изменено.");
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                string msg = "Ошибка при смене названия токена: " + ex.GetAllErrorMessages();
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
