/*
 * Holds a message's sender, recipients, subject and body and converts it to a MimeKit message for
 * sending. The constructors differ only in how recipients are given; the list-based ones use each
 * address as its own display name.
 */
using MimeKit;

namespace MinervaLib.Email
{
    public class Email
    {
        public List<MailboxAddress> ToAddresses { get; private set; } = new();
        public List<MailboxAddress> BccAddresses { get; private set; } = new();
        public MailboxAddress FromAddress { get; private set; }
        public string? Subject { get; private set; }
        public string? Body { get; private set; }

        /// <summary>
        /// Single-recipient form with a separate display name for the recipient and no BCC.
        /// </summary>
        public Email(string fromAlias, string fromAddress, string toAlias, string toAddress, string subject, string body)
        {
            FromAddress = new MailboxAddress(fromAlias, fromAddress);
            ToAddresses.Add(new MailboxAddress(toAlias, toAddress));
            Subject = subject;
            Body = body;
        }


        public Email(string fromAlias, string fromAddress, List<string> toAddresses, string subject, string body)
        {
            FromAddress = new MailboxAddress(fromAlias, fromAddress);
            foreach (var toAddr in toAddresses)
            {
                ToAddresses.Add(new MailboxAddress(toAddr, toAddr));
            }
            Subject = subject;
            Body = body;
        }

        /// <summary>
        /// AutomaticEmails uses this form and passes an empty BCC list, so its messages have no BCC
        /// recipients.
        /// </summary>
        public Email(string fromAlias, string fromAddress, List<string> toAddresses, List<string> bccAddresses, string subject, string body)
        {
            FromAddress = new MailboxAddress(fromAlias, fromAddress);
            foreach (var toAddr in toAddresses)
            {
                ToAddresses.Add(new MailboxAddress(toAddr, toAddr));
            }
            foreach (var bccAddr in bccAddresses)
            {
                BccAddresses.Add(new MailboxAddress(bccAddr, bccAddr));
            }
            Subject = subject;
            Body = body;
        }
        
        /// <summary>
        /// Appends after construction; the lists can also be changed through their getters, since
        /// only the setters are private.
        /// </summary>
        public void AddToAddress(string toAlias, string toAddress)
        {
            ToAddresses.Add(new MailboxAddress(toAlias, toAddress));
        }

        /// <summary>
        /// Reply-To is set to the sender address, and the body is a single text/plain part, so Body
        /// is sent as literal text with no HTML version.
        /// </summary>
        public  MimeMessage AsMimeMessage()
        {
            var message = new MimeMessage();
            message.From.Add(FromAddress);
            message.To.AddRange(ToAddresses);
            message.Bcc.AddRange(BccAddresses);
            message.ReplyTo.Add(FromAddress);
            message.Subject = this.Subject;
            message.Body = new TextPart("plain")
            {
                Text = Body
            };
            return message;
        }
    }
}
