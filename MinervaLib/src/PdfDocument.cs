using MigraDoc.DocumentObjectModel;
using MigraDoc.DocumentObjectModel.Tables;
using MigraDoc.Rendering;
using MinervaLib.Common;
using MinervaLib.Utils;
using PdfSharp.Fonts;

namespace MinervaLib
{
    /// <summary>
    /// What the first page shows above the content: an image (downloaded from ImageUrl), a title
    /// and a subtitle.
    /// </summary>
    public class PdfPageHeading
    {
        public string? Title { get; set; }
        public string? SubTitle { get; set; }
        public string? ImageUrl { get; set; }
    }

    /// <summary>
    /// A PDF built with MigraDoc, in reading order: every call adds to the end of the document.
    /// </summary>
    public class PdfDocument
    {
        private const string SecondaryTextStyle = "SecondaryText";

        private readonly Document m_document = new Document();
        private readonly Section m_section;
        private Paragraph? m_lastParagraph;
        private Table? m_lastTable;

        static PdfDocument()
        {
            // PDFsharp takes every font from the files Config.Fonts downloads.
            GlobalFontSettings.FontResolver = new Calendar.FontManager();
        }

        /// <summary>
        /// With useAutoNumbering, every page shows its number at the bottom.
        /// </summary>
        public PdfDocument(bool useAutoNumbering)
        {
            Style normal = m_document.Styles[StyleNames.Normal]!;
            normal.Font.Name = Config.Fonts.DefaultFontFamily;
            normal.Font.Size = 10;
            normal.ParagraphFormat.SpaceAfter = 3;

            double[] headingSizes = { 16, 13, 11, 10 };
            for (int level = 1; level <= headingSizes.Length; level++)
            {
                Style heading = m_document.Styles["Heading" + level]!;
                heading.Font.Size = headingSizes[level - 1];
                heading.Font.Bold = true;
                heading.ParagraphFormat.SpaceBefore = 12 - 2 * level;
                heading.ParagraphFormat.SpaceAfter = 4;
                heading.ParagraphFormat.KeepWithNext = true;
            }
            // The fourth level labels fields; it stays out of the PDF's outline.
            m_document.Styles[StyleNames.Heading4]!.ParagraphFormat.OutlineLevel = OutlineLevel.BodyText;

            Style secondary = m_document.Styles.AddStyle(SecondaryTextStyle, StyleNames.Normal);
            secondary.Font.Size = 8;
            secondary.ParagraphFormat.SpaceAfter = 0;

            m_section = m_document.AddSection();

            if (useAutoNumbering)
            {
                Paragraph footer = m_section.Footers.Primary.AddParagraph();
                footer.Format.Alignment = ParagraphAlignment.Center;
                footer.AddPageField();
            }
        }

        /// <summary>
        /// Sets the document's information; the heading, when given, is added at the current end of
        /// the document (the top of the first page when nothing was added yet). A heading image that
        /// cannot be downloaded is left out.
        /// </summary>
        public void SetProperties(string? title, string? subject, string? author, string? keywords, PdfPageHeading? firstPageHeading = null)
        {
            m_document.Info.Title = title;
            m_document.Info.Subject = subject;
            m_document.Info.Author = author;
            m_document.Info.Keywords = keywords;

            if (firstPageHeading == null)
                return;

            if (!string.IsNullOrEmpty(firstPageHeading.ImageUrl))
            {
                Folders.CreateFolderIfDoesntExist(Folders.TempFolder);
                string imageFile = Folders.TempFolder + System.IO.Path.GetFileName(new Uri(firstPageHeading.ImageUrl).LocalPath);
                // Run off the caller's thread so that a UI thread waiting here cannot block the download.
                if (Task.Run(() => FileDownloader.Download(firstPageHeading.ImageUrl, imageFile)).GetAwaiter().GetResult())
                {
                    var image = m_section.AddParagraph().AddImage(imageFile);
                    image.Height = Unit.FromCentimeter(2);
                    image.LockAspectRatio = true;
                }
            }
            if (!string.IsNullOrEmpty(firstPageHeading.Title))
            {
                StartHeader(1);
                AddTextToLastParagraph(firstPageHeading.Title);
            }
            if (!string.IsNullOrEmpty(firstPageHeading.SubTitle))
            {
                StartParagraph();
                AddTextToLastParagraph(firstPageHeading.SubTitle);
                m_lastParagraph!.Style = SecondaryTextStyle;
            }
        }

        public void StartNewPage()
        {
            m_section.AddPageBreak();
        }

        /// <summary>
        /// Starts a paragraph in the style of a header of that level (1 is the highest).
        /// </summary>
        public void StartHeader(int level)
        {
            m_lastParagraph = m_section.AddParagraph();
            m_lastParagraph.Style = "Heading" + level;
        }

        public void StartParagraph()
        {
            m_lastParagraph = m_section.AddParagraph();
        }

        /// <summary>
        /// Alignment: 0 left, 1 center, 2 right, 3 justified. A '\n' in the text breaks the line.
        /// </summary>
        public void AddTextToLastParagraph(string text, int alignment = 0)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    m_lastParagraph!.AddLineBreak();
                m_lastParagraph!.AddText(lines[i]);
            }
            m_lastParagraph!.Format.Alignment = (ParagraphAlignment)alignment;
        }

        /// <summary>
        /// Adds a table with one column for each width, in centimetres; AddRow fills it.
        /// </summary>
        public void AddTable(List<double> columnWidths)
        {
            m_lastTable = m_section.AddTable();
            m_lastTable.Borders.Width = 0.5;
            foreach (double width in columnWidths)
                m_lastTable.AddColumn(Unit.FromCentimeter(width));
        }

        /// <summary>
        /// Adds a row to the last table: each cell shows its text in bold and its subtext below it,
        /// both in the given style. With firstColumnCellText, that text fills the first column and
        /// the cells follow it. A span above 1 merges the cell with the rows below it, so that it
        /// covers that many rows; a transparent color leaves the cell unshaded.
        /// </summary>
        public void AddRow(List<string> cellTexts, List<string> cellSubTexts, string? firstColumnCellText, List<int>? colSpans, List<System.Drawing.Color>? cellColors, string? style)
        {
            Row row = m_lastTable!.AddRow();
            int firstCell = 0;
            if (firstColumnCellText != null)
            {
                row.Cells[0].AddParagraph(firstColumnCellText);
                firstCell = 1;
            }

            for (int i = 0; i < cellTexts.Count; i++)
            {
                Cell cell = row.Cells[firstCell + i];
                if (colSpans != null && colSpans[i] > 1)
                    cell.MergeDown = colSpans[i] - 1;
                if (cellColors != null && cellColors[i].A != 0)
                    cell.Shading.Color = new Color(cellColors[i].A, cellColors[i].R, cellColors[i].G, cellColors[i].B);

                if (!string.IsNullOrEmpty(cellTexts[i]))
                {
                    Paragraph text = cell.AddParagraph(cellTexts[i]);
                    text.Format.Font.Bold = true;
                    if (style != null)
                        text.Style = style;
                }
                if (!string.IsNullOrEmpty(cellSubTexts[i]))
                {
                    Paragraph subText = cell.AddParagraph(cellSubTexts[i]);
                    if (style != null)
                        subText.Style = style;
                }
            }
        }

        public void Save(string filename)
        {
            var renderer = new PdfDocumentRenderer { Document = m_document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(filename);
        }
    }
}
