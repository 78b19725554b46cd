namespace CAClient
{
    partial class CertificateRevocationForm
    {
        private void InitializeComponent()
        {
            this.CertificateLabel = new DevExpress.XtraEditors.LabelControl();
            this.ReasonLabel = new DevExpress.XtraEditors.LabelControl();
            this.ReasonComboBox = new DevExpress.XtraEditors.ComboBoxEdit();
            this.RevokeButton = new DevExpress.XtraEditors.SimpleButton();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // CertificateLabel
            // 
            this.CertificateLabel.Location = new System.Drawing.Point(12, 15);
            this.CertificateLabel.Name = "CertificateLabel";
            // 
            // ReasonLabel
            // 
            this.ReasonLabel.Location = new System.Drawing.Point(12, 48);
            this.ReasonLabel.Name = "ReasonLabel";
            this.ReasonLabel.Text = "Причина:";
            // 
            // ReasonComboBox
            // 
            this.ReasonComboBox.Location = new System.Drawing.Point(110, 45);
            this.ReasonComboBox.Name = "ReasonComboBox";
            this.ReasonComboBox.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.ReasonComboBox.Size = new System.Drawing.Size(340, 20);
            this.ReasonComboBox.TabIndex = 0;
            // 
            // RevokeButton
            // 
            this.RevokeButton.Location = new System.Drawing.Point(214, 85);
            this.RevokeButton.Name = "RevokeButton";
            this.RevokeButton.Size = new System.Drawing.Size(140, 27);
            this.RevokeButton.TabIndex = 1;
            this.RevokeButton.Text = "Отозвать";
            this.RevokeButton.Click += new System.EventHandler(this.RevokeButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(360, 85);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(90, 27);
            this.CloseButton.TabIndex = 2;
            this.CloseButton.Text = "Отмена";
            // 
            // CertificateRevocationForm
            // 
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(462, 124);
            this.Controls.Add(this.CertificateLabel);
            this.Controls.Add(this.ReasonLabel);
            this.Controls.Add(this.ReasonComboBox);
            this.Controls.Add(this.RevokeButton);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateRevocationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Отзыв/приостановление сертификата";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl CertificateLabel;
        private DevExpress.XtraEditors.LabelControl ReasonLabel;
        private DevExpress.XtraEditors.ComboBoxEdit ReasonComboBox;
        private DevExpress.XtraEditors.SimpleButton RevokeButton;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
    }
}
