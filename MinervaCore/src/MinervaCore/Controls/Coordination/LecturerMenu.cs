/*
 * Builds the lecturer's menu once, when the Lecturer sequence creates it: each entry is a link
 * whose click runs a callback on the sequence, either a Show method of the Lecturer or a direct
 * switch of the active control. Subject guide entries come from the coordination data filtered by
 * the e-mail signed in at that moment. The timetable entry chains the WebUntis sign-in and
 * download, a save dialog and the PDF exporter, and reports the outcome in the status line.
 */
using Eto.Forms;
using Minerva.Controls.Login;
using MinervaCore.Framework;
using MinervaLib;
using MinervaLib.Calendar;
using MinervaLib.Gaur;
using MinervaLib.TorleZa;
using MinervaLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Main menu for lecturers: one entry per screen of the Lecturer sequence and per subject
    /// guide of the signed-in lecturer.
    /// </summary>
    public class LecturerMenu : SequenceItem
    {
        /// <summary>
        /// Lecturer passes itself both as the parent sequence and as this argument, so entries
        /// through this field and entries through m_parentSequence reach the same sequence.
        /// </summary>
        private MinervaCore.Controls.Coordination.Lecturer m_lecturer;
        internal ScrollableVerticalList m_list;

        public LecturerMenu(Sequence parentSequence, Control parent, MinervaCore.Controls.Coordination.Lecturer lecturer) : base(parentSequence, parent)
        {
            m_lecturer = lecturer;

            SimpleLayout simpleLayout = new SimpleLayout(parent, 0.9, 0.9);
            m_list = new ScrollableVerticalList(simpleLayout, 0.9, 0.9);

            AddEntry("Search reports", () => m_lecturer.ShowReportSearch());
            AddEntry("Course chronograms", () => m_lecturer.ShowChronogramSearch());

            // The guides are read once, at construction, so a sign-in after the menu is built adds
            // no guide entries.
            foreach (LecturerSubjectGuide guide in CoordinationData.Instance.LecturerSubjectGuides.Where(guide => guide.LecturerEmail == CheckLicense.UserEmail()))
            {
                string degreeName = CoordinationData.Instance.DegreeById[guide.Degree].NameCas;
                // Each foreach iteration has its own guide variable, so every entry opens its own
                // guide and not the last one in the list.
                AddEntry($"Subject guide: {guide.Subject.NameCas} ({degreeName})", async () => await m_lecturer.ShowSubjectGuideEditor(guide));
            }

            AddEntry("Sign a PDF with a certificate file", () => m_parentSequence.SetActiveControl(typeof(SignWithCertFileControl)));
            AddEntry("Sign a PDF with a smart card", () => m_parentSequence.SetActiveControl(typeof(SignWithSmartCardControl)));
            AddEntry("Report statistics", () => m_parentSequence.SetActiveControl(typeof(ViewStats)));
            AddEntry("WebUntis timetable to PDF", async () => await ExportTimeTable());

            simpleLayout.AddWithRelativeSize(m_list, 0.05, 0.05, 0.9, 0.9);
            Content = simpleLayout;
        }

        private void AddEntry(string text, Action onClick)
        {
            var entry = new StyledLinkButton { Text = text };
            entry.Click += (sender, e) => onClick();
            m_list.Items.Add(entry);
        }

        /// <summary>
        /// Downloads the lecturer's WebUntis timetable of the course and writes it as a PDF
        /// calendar, from the week of 1 September to 31 July, into the file the user picks.
        /// </summary>
        private async Task ExportTimeTable()
        {
            // Null means the WebUntis sign-in was not completed, and the save dialog is then never
            // shown.
            List<AgendaDay>? timeTable = await WebUntisConnection.GetTimeTable();
            if (timeTable == null)
                return;

            var dialog = new SaveFileDialog { Title = "Save the timetable as PDF", FileName = "timetable.pdf" };
            dialog.Filters.Add(new FileFilter("PDF", ".pdf"));
            if (dialog.ShowDialog(this) != DialogResult.Ok)
                return;

            int year = Dates.CourseYearFromAgendaEvents(timeTable);
            DateTime start = new DateTime(year, 9, 1);
            // Moves back to the Monday of that week: (DayOfWeek + 6) % 7 is the number of days
            // since Monday, so a Thursday (4) gives 3 and a Monday (1) gives 0.
            start -= TimeSpan.FromDays(((int)start.DayOfWeek + 6) % 7);

            MainWindow.GetInstance().SetWorking(true);
            bool exported = CalendarPdfExporter.Export(dialog.FileName, timeTable, start, new DateTime(year + 1, 7, 31), CheckLicense.UserEmail());
            MainWindow.GetInstance().SetWorking(false);
            MainWindow.GetInstance().SetStatus(exported ? "Timetable saved to " + dialog.FileName : "Error exporting the timetable");
        }
    }
}
