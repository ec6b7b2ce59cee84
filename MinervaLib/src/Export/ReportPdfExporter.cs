using MinervaLib.Common;
using MinervaLib.TorleZa;
using MinervaLib.Utils;

namespace MinervaLib.Export
{
    /// <summary>
    /// Writes reports to PDF, and the pieces the report exporters build them from.
    /// </summary>
    public static class ReportPdfExporter
    {
        public const string VeldevikAlletoLogoUrl = "https://melbetix.com/gaur-tools/img/veldevik-alleto-logo.png";

        // The running number of each header level in the report being written.
        private static int[] s_headerNumbers = new int[9];

        /// <summary>
        /// Writes the report to a PDF file with numbered pages. Only subject reports are exported;
        /// for any other report nothing is written and false is returned.
        /// </summary>
        public static bool Export(Report report, string filename)
        {
            if (report is not SubjectReport subjectReport)
                return false;

            s_headerNumbers = new int[9];
            PdfDocument pdf = new PdfDocument(useAutoNumbering: true);
            SubjectReportExporter.ToPdf(pdf, subjectReport);
            pdf.Save(filename);
            return true;
        }

        /// <summary>
        /// A numbered header is prefixed with its number within the report, such as "2.1"; a header
        /// of some level restarts the numbering of the levels below it.
        /// </summary>
        public static void AddHeader(PdfDocument pdf, int level, string text, bool numbered = true)
        {
            if (numbered)
            {
                s_headerNumbers[level - 1]++;
                for (int i = level; i < s_headerNumbers.Length; i++)
                    s_headerNumbers[i] = 0;
                text = string.Join(".", s_headerNumbers.Take(level)) + " " + text;
            }
            pdf.StartHeader(level);
            pdf.AddTextToLastParagraph(text);
        }

        /// <summary>
        /// Adds the text as a bulleted item unless it is null or empty.
        /// </summary>
        public static void AddListItemIfNotEmpty(PdfDocument pdf, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;

            pdf.StartParagraph();
            pdf.AddTextToLastParagraph("• " + text);
        }

        /// <summary>
        /// Adds the value put into the format ("{0}") as a bulleted item, unless the value is null
        /// or empty.
        /// </summary>
        public static void AddListItemIfNotEmpty(PdfDocument pdf, string format, string? value)
        {
            if (string.IsNullOrEmpty(value))
                return;

            AddListItemIfNotEmpty(pdf, string.Format(format, value));
        }

        /// <summary>
        /// Adds the label, then the text below it when there is any.
        /// </summary>
        public static void AddTextField(PdfDocument pdf, string label, string? text)
        {
            pdf.StartHeader(4);
            pdf.AddTextToLastParagraph(label);
            if (!string.IsNullOrEmpty(text))
            {
                pdf.StartParagraph();
                pdf.AddTextToLastParagraph(text);
            }
        }

        /// <summary>
        /// Lists the grades records of Data.GradesRecords that belong to the report's subject in a
        /// degree of the report's degree group, matched by names as CoordinationDates does.
        /// </summary>
        public static void AddSubjectResultsStats(PdfDocument pdf, SubjectReport subjectReport)
        {
            List<GradesRecord> records = new List<GradesRecord>();
            if (CoordinationData.Instance.SubjectsById.ContainsKey(subjectReport.SubjectCode))
            {
                Subject subject = CoordinationData.Instance.SubjectsById[subjectReport.SubjectCode];
                records = Data.GradesRecords.FindAll(record =>
                    (Names.AllWordsOrInitials(record.Id.Subject, subject.NameCas) || Names.AllWordsOrInitials(record.Id.Subject, subject.NameEus))
                    && CoordinationData.Instance.DegreeIdByName.ContainsKey(record.Id.Degree)
                    && CoordinationData.Instance.DegreeGroupIdFromDegree(CoordinationData.Instance.DegreeIdByName[record.Id.Degree]) == subjectReport.DegreeGroupId);
            }

            if (records.Count == 0)
                AddListItemIfNotEmpty(pdf, "No hay resultados académicos registrados.");

            foreach (GradesRecord record in records)
            {
                AddListItemIfNotEmpty(pdf, $"{record.Id.Degree} ({record.Id.Year}/{record.Id.Year + 1}): matriculados {record.Enrolled}, presentados {record.Presented}, aprobados {record.Passed}");
            }
        }
    }
}
