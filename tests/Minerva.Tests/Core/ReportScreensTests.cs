/*
 * Drives the lecturer's report, chronogram and subject guide screens on the shared UI thread,
 * checking what each screen shows and what reaches the server. Every test first signs the lecturer
 * in and builds a main window whose user content holds one Lecturer sequence. It then calls that
 * sequence's Show methods and reads the resulting Content. All control access goes through Ui.Run,
 * while stored data is read back with a fresh Api.Client on the test thread.
 */
using Eto.Forms;
using MinervaCore;
using MinervaCore.Controls;
using MinervaCore.Controls.Login;
using MinervaCore.Controls.Reports;
using MinervaCore.Controls.SubjectGuides;
using MinervaCore.Framework;
using MinervaLib.Common;
using MinervaLib.TorleZa;
using Xunit;

namespace Minerva.Tests.Core
{
    /// <summary>
    /// The report, chronogram and subject guide screens of the Lecturer sequence, as the main window
    /// builds it for a lecturer of the stand-in data signed in through CheckLicense.
    /// </summary>
    [Collection("UI")]
    public class ReportScreensTests
    {
        const string Email = "maite.ibarra@university.example";

        /// <summary>
        /// Registration is tried first and plain sign-in second, so the call succeeds whether or
        /// not an earlier test already registered the user; a failure reports the client's last
        /// error. ShowUserContent then builds the content for the user, and Single throws if the
        /// window holds no Lecturer or more than one.
        /// </summary>
        static async Task<MinervaCore.Controls.Coordination.Lecturer> SignedInLecturer()
        {
            // The password ScreensTests registers this stand-in user with, whichever test runs first.
            string password = "Screens-" + Email;
            var client = new Api.Client();
            Assert.True(await CheckLicense.SignIn(client, Email, password, true) || await CheckLicense.SignIn(client, Email, password, false), client.LastError);
            MainWindow window = Ui.Run(() => new MainWindow(Array.Empty<string>()));
            await Ui.Run(() => window.ShowUserContent());
            return Ui.Run(() => window.Children.OfType<MinervaCore.Controls.Coordination.Lecturer>().Single());
        }

        /// <summary>
        /// Only the screen's direct children are searched, in child order, which the tests compare
        /// against the order of the report's values.
        /// </summary>
        static List<TextArea> TextAreas(Control screen)
        {
            return Ui.Run(() => ((Container)screen).Children.OfType<TextArea>().ToList());
        }

        /// <summary>
        /// Checks the condition on the UI thread up to 50 times, 100 ms apart (about five seconds),
        /// then returns one final check so the caller can assert on it.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !Ui.Run(condition); i++)
                Thread.Sleep(100);
            return Ui.Run(condition);
        }

        [Fact]
        public async Task ShowReport_OpensTheEditorOfItsKindWithItsValues()
        {
            var lecturer = await SignedInLecturer();
            var kinds = new (Type, Type)[] { (typeof(SubjectReport), typeof(SubjectReportEditor)), (typeof(CourseReport), typeof(CourseReportEditor)), (typeof(DegreeReport), typeof(DegreeReportEditor)) };
            foreach ((Type kind, Type editor) in kinds)
            {
                // Matches on the exact runtime type, so a subclass of the wanted kind would not be
                // picked.
                Report report = Data.Reports.First(r => r.GetType() == kind);
                Ui.Run(() => lecturer.ShowReport(report));
                Assert.Equal(editor, Ui.Run(() => lecturer.Content.GetType()));
                var areas = TextAreas(lecturer.Content);
                // The texts are compared with report.Data.Values in enumeration order, so the
                // editor must lay out one text area per data entry in that same order.
                Assert.Equal(report.Data.Values, Ui.Run(() => areas.Select(area => area.Text)));
                Assert.DoesNotContain(areas, area => Ui.Run(() => area.ReadOnly));
            }
        }

