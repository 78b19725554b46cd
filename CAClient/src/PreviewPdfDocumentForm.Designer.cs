namespace CAClient
{
    partial class PreviewPdfDocumentForm
    {
        private void InitializeComponent()
        {
            this.DocumentTextBox = new System.Windows.Forms.TextBox();
            this.CloseButton = new DevExpress.XtraEditors.SimpleButton();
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
            // CloseButton
            // 
            this.CloseButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.Size = new System.Drawing.Size(600, 30);
            this.CloseButton.TabIndex = 1;
            this.CloseButton.Text = "Закрыть";
            // 
            // PreviewPdfDocumentForm
            // 
            this.AcceptButton = this.CloseButton;
            this.CancelButton = this.CloseButton;
            this.ClientSize = new System.Drawing.Size(600, 500);
            this.Controls.Add(this.DocumentTextBox);
            this.Controls.Add(this.CloseButton);
            this.Name = "PreviewPdfDocumentForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox DocumentTextBox;
        private DevExpress.XtraEditors.SimpleButton CloseButton;
    }
}
