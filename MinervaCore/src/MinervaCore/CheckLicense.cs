using Eto.Drawing;
using MinervaCore.Controls;
using MinervaCore.Framework;
using MinervaLib.UserSettings;
using MinervaLib.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MinervaCore
{
    /// <summary>
    /// Modal sign-in dialog for the Minerva web API. The signed-in e-mail is static: it stays null
    /// until the server accepts a user and password.
    /// </summary>
    public class CheckLicense : StyledDialog
    {
        private LabeledTextBox EmailTextBox;
        private LabeledPassword PasswordTextBox;
        private Api.Client m_client;

        static private string m_userEmail = null;

        /// <summary>
        /// The e-mail of the signed-in user, or null while nobody has signed in.
        /// </summary>
        public static string UserEmail()
        {
            return m_userEmail;
        }

        public CheckLicense(Api.Client client) : base("Minerva: sign in", new Size(600, 350))
        {
            m_client = client;

            InfoBox info = new(ContentLayout, InfoBox.Type.Info, "Introduce tu e-mail y tu contraseña de Minerva." +
                " Si aún no tienes cuenta, pulsa Register para crearla.", 0.8);
            ContentLayout.AddWithRelativeSize(info, 0.1, 0.05, 0.8, 0.35);

            EmailTextBox = new LabeledTextBox("E-mail");
            EmailTextBox.TextBox.Text = MainWindow.GetInstance()?.UserData.GetValue(UserData.DataKey.UserEmail) ?? "";
            EmailTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(EmailTextBox, 0, 0.45, 1, 0.15);

            PasswordTextBox = new LabeledPassword("Password");
            PasswordTextBox.OnEnterPressed += EnterPressed;
            ContentLayout.AddWithRelativeSize(PasswordTextBox, 0, 0.6, 1, 0.15);

            List<ButtonBase> list = new List<ButtonBase>() { new TextButton("Register", OnRegisterButtonClick), new TextButton("Log-in", OnLoginButtonClick) };
            ContentLayout.AddAlignedToRight(list, 0.8);
        }

        /// <summary>
        /// Register sends AddUser first and stops when the server refuses it; both paths then sign
        /// in only when the server validates the e-mail and password. The password leaves this
        /// method only hashed.
        /// </summary>
        public static async Task<bool> SignIn(Api.Client client, string email, string password, bool register)
        {
            string encryptedPassword = Encryption.EncryptPassword(password);
            if (register && !await client.AddUser(email, encryptedPassword))
                return false;

            if (!await client.ValidateUserPassword(email, encryptedPassword))
                return false;

            m_userEmail = email;
            return true;
        }

        private async void OnLoginButtonClick()
        {
            await Submit(false);
        }

        private async void OnRegisterButtonClick()
        {
            await Submit(true);
        }

        private async void EnterPressed()
        {
            await Submit(false);
        }

        /// <summary>
        /// Empty fields and refusals keep the dialog open with the reason in the status line; a
        /// successful sign-in remembers the e-mail and closes it.
        /// </summary>
        private async Task Submit(bool register)
        {
            if (string.IsNullOrEmpty(EmailTextBox.TextBox.Text) || string.IsNullOrEmpty(PasswordTextBox.TextBox.Text))
            {
                MainWindow.GetInstance().SetStatus("E-mail and password are required");
                return;
            }

            Enabled = false;
            MainWindow.GetInstance().SetStatus("Connecting with Minerva server");

            bool success = await SignIn(m_client, EmailTextBox.TextBox.Text, PasswordTextBox.TextBox.Text, register);
            Enabled = true;
            if (success)
            {
                MainWindow.GetInstance().UserData.SetValue(UserData.DataKey.UserEmail, m_userEmail);
                MainWindow.GetInstance().SetStatus(null);
                Close();
            }
            else
            {
                MainWindow.GetInstance().SetStatus(m_client.LastError);
            }
        }
    }
}
