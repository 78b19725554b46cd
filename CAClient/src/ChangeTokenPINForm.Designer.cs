namespace CAClient
{
    partial class ChangeTokenPINForm
    {
        private void InitializeComponent()
        {
            this.CurrentPinLabel = new DevExpress.XtraEditors.LabelControl();
            this.CurrentPinTextBox = new DevExpress.XtraEditors.TextEdit();
            this.NewPinLabel = new DevExpress.XtraEditors.LabelControl();
            this.NewPinTextBox = new DevExpress.XtraEditors.TextEdit();
            this.ConfirmPinLabel = new DevExpress.XtraEditors.LabelControl();
            this.ConfirmPinTextBox = new DevExpress.XtraEditors.TextEdit();
            this.ChangeButton = new DevExpress.XtraEditors.SimpleButton();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // CurrentPinLabel
            // 
            this.CurrentPinLabel.Location = new System.Drawing.Point(12, 18);
            this.CurrentPinLabel.Name = "CurrentPinLabel";
            this.CurrentPinLabel.Text = "Текущий PIN-код:";
            // 
            // CurrentPinTextBox
            // 
            this.CurrentPinTextBox.Location = new System.Drawing.Point(180, 15);
            this.CurrentPinTextBox.Name = "CurrentPinTextBox";
            this.CurrentPinTextBox.Properties.PasswordChar = '*';
            this.CurrentPinTextBox.Size = new System.Drawing.Size(200, 20);
            this.CurrentPinTextBox.TabIndex = 0;
            // 
            // NewPinLabel
            // 
            this.NewPinLabel.Location = new System.Drawing.Point(12, 48);
            this.NewPinLabel.Name = "NewPinLabel";
            this.NewPinLabel.Text = "Новый PIN-код:";
            // 
            // NewPinTextBox
            // 
            this.NewPinTextBox.Location = new System.Drawing.Point(180, 45);
            this.NewPinTextBox.Name = "NewPinTextBox";
            this.NewPinTextBox.Properties.PasswordChar = '*';
            this.NewPinTextBox.Size = new System.Drawing.Size(200, 20);
            this.NewPinTextBox.TabIndex = 1;
            // 
            // ConfirmPinLabel
            // 
            this.ConfirmPinLabel.Location = new System.Drawing.Point(12, 78);
            this.ConfirmPinLabel.Name = "ConfirmPinLabel";
            this.ConfirmPinLabel.Text = "Подтверждение PIN-кода:";
            // 
            // ConfirmPinTextBox
            // 
            this.ConfirmPinTextBox.Location = new System.Drawing.Point(180, 75);
            this.ConfirmPinTextBox.Name = "ConfirmPinTextBox";
            this.ConfirmPinTextBox.Properties.PasswordChar = '*';
            this.ConfirmPinTextBox.Size = new System.Drawing.Size(200, 20);
            this.ConfirmPinTextBox.TabIndex = 2;
            // 
            // ChangeButton
            // 
            this.ChangeButton.Location = new System.Drawing.Point(194, 110);
            this.ChangeButton.Name = "ChangeButton";
            this.ChangeButton.Size = new System.Drawing.Size(90, 27);
            this.ChangeButton.TabIndex = 3;
            this.ChangeButton.Text = "Изменить";
            this.ChangeButton.Click += new System.EventHandler(this.ChangeButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(290, 110);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(90, 27);
            this.CloseButton.TabIndex = 4;
            this.CloseButton.Text = "Отмена";
            // 
            // ChangeTokenPINForm
            // 
            this.AcceptButton = this.ChangeButton;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(392, 149);
            this.Controls.Add(this.CurrentPinLabel);
            this.Controls.Add(this.CurrentPinTextBox);
            this.Controls.Add(this.NewPinLabel);
            this.Controls.Add(this.NewPinTextBox);
            this.Controls.Add(this.ConfirmPinLabel);
            this.Controls.Add(this.ConfirmPinTextBox);
            this.Controls.Add(this.ChangeButton);
            this.Controls.Add(this.CloseButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ChangeTokenPINForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.LabelControl CurrentPinLabel;
        private DevExpress.XtraEditors.TextEdit CurrentPinTextBox;
        private DevExpress.XtraEditors.LabelControl NewPinLabel;
        private DevExpress.XtraEditors.TextEdit NewPinTextBox;
        private DevExpress.XtraEditors.LabelControl ConfirmPinLabel;
        private DevExpress.XtraEditors.TextEdit ConfirmPinTextBox;
        private DevExpress.XtraEditors.SimpleButton ChangeButton;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
    }
}
