/*
 * Holds process-wide shared state: mutable lists of grades records and of reports for the current
 * and previous year, plus fixed SMTP connection settings that use STARTTLS on port 587.
 */
using MailKit.Security;
using MinervaLib.TorleZa;
using System.Collections.Generic;

namespace MinervaLib.Common
{
    public static class Data
    {
        /// <summary>
        /// The lists start empty. Their setters allow replacement, and anyone holding the old list
        /// keeps seeing the old one.
        /// </summary>
        public static List<GradesRecord> GradesRecords { get; set; } = new List<GradesRecord>();
        public static List<Report> Reports { get; set; } = new List<Report>();
        public static List<Report> PreviousYearReports { get; set; } = new List<Report>();

        public const string SmtpServerAddress = "mail.mailserver.example";
        public const int SmtpServerPort = 587;
        public const string SmtpServerUsername = "noreply@mailserver.example";
        public const string SmtpServerPassword = "<SMTP_PASSWORD>";
        public const SecureSocketOptions SmtpServerSecurityOptions = SecureSocketOptions.StartTls;
    }
}
