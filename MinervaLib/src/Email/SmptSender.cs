using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace MinervaLib.Email
{
    /// <summary>
    /// Holds SMTP settings and sends each message over its own short-lived connection.
    /// </summary>
    public class SmptSender
    {
        public string SmptServerAddress { get; private set; }
        public int SmptServerPort { get; private set; }
        public string SmptServerUsername { get; private set; }
        public string SmptServerPassword { get; private set; }
        public SecureSocketOptions SecurityOptions { get; private set; }
        public bool Initialized { get; private set; }
        public SmptSender(string smptServerAddress, int smptServerPort, string smptServerUsername, string smptServerPassword, SecureSocketOptions securityOptions)
        {
            SmptServerAddress = smptServerAddress;
            SmptServerPort = smptServerPort;
            SmptServerUsername = smptServerUsername;
            SmptServerPassword = smptServerPassword;
            SecurityOptions = securityOptions;
            Initialized = true;
        }

        /// <summary>
        /// Returns false on any failure instead of throwing. Connect, authenticate, send and
        /// disconnect happen in that order for every call.
        /// </summary>
        public bool SendMessage(Email email)
        {
            if (!Initialized)
            {
                return false;
            }

            try
            {
                using (var client = new SmtpClient())
                {
                    client.Connect(SmptServerAddress, SmptServerPort, SecurityOptions);
                    client.Authenticate(SmptServerUsername, SmptServerPassword);
                    client.Send(email.AsMimeMessage());
                    // Passing true ends the session with QUIT before the client is disposed.
                    client.Disconnect(true);
                }
                return true;
            }
            catch (Exception e)
            {
                // The error is written to the console only and is not rethrown.
                Console.WriteLine("ERROR in SmptSender.SendMessage(): " + e);
                return false;
            }
        }
    }
}
