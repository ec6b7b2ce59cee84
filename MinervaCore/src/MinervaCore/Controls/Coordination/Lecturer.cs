/*
 * Builds the lecturer's set of screens: a menu, report and chronogram searches, editors for
 * subject, course and degree reports and for subject guides, a chronogram viewer, two signing
 * controls and statistics. Every screen is registered once in the constructor. Screens are
 * switched by their type through SetActiveControl. The Show methods load data into the kept editor
 * instance and then activate that screen. Subject guides are fetched asynchronously from GAUR,
 * with progress shown through the main window's status text and working indicator.
 */
using Eto.Drawing;
using MinervaCore.Controls.Login;
using MinervaLib.TorleZa;
using System;
using MinervaCore.Framework;
using MinervaLib;
using MinervaCore.Controls.Reports;
using MinervaCore.Controls.SubjectGuides;

namespace MinervaCore.Controls.Coordination
{
    /// <summary>
    /// Sequence for verified lecturers
    /// </summary>
    public class Lecturer : Sequence
    {
        /// <summary>
        /// These screens are kept in fields so the Show methods can push data into the same
        /// instances that were registered with AddControl.
        /// </summary>
        private SubjectReportEditor m_subjectReportEditor;
        private CourseReportEditor m_courseReportEditor;
        private DegreeReportEditor m_degreeReportEditor;
        private SubjectGuideEditor m_subjectGuideEditor;
        private ChronogramSearchControl m_chronogramSearchControl;
        private ChronogramReportViewer m_chronogramViewer;

        public Lecturer(Eto.Forms.Control parent) : base(parent)
        {
            AddControl(new LecturerMenu(this, parent, this));
            AddControl(new ReportSearchControl(this, parent, this));

            m_chronogramSearchControl = new ChronogramSearchControl(this, parent, this);
            AddControl(m_chronogramSearchControl);

            m_chronogramViewer = new ChronogramReportViewer(this, parent);
            // Marks the chronogram search as the screen this viewer leads back to, just as the
            // report editors below point back to the report search.
            m_chronogramViewer.PreviousControl = typeof(ChronogramSearchControl);
            AddControl(m_chronogramViewer);

            m_subjectReportEditor = new SubjectReportEditor(this, parent);
            m_subjectReportEditor.PreviousControl = typeof(ReportSearchControl);
            AddControl(m_subjectReportEditor);

            m_courseReportEditor = new CourseReportEditor(this, parent);
            m_courseReportEditor.PreviousControl = typeof(ReportSearchControl);
            AddControl(m_courseReportEditor);

            m_degreeReportEditor = new DegreeReportEditor(this, parent);
            m_degreeReportEditor.PreviousControl = typeof(ReportSearchControl);
            AddControl(m_degreeReportEditor);

            // Unlike the other editors, the subject guide editor is given no PreviousControl.
            m_subjectGuideEditor = new SubjectGuideEditor(this, parent);
            AddControl(m_subjectGuideEditor);

            AddControl(new SignWithCertFileControl(this, parent));
            AddControl(new SignWithSmartCardControl(this, parent));
            AddControl(new ViewStats(this, parent));

            // The menu is activated only after every screen is registered, so it is the first
            // screen shown.
            SetActiveControl(typeof(LecturerMenu));
        }

        /// <summary>
        /// Show report search
        /// </summary>
        public void ShowReportSearch()
        {
            SetActiveControl(typeof(ReportSearchControl));
        }

        /// <summary>
        /// Show chronogram search control
        /// </summary>
        public void ShowChronogramSearch()
        {
            SetActiveControl(typeof(ChronogramSearchControl));
        }

        /// <summary>
        /// Show subject guide editor
        /// </summary>
        public async System.Threading.Tasks.Task ShowSubjectGuideEditor(LecturerSubjectGuide lecturerSubjectGuide)
        {
            try
            {
                // When this returns false, the method stops here without changing the status text
                // or the working state.
                if (!GaurConnection.ShowLoginIfNotConnected())
                {
                    return;
                }

                string degreeCode = MinervaLib.TorleZa.CoordinationData.Instance.DegreeCode(lecturerSubjectGuide.Degree);
                int centerCode = MinervaLib.TorleZa.CoordinationData.Instance.CenterCode(lecturerSubjectGuide.Degree);
                // An empty degree code or a center code of zero or less stops the lookup before
                // any query is made. On that path the working indicator was never turned on.
                if (string.IsNullOrEmpty(degreeCode) || centerCode <= 0)
                {
                    MainWindow.GetInstance().SetStatus("Error downloading the subject's guide");
                    return;
                }

                MainWindow.GetInstance().SetStatus("Downloading subject's guide from GAUR");
                // Every path after this point must call SetWorking(false), the failed query's too.
                MainWindow.GetInstance().SetWorking(true);

                // This query needs the degree code and center code resolved above, plus the
                // subject's Id.
                SubjectGuide subjectGuide = await GaurConnection.GaurClient.QuerySubjectGuides(degreeCode, lecturerSubjectGuide.Subject.Id, centerCode);
                if (subjectGuide != null)
                {
                    m_subjectGuideEditor.UpdateView(subjectGuide, true);
                    SetActiveControl(typeof(SubjectGuideEditor));
                    MainWindow.GetInstance().SetStatus(null);
                }
                else
                {
                    MainWindow.GetInstance().SetStatus("Error downloading the subject's guide");
                }

                // Both branches end here, so the working indicator is cleared whether or not a
                // guide came back.
                MainWindow.GetInstance().SetWorking(false);
            }
            catch
            {
                // Any exception in the lookups or the query lands here. The working state is reset
                // even when the exception came before SetWorking(true).
                MainWindow.GetInstance().SetStatus("Error downloading the subject's guide");
                MainWindow.GetInstance().SetWorking(false);
            }
        }

        /// <summary>
        /// Show report for editing
        /// </summary>
        /// <param name="report"></param>
        public void ShowReport(Report report)
        {
            // The report types are tried in the order subject, course, degree, and only the first
            // match is shown. A null report or any other type leaves the current screen unchanged.
            SubjectReport subjectReport = report as SubjectReport;
            if (subjectReport != null)
            {
                m_subjectReportEditor.UpdateView(subjectReport, false);
                SetActiveControl(typeof(SubjectReportEditor));
                return;
            }

            CourseReport courseReport = report as CourseReport;
            if (courseReport != null)
            {
                m_courseReportEditor.UpdateView(courseReport, false);
                SetActiveControl(typeof(CourseReportEditor));
                return;
            }

            DegreeReport degreeReport = report as DegreeReport;
            if (degreeReport != null)
            {
                m_degreeReportEditor.UpdateView(degreeReport, false);
                SetActiveControl(typeof(DegreeReportEditor));
                return;
            }
        }

        internal void ShowChronogram(CoordinatedCourse coordinatedCourse)
        {
            //We pass the previous year reports, so that ChronogramSections can auto-import previous reports
            MinervaLib.TorleZa.Chronogram chronogram = new Chronogram(coordinatedCourse, MinervaLib.Common.Data.PreviousYearReports);
            // A new Chronogram is built on every call, so the viewer always gets fresh data for
            // the given course.
            m_chronogramViewer.UpdateView(chronogram, false);
            SetActiveControl(typeof(ChronogramReportViewer));
        }
    }
}
