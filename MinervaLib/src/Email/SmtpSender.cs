/*
 * Sends one Email per call through an SMTP server whose address, port, credentials and security
 * mode are fixed at construction.
 */
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace MinervaLib.Email
{
    public class SmtpSender
    {
        public string SmtpServerAddress { get; private set; }
        public int SmtpServerPort { get; private set; }
        public string SmtpServerUsername { get; private set; }
        public string SmtpServerPassword { get; private set; }
        public SecureSocketOptions SecurityOptions { get; private set; }
        /// <summary>
        /// Set true by the only constructor and never changed, so the guard in SendMessage passes
        /// for every instance.
        /// </summary>
        public bool Initialized { get; private set; }
        public SmtpSender(string smtpServerAddress, int smtpServerPort, string smtpServerUsername, string smtpServerPassword, SecureSocketOptions securityOptions)
        {
            SmtpServerAddress = smtpServerAddress;
            SmtpServerPort = smtpServerPort;
            SmtpServerUsername = smtpServerUsername;
            SmtpServerPassword = smtpServerPassword;
            SecurityOptions = securityOptions;
            Initialized = true;
        }

        /// <summary>
        /// Opens a fresh connection, authenticates, sends and then disconnects with a QUIT. The
        /// using block disposes the client either way, and an exception at any step is printed and
        /// reported as false.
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
                    client.Connect(SmtpServerAddress, SmtpServerPort, SecurityOptions);
                    client.Authenticate(SmtpServerUsername, SmtpServerPassword);
                    client.Send(email.AsMimeMessage());
                    client.Disconnect(true);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("ERROR in SmtpSender.SendMessage(): " + e);
                return false;
            }
        }
    }
}
