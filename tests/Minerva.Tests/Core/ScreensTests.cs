/*
 * Exercises sign-in, the main window's role-dependent content, the lecturer and administrator
 * menus, PDF signing and the WebUntis login, against the servers Api.Client reaches. Each window
 * test signs a user in through CheckLicense, builds a MainWindow and calls ShowUserContent. It
 * then clicks menu entries by invoking the controls' protected input handlers through reflection,
 * and reads outcomes from the window's Status label. All UI access passes through Ui.Run, and the
 * UI collection keeps these tests from running in parallel with the other UI tests.
 */
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using Minerva.Controls.Login;
using MinervaCore;
using MinervaCore.Controls;
using MinervaCore.Controls.Coordination;
using MinervaCore.Controls.Reports;
using MinervaCore.Framework;
using Xunit;

namespace Minerva.Tests.Core
{
    /// <summary>
    /// The main window's screens against the stand-in servers, users signed in through CheckLicense.
    /// </summary>
    [Collection("UI")]
    public class ScreensTests
    {
        const string Administrator = "ane.etxeberria@university.example";
        const string Lecturer = "maite.ibarra@university.example";

        /// <summary>
        /// Registers the stand-in's user through the real sign-in, or signs in when an earlier test
        /// of this server's lifetime registered it already.
        /// </summary>
        static async Task SignIn(string email)
        {
            // The password is derived from the email, so repeated runs and other test classes use
            // the same one. Registration (last argument true) is tried first, and plain sign-in is
            // the fallback once the user exists.
            string password = "Screens-" + email;
            var client = new Api.Client();
            Assert.True(await CheckLicense.SignIn(client, email, password, true) || await CheckLicense.SignIn(client, email, password, false), client.LastError);
        }

        /// <summary>
        /// Signs in before the window is built, because ShowUserContent chooses the content from
        /// the signed-in user, as MainWindow_ContentFollowsTheUsersRole shows.
        /// </summary>
        static async Task<MainWindow> Window(string email)
        {
            await SignIn(email);
            MainWindow window = Ui.Run(() => new MainWindow(Array.Empty<string>()));
            await Ui.Run(() => window.ShowUserContent());
            return window;
        }

        /// <summary>
        /// Reads the child named Status, where the screens write their outcome messages.
        /// </summary>
        static string Status(MainWindow window)
        {
            return Ui.Run(() => window.FindChild<Label>("Status").Text);
        }

