namespace CAClient
{
    partial class DocSigningForm
    {
        private void InitializeComponent()
        {
            this.DocumentTextBox = new System.Windows.Forms.TextBox();
            this.SigningPanel = new DevExpress.XtraEditors.PanelControl();
            this.CertificateLabel = new DevExpress.XtraEditors.LabelControl();
            this.CertificatesComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.SignButton = new DevExpress.XtraEditors.SimpleButton();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.SigningPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DocumentTextBox
            // 
            this.DocumentTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentTextBox.Multiline = true;
            this.DocumentTextBox.Name = "DocumentTextBox";
            this.DocumentTextBox.ReadOnly = true;
            this.DocumentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.DocumentTextBox.TabStop = false;
            this.DocumentTextBox.WordWrap = false;
            // 
            // SigningPanel
            // 
            this.SigningPanel.Controls.Add(this.CertificateLabel);
            this.SigningPanel.Controls.Add(this.CertificatesComboBox);
            this.SigningPanel.Controls.Add(this.SignButton);
            this.SigningPanel.Controls.Add(this.CloseButton);
            this.SigningPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.SigningPanel.Name = "SigningPanel";
            this.SigningPanel.Size = new System.Drawing.Size(640, 70);
            this.SigningPanel.TabIndex = 1;
            // 
            // CertificateLabel
            // 
            this.CertificateLabel.Location = new System.Drawing.Point(12, 10);
            this.CertificateLabel.Name = "CertificateLabel";
            this.CertificateLabel.Text = "Сертификат для подписи:";
            // 
            // CertificatesComboBox
            // 
            this.CertificatesComboBox.Location = new System.Drawing.Point(12, 32);
            this.CertificatesComboBox.Name = "CertificatesComboBox";
            this.CertificatesComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.CertificatesComboBox.Size = new System.Drawing.Size(420, 20);
            this.CertificatesComboBox.TabIndex = 0;
            // 
            // SignButton
            // 
            this.SignButton.Location = new System.Drawing.Point(442, 29);
            this.SignButton.Name = "SignButton";
            this.SignButton.Size = new System.Drawing.Size(90, 27);
            this.SignButton.TabIndex = 1;
            this.SignButton.Text = "Подписать";
            this.SignButton.Click += new System.EventHandler(this.SignButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(538, 29);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(90, 27);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = "Отмена";
            // 
            // DocSigningForm
            // 
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(640, 520);
            this.Controls.Add(this.DocumentTextBox);
            this.Controls.Add(this.SigningPanel);
            this.Name = "DocSigningForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.SigningPanel.ResumeLayout(false);
            this.SigningPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox DocumentTextBox;
        private DevExpress.XtraEditors.PanelControl SigningPanel;
        private DevExpress.XtraEditors.LabelControl CertificateLabel;
        private DevExpress.XtraEditors.ComboBoxEdit CertificatesComboBox;
        private DevExpress.XtraEditors.SimpleButton SignButton;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
    }
}
