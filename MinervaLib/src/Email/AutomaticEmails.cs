/*
 * Sends plain-text notification emails from a fixed sender account over SMTP and skips repeats
 * within the running process. Each SendNotification overload first checks an in-memory record of
 * hashes of recipient, body and subject. It then builds a new SmtpSender and Email for a single
 * message. The named helpers compose Spanish message text for coordination changes and for saved
 * or overdue reports, and pass it to one of the overloads.
 */
using MailKit;
using MailKit.Security;

namespace MinervaLib.Email
{
    public static class AutomaticEmails
    {
        public const string SmtpServerAddress = "smtp.gmail.com";
        public const int SmtpServerPort = 587;
        public const string SmtpServerUsername = "notifications@minerva-mail.example";
        public const string SmtpServerPassword = "<SMTP_PASSWORD>";
        public const SecureSocketOptions SmtpServerSecurityOptions = SecureSocketOptions.Auto;
        public const string SenderEmail = "notifications@minerva-mail.example";
        public const string SenderName = "Minerva Notificaciones";

        /// <summary>
        /// Hashes of every notification attempted since the process started; nothing here removes
        /// entries, so an identical message goes out at most once per process.
        /// </summary>
        private static List<int> SentEmailHashes = new();

        /// <summary>
        /// Concatenates the three strings with no separator and hashes with string.GetHashCode,
        /// whose values can differ between processes, so the record means something only in memory.
        /// </summary>
        private static int HashEmail(string email, string body, string header)
        {
            return (email + body + header).GetHashCode();
        }

        /// <summary>
        /// Checks and records in one step: the first call for a combination stores its hash and
        /// returns false, and later calls return true.
        /// </summary>
        private static bool EmailAlreadySent(string email, string body, string header)
        {
            var emailHash = HashEmail(email, body, header);
            if (SentEmailHashes.Contains(emailHash))
            {
                return true;
            }
            else
            {
                SentEmailHashes.Add(emailHash);
                return false;
            }
        }

        public static void SendNotification(string toEmail, string emailBody, string emailHeader)
        {
            // The hash is stored before sending and SendMessage's result is not checked, so a send
            // that fails still causes an identical later call to be skipped.
            if (EmailAlreadySent(toEmail, emailBody, emailHeader))
            {
                return;
            }
            // A new sender per message; SendMessage opens and closes its own SMTP connection each
            // time.
            var smtpSender = new SmtpSender(
                SmtpServerAddress,
                SmtpServerPort,
                SmtpServerUsername,
                SmtpServerPassword,
                SmtpServerSecurityOptions
            );
            var bccAddresses = new List<string>();
            var email = new Email(
                SenderName, SenderEmail,
                new List<string> { toEmail },
                bccAddresses,
                emailHeader,
                emailBody
            );
            smtpSender.SendMessage(email);
        }

        public static void SendNotification(List<string> toEmails, string emailBody, string emailHeader)
        {
            // The recipients are joined into one string for the hash, so the same list passed
            // again with the same body and subject is skipped.
            if (EmailAlreadySent(Utils.Strings.AsCommaSeparatedValues(toEmails), emailBody, emailHeader))
            {
                return;
            }
            var smtpSender = new SmtpSender(
                SmtpServerAddress,
                SmtpServerPort,
                SmtpServerUsername,
                SmtpServerPassword,
                SmtpServerSecurityOptions
            );
            var bccAddresses = new List<string>();
            var email = new Email(
                SenderName, SenderEmail,
                toEmails,
                bccAddresses,
                emailHeader,
                emailBody
            );
            smtpSender.SendMessage(email);
        }

        public static void SendCoordinatorChangedNotification(string changesBy, string changes)
        {
            // Sent to one fixed coordination address, with the caller's change summary appended
            // after the intro line.
            string emailBody = $"Ésta es una notificación automática de Minerva. {changesBy} ha realizado cambios en la coordinación:\n";
            emailBody += changes;
            SendNotification(
                "coordination.admin@university.example",
                emailBody,
                "[Minerva] Cambio de responsables de coordinación"
            );
        }

        public static void SendCourseReportSavedNotification(string notifyTo, string lecturerEmail, string degreeName, int course)
        {
            string emailBody = $"Ésta es una notificación automática de Minerva:\n{lecturerEmail} ha guardado " +
                         $"el Informe de Curso del curso {course} del {degreeName}";
            SendNotification(
                notifyTo,
                emailBody,
                $"[Minerva] Informe de Curso {course} guardado"
            );
        }

        public static void SendSubjectReportSavedNotification(List<string> notifyTo, string lecturerEmail, string subjectName)
        {
            string emailBody = "Ésta es una notificación automática de Minerva:\n" +
                         $"{lecturerEmail} ha guardado el Informe de Asignatura de {subjectName}";
            SendNotification(
                notifyTo,
                emailBody,
                "[Minerva] Informe de Asignatura guardado"
            );
        }

        public static void SendSubjectReportIsDueNotification(List<string> lecturerEmails, string text)
        {
            // The caller's text is the whole body, with no introduction added.
            SendNotification(
                lecturerEmails,
                text,
                "[Minerva] Recordatorio de Informe de Asignatura pendiente"
            );
        }
    }
}
