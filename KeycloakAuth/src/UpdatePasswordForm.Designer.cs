namespace KeycloakAuth
{
    partial class UpdatePasswordForm
    {
        private void InitializeComponent()
        {
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.NewPasswordTextBox = new DevExpress.XtraEditors.TextEdit();
            this.ConfirmPasswordTextBox = new DevExpress.XtraEditors.TextEdit();
            this.OkButton = new DevExpress.XtraEditors.SimpleButton();
            this.CancelButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(12, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Text = "Новый пароль:";
            // 
            // NewPasswordTextBox
            // 
            this.NewPasswordTextBox.Location = new System.Drawing.Point(12, 31);
            this.NewPasswordTextBox.Name = "NewPasswordTextBox";
            this.NewPasswordTextBox.Properties.UseSystemPasswordChar = true;
            this.NewPasswordTextBox.Size = new System.Drawing.Size(296, 20);
            this.NewPasswordTextBox.TabIndex = 0;
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(12, 60);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Text = "Подтверждение пароля:";
            // 
            // ConfirmPasswordTextBox
            // 
            this.ConfirmPasswordTextBox.Location = new System.Drawing.Point(12, 79);
            this.ConfirmPasswordTextBox.Name = "ConfirmPasswordTextBox";
            this.ConfirmPasswordTextBox.Properties.UseSystemPasswordChar = true;
            this.ConfirmPasswordTextBox.Size = new System.Drawing.Size(296, 20);
            this.ConfirmPasswordTextBox.TabIndex = 1;
            // 
            // OkButton
            // 
            this.OkButton.Location = new System.Drawing.Point(72, 115);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(115, 27);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "Сменить пароль";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelButton2
            // 
            this.CancelButton2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton2.Location = new System.Drawing.Point(193, 115);
            this.CancelButton2.Name = "CancelButton2";
            this.CancelButton2.Size = new System.Drawing.Size(115, 27);
            this.CancelButton2.TabIndex = 3;
            this.CancelButton2.Text = "Отмена";
            // 
            // UpdatePasswordForm
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelButton2;
            this.ClientSize = new System.Drawing.Size(320, 154);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.NewPasswordTextBox);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.ConfirmPasswordTextBox);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelButton2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdatePasswordForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Смена пароля";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TextEdit NewPasswordTextBox;
        private DevExpress.XtraEditors.TextEdit ConfirmPasswordTextBox;
        private DevExpress.XtraEditors.SimpleButton OkButton;
        private DevExpress.XtraEditors.SimpleButton CancelButton2;
    }
}
