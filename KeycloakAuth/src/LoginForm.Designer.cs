namespace KeycloakAuth
{
    partial class LoginForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.ConfirmOTPCodePanel = new DevExpress.XtraEditors.PanelControl();
            this.ResendOTPCodeButton = new DevExpress.XtraEditors.SimpleButton();
            this.ConfirmOTPCodeButton = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.OTPCodeTextBox = new DevExpress.XtraEditors.TextEdit();
            this.LoginButton = new DevExpress.XtraEditors.SimpleButton();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
            this.ShowAuthLogFormButton = new DevExpress.XtraEditors.SimpleButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.UsernamePasswordPanel = new DevExpress.XtraEditors.PanelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.PasswordTextBox = new DevExpress.XtraEditors.TextEdit();
            this.UsernameTextBox = new DevExpress.XtraEditors.TextEdit();
            this.StatusLabel = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.ConfirmOTPCodePanel)).BeginInit();
            this.ConfirmOTPCodePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OTPCodeTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UsernamePasswordPanel)).BeginInit();
            this.UsernamePasswordPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PasswordTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UsernameTextBox.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ConfirmOTPCodePanel
            // 
            this.ConfirmOTPCodePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ConfirmOTPCodePanel.Controls.Add(this.ResendOTPCodeButton);
            this.ConfirmOTPCodePanel.Controls.Add(this.ConfirmOTPCodeButton);
            this.ConfirmOTPCodePanel.Controls.Add(this.labelControl3);
            this.ConfirmOTPCodePanel.Controls.Add(this.OTPCodeTextBox);
            this.ConfirmOTPCodePanel.Location = new System.Drawing.Point(180, 12);
            this.ConfirmOTPCodePanel.Name = "ConfirmOTPCodePanel";
            this.ConfirmOTPCodePanel.Size = new System.Drawing.Size(300, 94);
            this.ConfirmOTPCodePanel.TabIndex = 9;
            this.ConfirmOTPCodePanel.Visible = false;
            // 
            // ResendOTPCodeButton
            // 
            this.ResendOTPCodeButton.Location = new System.Drawing.Point(165, 51);
            this.ResendOTPCodeButton.Name = "ResendOTPCodeButton";
            this.ResendOTPCodeButton.Size = new System.Drawing.Size(128, 27);
            this.ResendOTPCodeButton.TabIndex = 6;
            this.ResendOTPCodeButton.Text = "Запросить новый код";
            this.ResendOTPCodeButton.Click += new System.EventHandler(this.ResendOTPCodeButton_Click);
            // 
            // ConfirmOTPCodeButton
            // 
            this.ConfirmOTPCodeButton.Location = new System.Drawing.Point(4, 51);
            this.ConfirmOTPCodeButton.Name = "ConfirmOTPCodeButton";
            this.ConfirmOTPCodeButton.Size = new System.Drawing.Size(128, 27);
            this.ConfirmOTPCodeButton.TabIndex = 5;
            this.ConfirmOTPCodeButton.Text = "Отправить";
            this.ConfirmOTPCodeButton.Click += new System.EventHandler(this.ConfirmOTPCodeButton_Click);
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.Location = new System.Drawing.Point(4, 28);
            this.labelControl3.Margin = new System.Windows.Forms.Padding(4);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(54, 16);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Код OTP:";
            // 
            // OTPCodeTextBox
            // 
            this.OTPCodeTextBox.Location = new System.Drawing.Point(66, 25);
            this.OTPCodeTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.OTPCodeTextBox.Name = "OTPCodeTextBox";
            this.OTPCodeTextBox.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.OTPCodeTextBox.Properties.Appearance.Options.UseFont = true;
            this.OTPCodeTextBox.Size = new System.Drawing.Size(227, 22);
            this.OTPCodeTextBox.TabIndex = 3;
            this.OTPCodeTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OTPCodeTextBox_KeyDown);
            // 
            // LoginButton
            // 
            this.LoginButton.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.LoginButton.Appearance.Options.UseFont = true;
            this.LoginButton.Location = new System.Drawing.Point(180, 147);
            this.LoginButton.Name = "LoginButton";
            this.LoginButton.Size = new System.Drawing.Size(140, 35);
            this.LoginButton.TabIndex = 4;
            this.LoginButton.Text = "Вход";
            this.LoginButton.Click += new System.EventHandler(this.LoginButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.CloseButton.Appearance.Options.UseFont = true;
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CloseButton.Location = new System.Drawing.Point(340, 147);
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(140, 35);
            this.CloseButton.TabIndex = 5;
            this.CloseButton.Text = "Отмена";
            // 
            // ShowAuthLogFormButton
            // 
            this.ShowAuthLogFormButton.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.ShowAuthLogFormButton.Appearance.Options.UseFont = true;
            this.ShowAuthLogFormButton.Location = new System.Drawing.Point(12, 147);
            this.ShowAuthLogFormButton.Name = "ShowAuthLogFormButton";
            this.ShowAuthLogFormButton.Size = new System.Drawing.Size(110, 35);
            this.ShowAuthLogFormButton.TabIndex = 10;
            this.ShowAuthLogFormButton.Text = "Показать лог";
            this.ShowAuthLogFormButton.Visible = false;
            this.ShowAuthLogFormButton.Click += new System.EventHandler(this.ShowAuthLogFormButton_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox2.Image = global::KeycloakAuth.Properties.Resources.logo_ralmetec;
            this.pictureBox2.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBox2.InitialImage")));
            this.pictureBox2.Location = new System.Drawing.Point(12, 12);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(110, 110);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 11;
            this.pictureBox2.TabStop = false;
            // 
            // UsernamePasswordPanel
            // 
            this.UsernamePasswordPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.UsernamePasswordPanel.Controls.Add(this.labelControl2);
            this.UsernamePasswordPanel.Controls.Add(this.labelControl1);
            this.UsernamePasswordPanel.Controls.Add(this.PasswordTextBox);
            this.UsernamePasswordPanel.Controls.Add(this.UsernameTextBox);
            this.UsernamePasswordPanel.Location = new System.Drawing.Point(180, 12);
            this.UsernamePasswordPanel.Name = "UsernamePasswordPanel";
            this.UsernamePasswordPanel.Size = new System.Drawing.Size(300, 94);
            this.UsernamePasswordPanel.TabIndex = 13;
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl2.Appearance.Options.UseFont = true;
            this.labelControl2.Location = new System.Drawing.Point(1, 51);
            this.labelControl2.Margin = new System.Windows.Forms.Padding(4);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(48, 16);
            this.labelControl2.TabIndex = 7;
            this.labelControl2.Text = "Пароль:";
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl1.Appearance.Options.UseFont = true;
            this.labelControl1.Location = new System.Drawing.Point(1, 4);
            this.labelControl1.Margin = new System.Windows.Forms.Padding(4);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(76, 16);
            this.labelControl1.TabIndex = 6;
            this.labelControl1.Text = "Логин/email:";
            // 
            // PasswordTextBox
            // 
            this.PasswordTextBox.Location = new System.Drawing.Point(1, 70);
            this.PasswordTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.PasswordTextBox.Name = "PasswordTextBox";
            this.PasswordTextBox.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.PasswordTextBox.Properties.Appearance.Options.UseFont = true;
            this.PasswordTextBox.Properties.MaxLength = 50;
            this.PasswordTextBox.Properties.PasswordChar = '*';
            this.PasswordTextBox.Properties.UseSystemPasswordChar = true;
            this.PasswordTextBox.Size = new System.Drawing.Size(296, 22);
            this.PasswordTextBox.TabIndex = 5;
            this.PasswordTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PasswordTextBox_KeyDown);
            // 
            // UsernameTextBox
            // 
            this.UsernameTextBox.Location = new System.Drawing.Point(1, 22);
            this.UsernameTextBox.Margin = new System.Windows.Forms.Padding(4);
            this.UsernameTextBox.Name = "UsernameTextBox";
            this.UsernameTextBox.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.UsernameTextBox.Properties.Appearance.Options.UseFont = true;
            this.UsernameTextBox.Size = new System.Drawing.Size(296, 22);
            this.UsernameTextBox.TabIndex = 4;
            this.UsernameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UsernameTextBox_KeyDown);
            // 
            // StatusLabel
            // 
            this.StatusLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.StatusLabel.Appearance.Options.UseFont = true;
            this.StatusLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.StatusLabel.Location = new System.Drawing.Point(181, 108);
            this.StatusLabel.Margin = new System.Windows.Forms.Padding(4);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(296, 16);
            this.StatusLabel.TabIndex = 14;
            this.StatusLabel.Text = "                  ";
            // 
            // LoginForm
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(221)))), ((int)(((byte)(238)))));
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(486, 190);
            this.Controls.Add(this.ConfirmOTPCodePanel);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.ShowAuthLogFormButton);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.LoginButton);
            this.Controls.Add(this.UsernamePasswordPanel);
            this.Font = new System.Drawing.Font("Tahoma", 10F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Аутентификация";
            this.Load += new System.EventHandler(this.LoginForm_Load);
            this.Shown += new System.EventHandler(this.LoginForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LoginForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.ConfirmOTPCodePanel)).EndInit();
            this.ConfirmOTPCodePanel.ResumeLayout(false);
            this.ConfirmOTPCodePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.OTPCodeTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UsernamePasswordPanel)).EndInit();
            this.UsernamePasswordPanel.ResumeLayout(false);
            this.UsernamePasswordPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PasswordTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UsernameTextBox.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.PanelControl ConfirmOTPCodePanel;
        private DevExpress.XtraEditors.SimpleButton ConfirmOTPCodeButton;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.TextEdit OTPCodeTextBox;
        private DevExpress.XtraEditors.SimpleButton LoginButton;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
        private DevExpress.XtraEditors.SimpleButton ShowAuthLogFormButton;
        private System.Windows.Forms.PictureBox pictureBox2;
        private DevExpress.XtraEditors.PanelControl UsernamePasswordPanel;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.TextEdit PasswordTextBox;
        private DevExpress.XtraEditors.TextEdit UsernameTextBox;
        private DevExpress.XtraEditors.LabelControl StatusLabel;
        private DevExpress.XtraEditors.SimpleButton ResendOTPCodeButton;
    }
}
