namespace CAClient
{
    partial class CertificateRequestForm
    {
        private void InitializeComponent()
        {
            this.CommonNameLabel = new DevExpress.XtraEditors.LabelControl();
            this.CommonNameTextBox = new DevExpress.XtraEditors.TextEdit();
            this.EmailLabel = new DevExpress.XtraEditors.LabelControl();
            this.EmailTextBox = new DevExpress.XtraEditors.TextEdit();
            this.OrganizationLabel = new DevExpress.XtraEditors.LabelControl();
            this.OrganizationTextBox = new DevExpress.XtraEditors.TextEdit();
            this.LocalityLabel = new DevExpress.XtraEditors.LabelControl();
            this.LocalityTextBox = new DevExpress.XtraEditors.TextEdit();
            this.CountryLabel = new DevExpress.XtraEditors.LabelControl();
            this.CountryTextBox = new DevExpress.XtraEditors.TextEdit();
            this.CardReaderLabel = new DevExpress.XtraEditors.LabelControl();
            this.CardReadersComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.CreateButton = new DevExpress.XtraEditors.SimpleButton();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // CommonNameLabel
            // 
            this.CommonNameLabel.Location = new System.Drawing.Point(12, 18);
            this.CommonNameLabel.Name = "CommonNameLabel";
            this.CommonNameLabel.Text = "Общее имя (ФИО):";
            // 
            // CommonNameTextBox
            // 
            this.CommonNameTextBox.Location = new System.Drawing.Point(150, 15);
            this.CommonNameTextBox.Name = "CommonNameTextBox";
            this.CommonNameTextBox.Size = new System.Drawing.Size(300, 20);
            this.CommonNameTextBox.TabIndex = 0;
            // 
            // EmailLabel
            // 
            this.EmailLabel.Location = new System.Drawing.Point(12, 48);
            this.EmailLabel.Name = "EmailLabel";
            this.EmailLabel.Text = "E-mail:";
            // 
            // EmailTextBox
            // 
            this.EmailTextBox.Location = new System.Drawing.Point(150, 45);
            this.EmailTextBox.Name = "EmailTextBox";
            this.EmailTextBox.Size = new System.Drawing.Size(300, 20);
            this.EmailTextBox.TabIndex = 1;
            // 
            // OrganizationLabel
            // 
            this.OrganizationLabel.Location = new System.Drawing.Point(12, 78);
            this.OrganizationLabel.Name = "OrganizationLabel";
            this.OrganizationLabel.Text = "Организация:";
            // 
            // OrganizationTextBox
            // 
            this.OrganizationTextBox.Location = new System.Drawing.Point(150, 75);
            this.OrganizationTextBox.Name = "OrganizationTextBox";
            this.OrganizationTextBox.Size = new System.Drawing.Size(300, 20);
            this.OrganizationTextBox.TabIndex = 2;
            // 
            // LocalityLabel
            // 
            this.LocalityLabel.Location = new System.Drawing.Point(12, 108);
            this.LocalityLabel.Name = "LocalityLabel";
            this.LocalityLabel.Text = "Город:";
            // 
            // LocalityTextBox
            // 
            this.LocalityTextBox.Location = new System.Drawing.Point(150, 105);
            this.LocalityTextBox.Name = "LocalityTextBox";
            this.LocalityTextBox.Size = new System.Drawing.Size(300, 20);
            this.LocalityTextBox.TabIndex = 3;
            // 
            // CountryLabel
            // 
            this.CountryLabel.Location = new System.Drawing.Point(12, 138);
            this.CountryLabel.Name = "CountryLabel";
            this.CountryLabel.Text = "Страна:";
            // 
            // CountryTextBox
            // 
            this.CountryTextBox.Location = new System.Drawing.Point(150, 135);
            this.CountryTextBox.Name = "CountryTextBox";
            this.CountryTextBox.Size = new System.Drawing.Size(300, 20);
            this.CountryTextBox.TabIndex = 4;
            // 
            // CardReaderLabel
            // 
            this.CardReaderLabel.Location = new System.Drawing.Point(12, 168);
            this.CardReaderLabel.Name = "CardReaderLabel";
            this.CardReaderLabel.Text = "Смарт-карта:";
            // 
            // CardReadersComboBox
            // 
            this.CardReadersComboBox.Location = new System.Drawing.Point(150, 165);
            this.CardReadersComboBox.Name = "CardReadersComboBox";
            this.CardReadersComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CardReadersComboBox.Size = new System.Drawing.Size(300, 20);
            this.CardReadersComboBox.TabIndex = 5;
            // 
            // CreateButton
            // 
            this.CreateButton.Location = new System.Drawing.Point(214, 205);
            this.CreateButton.Name = "CreateButton";
            this.CreateButton.Size = new System.Drawing.Size(140, 27);
            this.CreateButton.TabIndex = 6;
            this.CreateButton.Text = "Создать запрос";
            this.CreateButton.Click += new System.EventHandler(this.CreateButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(360, 205);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(90, 27);
            this.CloseButton.TabIndex = 7;
            this.CloseButton.Text = "Отмена";
            // 
            // CertificateRequestForm
            // 
            this.AcceptButton = this.CreateButton;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(462, 244);
            this.Controls.Add(this.CommonNameLabel);
            this.Controls.Add(this.CommonNameTextBox);
            this.Controls.Add(this.EmailLabel);
            this.Controls.Add(this.EmailTextBox);
            this.Controls.Add(this.OrganizationLabel);
            this.Controls.Add(this.OrganizationTextBox);
            this.Controls.Add(this.LocalityLabel);
            this.Controls.Add(this.LocalityTextBox);
            this.Controls.Add(this.CountryLabel);
            this.Controls.Add(this.CountryTextBox);
            this.Controls.Add(this.CardReaderLabel);
            this.Controls.Add(this.CardReadersComboBox);
            this.Controls.Add(this.CreateButton);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateRequestForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Запрос на сертификат";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl CommonNameLabel;
        private DevExpress.XtraEditors.TextEdit CommonNameTextBox;
        private DevExpress.XtraEditors.LabelControl EmailLabel;
        private DevExpress.XtraEditors.TextEdit EmailTextBox;
        private DevExpress.XtraEditors.LabelControl OrganizationLabel;
        private DevExpress.XtraEditors.TextEdit OrganizationTextBox;
        private DevExpress.XtraEditors.LabelControl LocalityLabel;
        private DevExpress.XtraEditors.TextEdit LocalityTextBox;
        private DevExpress.XtraEditors.LabelControl CountryLabel;
        private DevExpress.XtraEditors.TextEdit CountryTextBox;
        private DevExpress.XtraEditors.LabelControl CardReaderLabel;
        private DevExpress.XtraEditors.ComboBoxEdit CardReadersComboBox;
        private DevExpress.XtraEditors.SimpleButton CreateButton;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
    }
}
