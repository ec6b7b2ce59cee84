using Eto.Drawing;
using Eto.Forms;
using MinervaCore.Controls.Coordination;
using MinervaCore.Framework;
using MinervaLib.Common;
using MinervaLib.TorleZa;
using MinervaLib.UserSettings;
using MinervaLib.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MinervaCore.Controls
{
    /// <summary>
    /// The program's only window: the screens of the signed-in user above a status line. There is
    /// one instance per process.
    /// </summary>
    public class MainWindow : Form
    {
        static private MainWindow m_instance = null;

        private Panel m_contentPanel;
        private Label m_statusLabel;
        private Spinner m_spinner;

        public UserData UserData { get; } = new UserData();

        /// <summary>
        /// The session with the Minerva web API that every screen uses.
        /// </summary>
        public Api.Client Client { get; } = new Api.Client();

        public static MainWindow GetInstance()
        {
            return m_instance;
        }

        public MainWindow(string[] args)
        {
            m_instance = this;
            Title = "Minerva";
            ClientSize = new Size(1200, 800);

            m_contentPanel = new Panel { Size = new Size(1200, 760) };
            m_statusLabel = new Label { ID = "Status", VerticalAlignment = VerticalAlignment.Center };
            m_spinner = new Spinner { Visible = false };

            var statusLine = new StackLayout
            {
                Orientation = Orientation.Horizontal,
                Padding = new Padding(10, 5),
                Spacing = 10,
                Items = { m_spinner, m_statusLabel }
            };
            Content = new StackLayout { Items = { m_contentPanel, statusLine } };

            Shown += OnShown;
        }

        /// <summary>
        /// A null or empty status clears the status line.
        /// </summary>
        public void SetStatus(string? status)
        {
            m_statusLabel.Text = status ?? "";
        }

        public void SetWorking(bool working)
        {
            m_spinner.Visible = working;
            m_spinner.Enabled = working;
        }

        /// <summary>
        /// Closing the sign-in dialog without a successful sign-in ends the program.
        /// </summary>
        private async void OnShown(object sender, EventArgs e)
        {
            new CheckLicense(Client).ShowModal(this);
            if (CheckLicense.UserEmail() == null)
            {
                Application.Instance.Quit();
                return;
            }

            await ShowUserContent();
        }

        /// <summary>
        /// Loads the course's data and shows the screens the signed-in user is allowed: God for an
        /// administrator of any degree group, Lecturer for a registered lecturer, otherwise a
        /// notice. Does nothing while nobody has signed in.
        /// </summary>
        public async Task ShowUserContent()
        {
            string email = CheckLicense.UserEmail();
            if (email == null)
                return;

            SetWorking(true);
            SetStatus("Downloading coordination data");
            int courseYear = Dates.CurrentCourseYear();
            await CoordinationData.Instance.Load(Client, courseYear);
            Data.Reports = await Client.GetReports(courseYear);
            Data.PreviousYearReports = await Client.GetReports(courseYear - 1);
            Data.GradesRecords = await Client.GetGradesRecords(Dates.CurrentGradesCourseYear());
            await MinervaLib.Config.Fonts.DownloadFonts(Client);
            SetStatus(null);
            SetWorking(false);

            if (CoordinationData.Instance.DegreeGroupsById.Values.Any(group => group.Administrators.Contains(email)))
            {
                m_contentPanel.Content = new God(m_contentPanel);
            }
            else if (CoordinationData.Instance.LecturerByEmail.ContainsKey(email))
            {
                m_contentPanel.Content = new MinervaCore.Controls.Coordination.Lecturer(m_contentPanel);
            }
            else
            {
                m_contentPanel.Content = new InfoBox(m_contentPanel, InfoBox.Type.Warning, $"{email} is not a registered lecturer of any degree.", 0.8);
            }
        }
    }
}