        /// <summary>
        /// A link's Click, a ButtonBase's mouse press.
        /// </summary>
        static void Click(Container container, string text)
        {
            Ui.Run(() =>
            {
                // The first child whose text matches is used, whether it is a link or a button. A
                // text that no child has makes First throw, and Ui.Run rethrows that on the test
                // thread.
                Control control = container.Children.First(c => (c as LinkButton)?.Text == text || (c as Button)?.Text == text);
                // OnClick and OnMouseDown are protected, so they are called through reflection to
                // raise the same events a user action would.
                if (control is LinkButton)
                    typeof(LinkButton).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
                else
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Primary, Keys.None, PointF.Empty, null, 1f) });
            });
        }

        /// <summary>
        /// Up to 50 checks 100 ms apart on the UI thread, followed by one final check whose result
        /// is returned.
        /// </summary>
        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !Ui.Run(condition); i++)
                Thread.Sleep(100);
            return Ui.Run(condition);
        }

        [Fact]
        public async Task CheckLicense_RefusesUnknownUsersAndWrongPasswords()
        {
            // A new random address is unknown to the server, so plain sign-in must fail before the
            // user is registered.
            string email = "screens-" + Guid.NewGuid().ToString("N") + "@university.example";
            var client = new Api.Client();

            // With the last argument false the call only signs in an existing user; with true it
            // registers the user, after which UserEmail reports the new address.
            Assert.False(await CheckLicense.SignIn(client, email, "Screens-Secret-1", false));
            Assert.True(await CheckLicense.SignIn(client, email, "Screens-Secret-1", true));
            Assert.Equal(email, CheckLicense.UserEmail());

            // Once the user is registered, a wrong password fails both to sign in and to register
            // again, and the original password still works.
            Assert.False(await CheckLicense.SignIn(client, email, "Screens-Secret-2", false));
            Assert.False(await CheckLicense.SignIn(client, email, "Screens-Secret-2", true));
            Assert.True(await CheckLicense.SignIn(client, email, "Screens-Secret-1", false));
        }

        [Fact]
        public async Task MainWindow_ContentFollowsTheUsersRole()
        {
            MainWindow window = await Window(Administrator);
            Assert.True(Ui.Run(() => window.Children.OfType<God>().Any()));

            window = await Window(Lecturer);
            Assert.True(Ui.Run(() => window.Children.OfType<MinervaCore.Controls.Coordination.Lecturer>().Any() && !window.Children.OfType<God>().Any()));

            // A freshly registered user with no role gets an InfoBox and no Sequence at all.
            window = await Window("screens-" + Guid.NewGuid().ToString("N") + "@university.example");
            Assert.True(Ui.Run(() => window.Children.OfType<InfoBox>().Any() && !window.Children.OfType<Sequence>().Any()));
        }

        [Fact]
        public async Task LecturerMenu_EntriesReachTheirScreensAndBackReturns()
        {
            MainWindow window = await Window(Lecturer);
            var lecturer = Ui.Run(() => window.Children.OfType<MinervaCore.Controls.Coordination.Lecturer>().Single());

            // Expects one "Subject guide: " link per guide of the lecturer in the coordination
            // data. Requiring a nonzero count keeps the equality from passing as zero against
            // zero.
            int guides = MinervaLib.TorleZa.CoordinationData.Instance.LecturerSubjectGuides.Count(guide => guide.LecturerEmail == Lecturer);
            Assert.True(guides > 0);
            Assert.Equal(guides, Ui.Run(() => lecturer.Children.OfType<LinkButton>().Count(link => link.Text.StartsWith("Subject guide: "))));

            // Each menu text is paired with the screen type it must open, and every screen is left
            // through its Back control before the next entry is tried.
            var entries = new (string, Type)[]
            {
                ("Search reports", typeof(ReportSearchControl)),
                ("Course chronograms", typeof(ChronogramSearchControl)),
                ("Sign a PDF with a certificate file", typeof(SignWithCertFileControl)),
                ("Sign a PDF with a smart card", typeof(SignWithSmartCardControl)),
                ("Report statistics", typeof(ViewStats)),
            };
            foreach ((string text, Type screen) in entries)
            {
                Click(lecturer, text);
                Assert.Equal(screen, Ui.Run(() => lecturer.Content.GetType()));
                if (screen == typeof(ViewStats))
                {
                    // One subject report per coordinated subject is counted, whatever its status.
                    var rows = Ui.Run(() => ((IEnumerable<string[]>)((ViewStats)lecturer.Content).m_table.DataStore).ToList());
                    // Row 0 starts with a label cell and the remaining cells are counts, so their
                    // sum must equal the number of coordinated subjects.
                    Assert.Equal(MinervaLib.TorleZa.CoordinationData.Instance.CoordinatedSubjects.Count, rows[0].Skip(1).Sum(int.Parse));
                }
                // Back is looked up in the opened screen, not in the menu, and must return to
                // LecturerMenu.
                Click((Container)Ui.Run(() => lecturer.Content), "Back");
                Assert.Equal(typeof(LecturerMenu), Ui.Run(() => lecturer.Content.GetType()));
            }
        }

        [Fact]
        public async Task SignWithCertFileControl_WritesTheSignedCopyBesideThePdf()
        {
            // A fresh temporary folder holds the PDF, the certificate and the signed output, and
            // the finally block deletes it with all its contents.
            string folder = Directory.CreateTempSubdirectory("minerva-sign-").FullName;
            try
            {
                string pdf = Path.Combine(folder, "acta.pdf");
                // A one-page document made with PdfSharp is enough input for signing.
                var document = new PdfSharp.Pdf.PdfDocument();
                document.AddPage();
                document.Save(pdf);

                string certificate = Path.Combine(folder, "signer.pfx");
                using (RSA rsa = RSA.Create(2048))
                {
                    // A self-signed RSA 2048 certificate with a SHA-256 signature, valid from one
                    // day before now to 30 days after, exported as a password-protected PFX file.
                    var request = new CertificateRequest("CN=Test Signer, SERIALNUMBER=12345678Z", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    using X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
                    File.WriteAllBytes(certificate, cert.Export(X509ContentType.Pfx, "Cert-Secret"));
                }

                MainWindow window = await Window(Lecturer);
                var lecturer = Ui.Run(() => window.Children.OfType<MinervaCore.Controls.Coordination.Lecturer>().Single());
                Click(lecturer, "Sign a PDF with a certificate file");
                var control = Ui.Run(() => (SignWithCertFileControl)lecturer.Content);

                Ui.Run(() =>
                {
                    control.m_pdfFile.TextBox.Text = pdf;
                    control.m_certificateFile.TextBox.Text = certificate;
                    control.m_password.TextBox.Text = "Wrong-Secret";
                });
                // A wrong PFX password makes Sign return false and leaves a generic error in the
                // status label.
                Assert.False(Ui.Run(() => control.Sign()));
                Assert.Equal("Unhandled error signing Pdf file", Status(window));

                Ui.Run(() => control.m_password.TextBox.Text = "Cert-Secret");
                Assert.True(Ui.Run(() => control.Sign()));
                // The signed copy is written next to the input, with -signed appended to its base
                // name.
                string signed = Path.Combine(folder, "acta-signed.pdf");
                Assert.Equal("Signed PDF saved to " + signed, Status(window));
                // Latin1 maps each byte to one character, so the binary PDF can be searched as
                // text without decoding errors.
                string text = Encoding.Latin1.GetString(File.ReadAllBytes(signed));
                Assert.Contains("/ByteRange", text);
                // Replacing the spaceless form lets the check accept the signature type written
                // with or without a space.
                Assert.Contains("/Type /Sig", text.Replace("/Type/Sig", "/Type /Sig"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task God_EditAdminsSavesTheListIntoTheConfigItem()
        {
            const string added = "screens.admin@university.example";
            MainWindow window = await Window(Administrator);
            var god = Ui.Run(() => window.Children.OfType<God>().Single());

            Click(god, "Edit admins");
            var editor = Ui.Run(() => (AdminsEditor)god.Content);
            Assert.Contains(Administrator, Ui.Run(() => editor.m_administrators["INFMAT"].Text));

            // Blank lines and surrounding spaces are entered on purpose: the stored list checked
            // below must hold only the two trimmed addresses, in order.
            Ui.Run(() => editor.m_administrators["INFMAT"].Text = Administrator + "\n\n " + added + " \n");
            await Ui.Run(() => editor.Save());

            // The config item is read back from the server for the current course year and parsed
            // as XML.
            string stored = await new Api.Client().GetConfigItem(Api.Client.ConfigItemId.CoordinationDegreeGroups, MinervaLib.Utils.Dates.CurrentCourseYear());
            var root = System.Xml.Linq.XElement.Parse(stored);
            var group = root.Elements("DegreeGroup").Single(g => (string)g.Attribute("Id") == "INFMAT");
            Assert.Equal(new[] { Administrator, added }, group.Elements("Administrator").Select(a => (string)a.Attribute("Email")));
            // The group's course coordinators and degrees must still number two each after
            // administrators are saved.
            Assert.Equal(2, group.Elements("CourseCoordinator").Count());
            Assert.Equal(2, group.Elements("Degree").Count());

            Click(editor, "Back");
            // Back from the editor must return to GodMenu.
            Assert.Equal(typeof(GodMenu), Ui.Run(() => god.Content.GetType()));
        }

        [Fact]
        public async Task WebUntisConnection_NeedsBothFieldsThenConnectsAndDownloadsTheLessons()
        {
            // No user is signed in here; the window provides the Status label that the dialog's
            // messages are read from.
            MainWindow window = Ui.Run(() => new MainWindow(Array.Empty<string>()));
            // AsyncInvoke queues the call and returns at once, so Ui.Run does not wait for it to
            // finish. The test then polls until the dialog instance exists and is visible.
            Ui.Run(() => Application.Instance.AsyncInvoke(() => WebUntisConnection.ShowLoginIfNotConnected()));
            Assert.True(WaitFor(() => WebUntisConnection.GetInstance()?.Visible == true));
            var dialog = Ui.Run(() => WebUntisConnection.GetInstance());
            // Connect is private, so it is looked up by reflection, and the Task it returns is
            // awaited.
            MethodInfo connect = typeof(WebUntisConnection).GetMethod("Connect", BindingFlags.NonPublic | BindingFlags.Instance);

            // Both fields are still empty, so Connect must refuse, report the missing values and
            // keep the dialog open.
            await Ui.Run(() => (Task)connect.Invoke(dialog, null));
            Assert.Equal("WebUntis user and password are required", Status(window));
            Assert.True(Ui.Run(() => dialog.Visible));

            Ui.Run(() =>
            {
                dialog.Children.OfType<TextBox>().Single().Text = "jlarrea";
                dialog.Children.OfType<PasswordBox>().Single().Text = "Untis-Larrea-26";
            });
            await Ui.Run(() => (Task)connect.Invoke(dialog, null));
            // Connected must already be true once Connect's task ends, while the dialog's hiding
            // is polled for.
            Assert.True(WebUntisConnection.Connected);
            Assert.True(WaitFor(() => !dialog.Visible));

            // The timetable is a list of days, each holding events, and at least one lesson's
            // description must contain the subject name checked.
            var timeTable = await Ui.Run(() => WebUntisConnection.GetTimeTable());
            Assert.Contains(timeTable.SelectMany(day => day.Events), lesson => lesson.Description.Contains("Programación"));
        }
    }
}
