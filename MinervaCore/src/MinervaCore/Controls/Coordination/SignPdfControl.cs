/*
 * Lays out the common signing screen and runs the signing: a subclass adds its key fields to
 * m_fields and implements the abstract Sign overload, while the shared Sign reads the common
 * fields, builds the output name and reports the result. The Sign button calls the shared method,
 * which makes a new PdfSigner for each attempt and reads its LastError after the subclass has used
 * it.
 */
using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Framework;
using MinervaLib.Certificates;
using System;
using System.IO;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// What both signing screens share: the PDF, the page, and the signature's position and size
    /// as fractions of the page (Y measured from the top). The signed copy is written beside the
    /// PDF with "-signed" added to its name.
    /// </summary>
    public abstract class SignPdfControl : SequenceItem
    {
        internal LabeledTextBox m_pdfFile = new LabeledTextBox("PDF file");
        internal LabeledDouble m_page = new LabeledDouble("Page");
        internal LabeledDouble m_posX = new LabeledDouble("Position X (0-1)");
        internal LabeledDouble m_posY = new LabeledDouble("Position Y (0-1)");
        internal LabeledDouble m_width = new LabeledDouble("Width (0-1)");
        internal LabeledDouble m_height = new LabeledDouble("Height (0-1)");
        /// <summary>
        /// Subclasses append their certificate rows here after the PDF row, because their
        /// constructors run after this one.
        /// </summary>
        protected TableLayout m_fields = new TableLayout() { Spacing = new Size(8, 6) };

        protected SignPdfControl(Sequence parentSequence, Control parent, string title) : base(parentSequence, parent)
        {
            // The defaults are page 1 and a box 0.3 wide and 0.08 high, placed 0.6 across and 0.85
            // down the page.
            m_page.TextBox.Text = "1";
            m_posX.TextBox.Text = "0.6";
            m_posY.TextBox.Text = "0.85";
            m_width.TextBox.Text = "0.3";
            m_height.TextBox.Text = "0.08";

            m_fields.Rows.Add(new TableRow(m_pdfFile, new TextButton("Browse", () => PickFile(m_pdfFile, "PDF", ".pdf")), null));

            StackLayout buttons = new StackLayout() { Orientation = Orientation.Horizontal, Spacing = 8 };
            buttons.Items.Add(new TextButton("Back", GoBack));
            buttons.Items.Add(new TextButton("Sign", () => Sign()));

            TableLayout layout = new TableLayout() { Padding = 10, Spacing = new Size(4, 8) };
            layout.Rows.Add(new TableRow(new Label() { Text = title }));
            layout.Rows.Add(new TableRow(m_fields));
            layout.Rows.Add(new TableRow(m_page));
            layout.Rows.Add(new TableRow(m_posX));
            layout.Rows.Add(new TableRow(m_posY));
            layout.Rows.Add(new TableRow(m_width));
            layout.Rows.Add(new TableRow(m_height));
            layout.Rows.Add(new TableRow(buttons));
            layout.Rows.Add(new TableRow() { ScaleHeight = true });
            Content = layout;
        }

        protected void PickFile(LabeledTextBox field, string filterName, params string[] extensions)
        {
            var dialog = new OpenFileDialog();
            dialog.Filters.Add(new FileFilter(filterName, extensions));
            // On cancel the field keeps its previous text.
            if (dialog.ShowDialog(this) == DialogResult.Ok)
                field.TextBox.Text = dialog.FileName;
        }

        /// <summary>
        /// Signs the PDF into its "-signed" copy and reports the result, or the signer's error, in
        /// the status line.
        /// </summary>
        internal bool Sign()
        {
            string pdfFilename = m_pdfFile.TextBox.Text;
            // For reports/minutes.pdf this gives reports/minutes-signed.pdf; the copy always ends
            // in .pdf whatever the input's extension, and a bare file name yields an empty
            // directory, so the copy is written relative to the working directory.
            string signedPdfFilename = Path.Combine(Path.GetDirectoryName(pdfFilename) ?? "", Path.GetFileNameWithoutExtension(pdfFilename) + "-signed.pdf");

            PdfSigner signer = new PdfSigner();
            // The cast truncates the page value, so 2.7 becomes page 2.
            bool signed = Sign(signer, pdfFilename, signedPdfFilename, (int)m_page.Value(), m_posX.Value(), m_posY.Value(), m_width.Value(), m_height.Value());

            // The fallback text is shown only when the signer failed without setting LastError.
            MainWindow.GetInstance().SetStatus(signed ? "Signed PDF saved to " + signedPdfFilename : signer.LastError ?? "The PDF could not be signed");
            return signed;
        }

        protected abstract bool Sign(PdfSigner signer, string pdfFilename, string signedPdfFilename, int page, double relPosX, double relPosY, double relWidth, double relHeight);
    }
}