        [Fact]
        public async Task SearchPickOpensTheReportAndSaveSendsTheEditedValues()
        {
            var lecturer = await SignedInLecturer();
            Ui.Run(() => lecturer.ShowReportSearch());
            var search = Ui.Run(() => (ReportSearchControl)lecturer.Content);
            var list = Ui.Run(() => search.Children.OfType<ListBox>().Single());

            // Only the degree report's degree name holds the text; the filter applies after a pause.
            Ui.Run(() => search.Children.OfType<TextBox>().Single().Text = "matem");
            // The list is re-read until it holds exactly one item, since the filter only applies
            // after a pause.
            Assert.True(WaitFor(() => list.DataStore.Count() == 1));
            var report = (DegreeReport)Ui.Run(() => list.DataStore.Single());
            Assert.Equal("MG-GM-GA", report.DegreeId);

            Ui.Run(() => list.SelectedIndex = 0);
            var editor = Ui.Run(() => (DegreeReportEditor)lecturer.Content);
            // A fresh GUID keeps a value saved by an earlier run from passing the check. The angle
            // brackets, ampersand and accented letter check that the text comes back unchanged.
            string value = "Revisado " + Guid.NewGuid().ToString("N") + " <ok> & más";
            Ui.Run(() => TextAreas(editor).Single().Text = value);
            await Ui.Run(() => editor.Save());

            // A new client reads the server's stored reports for the report's course year, so the
            // check sees what Save sent rather than the editor's in-memory copy.
            var stored = await new Api.Client().GetReports(report.CourseYear);
            Assert.Equal(value, DegreeReport.Find(stored, "MG-GM-GA").Data["summary"]);

            Ui.Run(() => editor.GoBack());
            // Same instance, not just the same type: going back restores the existing search
            // screen rather than building a new one.
            Assert.Same(search, Ui.Run(() => lecturer.Content));
        }

        [Fact]
        public async Task ReportOutOfItsEditPeriodOpensReadOnly()
        {
            var lecturer = await SignedInLecturer();
            // Two course years before the current one falls outside the edit window traced in
            // ModelTests, where a course year's reports close during the following course.
            var report = new SubjectReport(Email, "INFMAT", "26002", MinervaLib.Utils.Dates.CurrentCourseYear() - 2);
            report.Data["results-analysis"] = "Informe antiguo";

            Ui.Run(() => lecturer.ShowReport(report));
            var editor = Ui.Run(() => (SubjectReportEditor)lecturer.Content);
            // Both the single text area and the Save button must show that editing is off.
            Assert.True(Ui.Run(() => TextAreas(editor).Single().ReadOnly));
            Assert.False(Ui.Run(() => editor.Children.OfType<TextButton>().Single(button => button.Text == "Save").Enabled));
        }

        [Fact]
        public async Task ChronogramPickShowsLastYearsEventsOfTheCourse()
        {
            var lecturer = await SignedInLecturer();
            Ui.Run(() => lecturer.ShowChronogramSearch());
            var list = Ui.Run(() => ((Container)lecturer.Content).Children.OfType<ListBox>().Single());
            // The course is located by degree id and course number, so the test does not depend on
            // the order of the list.
            int index = Ui.Run(() => list.DataStore.ToList().FindIndex(item => ((CoordinatedCourse)item).DegreeId == "MG-GM-GA" && ((CoordinatedCourse)item).Course == 1));

            Ui.Run(() => list.SelectedIndex = index);
            var viewer = Ui.Run(() => (ChronogramReportViewer)lecturer.Content);
            // Each row is an array of subject name, event name and weeks, as the expected rows
            // below show.
            var rows = Ui.Run(() => viewer.Children.OfType<GridView>().Single().DataStore.Cast<string[]>().ToList());
            Assert.Contains(rows, row => row.SequenceEqual(new[] { "Cálculo", "Primer parcial", "7" }));
            Assert.Contains(rows, row => row.SequenceEqual(new[] { "Álgebra Lineal", "Prueba de matrices", "5" }));

            Ui.Run(() => viewer.GoBack());
            Assert.IsType<ChronogramSearchControl>(Ui.Run(() => lecturer.Content));
        }

        [Fact]
        public async Task SubjectGuideEditorShowsTheGuideFromGaur()
        {
            var lecturer = await SignedInLecturer();
            // The Gaur client is connected directly and the Connected flag is set by hand, so the
            // editor can read the guide through that connection.
            Assert.True(await GaurConnection.GaurClient.Connect("jlarrea", "Gaur-Larrea-26"));
            GaurConnection.Connected = true;
            // The guide is picked from the shared CoordinationData by lecturer email and subject
            // id.
            var guide = CoordinationData.Instance.LecturerSubjectGuides.First(g => g.LecturerEmail == Email && g.Subject.Id == "26002");

            // ShowSubjectGuideEditor returns a task that starts on the UI thread and is awaited
            // here before the editor's content is read.
            await Ui.Run(() => lecturer.ShowSubjectGuideEditor(guide));
            var editor = Ui.Run(() => (SubjectGuideEditor)lecturer.Content);
            Assert.Contains(Ui.Run(() => editor.Children.OfType<Label>().Select(label => label.Text).ToList()), text => text == "Evaluación");
            Assert.Contains(TextAreas(editor), area => Ui.Run(() => area.Text) == "Espacios vectoriales, matrices, sistemas lineales y diagonalización.");
        }
    }
}
