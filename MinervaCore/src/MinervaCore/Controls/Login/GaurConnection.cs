using Eto.Drawing;
using MinervaCore.Framework;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MinervaCore.Controls.Login
{
    /// <summary>
    /// Modal login dialog for the academic system GAUR. Connection state and the client are
    /// static, so one sign-in is shared by every dialog instance.
    /// </summary>
    public class GaurConnection : StyledDialog
    {
        private LabeledTextBox UserTextBox;
        private LabeledPassword PasswordTextBox;

        static private GaurConnection m_instance = null;

        static public MinervaLib.Gaur.GaurClient GaurClient { get; } = new MinervaLib.Gaur.GaurClient();

        /// <summary>
        /// Stays true for the rest of the process once a sign-in succeeds.
        /// </summary>
        static public bool Connected = false;

        public static GaurConnection GetInstance()
        {
            return m_instance;
        }

        public GaurConnection() : base("GAUR: Enter your GAUR credentials", new Size(600, 350))
        {
            InfoBox info = new(ContentLayout, InfoBox.Type.Info, "Introduce tus credenciales de GAUR para descargar las guías docentes.", 0.8);
            ContentLayout.AddWithRelativeSize(info, 0.1, 0.05, 0.8, 0.35);

            UserTextBox = new LabeledTextBox("Usuario GAUR");
            UserTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(UserTextBox, 0, 0.45, 1, 0.15);

            PasswordTextBox = new LabeledPassword("Password GAUR");
            PasswordTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(PasswordTextBox, 0, 0.6, 1, 0.15);

            List<ButtonBase> list = new List<ButtonBase>() { new TextButton("Log-in", OnLoginButtonClick) };
            ContentLayout.AddAlignedToRight(list, 0.8);
        }

        private async void OnLoginButtonClick()
        {
            await Connect();
        }

        private async void EnterPressed()
        {
            await Connect();
        }

        /// <summary>
        /// Empty fields and refusals keep the dialog open with the reason in the status line; a
        /// successful sign-in closes it.
        /// </summary>
        private async Task Connect()
        {
            if (string.IsNullOrEmpty(UserTextBox.TextBox.Text) || string.IsNullOrEmpty(PasswordTextBox.TextBox.Text))
            {
                MainWindow.GetInstance().SetStatus("GAUR user and password are required");
                return;
            }

            Enabled = false;
            MainWindow.GetInstance().SetStatus("Connecting with GAUR server");

            bool success = await GaurClient.Connect(UserTextBox.TextBox.Text, PasswordTextBox.TextBox.Text);
            Enabled = true;
            if (success)
            {
                Connected = true;
                MainWindow.GetInstance().SetStatus(null);
                Close();
            }
            else
            {
                MainWindow.GetInstance().SetStatus(GaurClient.ErrorMessage);
            }
        }

        /// <summary>
        /// Shows the dialog modally only when not connected and blocks until it closes. Returns
        /// false if the user closes it without signing in.
        /// </summary>
        static public bool ShowLoginIfNotConnected()
        {
            if (!Connected)
            {
                m_instance = new GaurConnection();
                m_instance.ShowModal(MainWindow.GetInstance());
            }

            return Connected;
        }
    }
}
