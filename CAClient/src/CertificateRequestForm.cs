using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonLib.Common;
using CommonLib.Dto;
using SmartCardLib;

namespace CAClient
{
    /// <summary>
    /// Takes the subject of a new certificate (pre-filled from the client's data) and the card that is to hold its
    /// key, and hands both to the request action; closes once the action has run.
    /// </summary>
    public partial class CertificateRequestForm : DevExpress.XtraEditors.XtraForm
    {
        private readonly Func<SubjectDto, string, Task<bool>> _createCertificateRequestAction;

        public CertificateRequestForm(Func<SubjectDto, string, Task<bool>> createCertificateRequestAction, ClientDto clientDto)
        {
            InitializeComponent();
            _createCertificateRequestAction = createCertificateRequestAction;
            IconOptions.Icon = Properties.Resources.AppIcon;
            CommonNameTextBox.Text = clientDto.CommonName;
            EmailTextBox.Text = clientDto.Email;
            OrganizationTextBox.Text = clientDto.Organization;
            LocalityTextBox.Text = clientDto.Locality;
            CountryTextBox.Text = clientDto.Country;
            using (CardNative card = new CardNative())
            {
                CardReadersComboBox.Properties.Items.AddRange(card.ListReaders() ?? new string[0]);
            }
            if (CardReadersComboBox.Properties.Items.Count > 0)
            {
                CardReadersComboBox.SelectedIndex = 0;
            }
        }

        private async void CreateButton_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(CommonNameTextBox.Text))
            {
                Utils.MessageBoxWarning("Введите общее имя (ФИО владельца сертификата).");
                return;
            }
            if (CardReadersComboBox.SelectedIndex == -1)
            {
                Utils.MessageBoxWarning("Выберите смарт-карту.");
                return;
            }
            // The distinguished name as the framework writes it, most significant part last; empty parts are left out.
            var parts = new[] { "CN=" + CommonNameTextBox.Text, "E=" + EmailTextBox.Text, "O=" + OrganizationTextBox.Text, "L=" + LocalityTextBox.Text, "C=" + CountryTextBox.Text }
                .Select(x => x.Trim()).Where(x => !x.EndsWith("="));
            var subjectDto = new SubjectDto { CommonName = CommonNameTextBox.Text.Trim(), SubjectName = string.Join(", ", parts) };
            CreateButton.Enabled = false;
            if (await _createCertificateRequestAction(subjectDto, CardReadersComboBox.Text))
            {
                DialogResult = DialogResult.OK;
            }
            CreateButton.Enabled = true;
        }
    }
}
