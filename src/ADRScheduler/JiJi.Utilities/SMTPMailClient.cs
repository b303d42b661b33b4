/*
 * Wraps SmtpClient to send one fixed subject and HTML body, with any added files attached, to one
 * address per SendMail call. The constructor sets the server, credentials, SSL and timeout once.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace JiJi.Utilities
{
    public class SMTPMailClient
    {
        private SmtpClient client;
        private string from;
        private string subject;
        private string body;
        private bool highPriority;
        private List<string> attachments = new List<string>();

        public SMTPMailClient(string userName, string password, string server, int port, string subject, string body,
            bool useSSL, bool useDefaultCredentials, int timeoutSeconds, bool highPriority)
        {
            client = new SmtpClient(server, port);
            client.EnableSsl = useSSL;
            client.UseDefaultCredentials = useDefaultCredentials;
            if (!useDefaultCredentials)
                client.Credentials = new NetworkCredential(userName, password);
            // SmtpClient counts milliseconds, so 30 seconds becomes 30000.
            client.Timeout = timeoutSeconds * 1000;
            // The user name also serves as the sender, so MailMessage must be able to parse it as
            // an address.
            this.from = userName;
            this.subject = subject;
            this.body = body;
            this.highPriority = highPriority;
        }

        public void AddAttachment(string path)
        {
            attachments.Add(path);
        }

        public void SendMail(string toAddress)
        {
            using (var message = new MailMessage(from, toAddress, subject, body))
            {
                message.IsBodyHtml = true;
                if (highPriority)
                    message.Priority = MailPriority.High;
                // Attachments build up across calls and are never removed, so each send carries
                // every file added so far; disposing the message closes them.
                foreach (var path in attachments)
                    message.Attachments.Add(new Attachment(path));
                client.Send(message);
            }
        }
    }
}
