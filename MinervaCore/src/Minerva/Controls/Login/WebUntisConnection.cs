/*
 * Modal dialog that collects WebUntis credentials, connects through one static client and
 * downloads a timetable through it. The client, the Connected flag and the current instance are
 * static, so they outlive each dialog, and after a successful login later calls skip the dialog
 * entirely. Callers use ShowLoginIfNotConnected or GetTimeTable, and each shows a fresh dialog
 * only while not connected. The login button and Enter in either text box both lead to Connect,
 * which closes the dialog on success.
 */
using Eto.Drawing;
using Eto.Forms;
using Minerva.Controls;
using MinervaCore;
using MinervaCore.Controls;
using MinervaCore.Framework;
using MinervaLib.Gaur;
using MinervaLib.UserSettings;
using MinervaLib.WebUntis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Minerva.Controls.Login
{
    public class WebUntisConnection : StyledDialog
    {
        private LabeledTextBox UserTextBox;
        private LabeledPassword PasswordTextBox;
        private TextButton LoginButton;

        /// <summary>
        /// Replaced with a new dialog each time ShowLoginIfNotConnected has to show one, and null
        /// before the first time; GetInstance returns whatever is stored here.
        /// </summary>
        static private WebUntisConnection m_instance = null;
        static private Client WebUntisClient = new Client();
        static public bool Connected = false;
        static public List<AgendaDay> TimeTable = new();

        public static WebUntisConnection GetInstance()
        {
            return m_instance;
        }

        public WebUntisConnection() : base("WebUntis: Enter your WebUntis credentials", new Size(600, 350))
        {
            // The 0.8 is passed as InfoBox's relWidth, so its label is capped at 80% of
            // ContentLayout's current width.
            InfoBox info = new(ContentLayout, InfoBox.Type.Info, "Introduce tus credenciales de WebUntis. Son diferentes de las LDAP." +
                " A modo de ejemplo, mi usuario es 'JDOE-101'.", 0.8);
            ContentLayout.AddWithRelativeSize(info, 0.1, 0.05, 0.8, 0.35);

            UserTextBox = new LabeledTextBox("Usuario WebUntis");
            UserTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(UserTextBox, 0, 0.45, 1, 0.15);

            PasswordTextBox = new LabeledPassword("Password WebUntis");
            PasswordTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(PasswordTextBox, 0, 0.6, 1, 0.15);

            LoginButton = new TextButton("Log-in", OnLoginButtonClick);
            List<ButtonBase> list = new List<ButtonBase>() { LoginButton };
            ContentLayout.AddAlignedToRight(list, 0.8);
        }

        private async void OnLoginButtonClick()
        {
            await Connect();
        }

        /// <summary>
        /// Reports problems through the status bar and the logger and does not throw them. An empty
        /// user name or password returns before the server is contacted and before the dialog is
        /// disabled.
        /// </summary>
        private async Task Connect()
        {
            if (Connected)
            {
                Close();
            }

            Api.Logger.LogInfoMessage(CheckLicense.UserEmail(), "WebUntis connection log-in started");

            if (string.IsNullOrEmpty(UserTextBox.TextBox.Text) || string.IsNullOrEmpty(PasswordTextBox.TextBox.Text))
            {
                string msg = "WebUntis user and password are required";
                MainWindow.GetInstance().SetStatus(msg);
                Api.Logger.LogErrorMessage(CheckLicense.UserEmail(), msg);
                return;
            }

            // Keeps the dialog from taking input while the connect request is awaited; each branch
            // below turns it back on.
            Enabled = false;

            MainWindow.GetInstance().SetStatus("Connectig with WebUntis server");

            bool success = await WebUntisClient.Connect(UserTextBox.TextBox.Text, PasswordTextBox.TextBox.Text);
            if (success)
            {
                // Only the user name is stored in user data, under the WebUntisUser key; the
                // password is not.
                MainWindow.GetInstance().UserData.SetValue(UserData.DataKey.WebUntisUser, UserTextBox.TextBox.Text);
                Enabled = true;
                // Connected is set before Close, so the ShowModal call in ShowLoginIfNotConnected
                // returns with the flag already true.
                Connected = true;
                Close();
            }
            else
            {
                string msg = WebUntisClient.ErrorMessage;
                MainWindow.GetInstance().SetStatus(msg);
                Api.Logger.LogErrorMessage(CheckLicense.UserEmail(), msg);
                Enabled = true;
                return;
            }
        }
       
        private async void EnterPressed()
        {
            await Connect();
        }

        /// <summary>
        /// ShowModal blocks until the dialog closes, so the result is false if the user closes it
        /// without a successful login.
        /// </summary>
        static public bool ShowLoginIfNotConnected()
        {
            if (!Connected)
            {
                m_instance = new WebUntisConnection();
                m_instance.ShowModal(MainWindow.GetInstance());
            }

            return Connected;
        }

        /// <summary>
        /// Returns null when the user does not log in; otherwise it returns whatever the client
        /// returns, which may itself be null.
        /// </summary>
        static public async Task<List<AgendaDay>?> GetTimeTable()
        {
            if (ShowLoginIfNotConnected())
            {
                MainWindow.GetInstance().SetStatus("Downloading data");
                List<AgendaDay>? timeTable = await WebUntisClient.GetTimetable(0);

                string msg = "Data successfully downloaded from WebUntis";
                MainWindow.GetInstance().SetStatus(msg);
                Api.Logger.LogInfoMessage(CheckLicense.UserEmail(), msg);

                return timeTable;
            }

            return null;
        }
    }
}
