using System;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace CAClient
{
    /// <summary>
    /// Shows a PDF document as the text of its pages: Mono has no PDF viewer control.
    /// </summary>
    public partial class PreviewPdfDocumentForm : DevExpress.XtraEditors.XtraForm
    {
        public PreviewPdfDocumentForm(byte[] pdfBytes, string documentTitle)
        {
            InitializeComponent();
            Text = documentTitle;
            IconOptions.Icon = Properties.Resources.AppIcon;
            DocumentTextBox.Text = GetDocumentText(pdfBytes);
        }

        /// <summary>
        /// The text of each page in reading order, the pages parted by a blank line.
        /// </summary>
        internal static string GetDocumentText(byte[] pdfBytes)
        {
            using (var document = PdfDocument.Open(pdfBytes))
            {
                return string.Join(Environment.NewLine + Environment.NewLine, document.GetPages().Select(x => ContentOrderTextExtractor.GetText(x)));
            }
        }
    }
}
