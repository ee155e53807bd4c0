/*
 * Fills an Email for a single recipient with either a plain-text or an HTML body. Both public
 * methods validate the three addresses before touching the email, so a failed check leaves it
 * unchanged. They then set the shared header fields and finally the one body property for their
 * format.
 */
using System.Collections.Generic;
using zenraLix.Services;

namespace zenraLix.Extensions
{
    public static class EmailExtensions
    {
        private static void ValidateEmailAddresses(string recipientEmail, string senderEmail, string replyToEmail)
        {
            // Checks run in the order recipient, sender, reply-to, and the first null or empty
            // value throws ArgumentException. The format of the addresses is not checked.
            if (recipientEmail.IsNullOrEmpty())
            {
                throw new System.ArgumentException("recipientEmail is null or empty.");
            }

            if (senderEmail.IsNullOrEmpty())
            {
                throw new System.ArgumentException("senderEmail is null or empty.");
            }

            if (replyToEmail.IsNullOrEmpty())
            {
                throw new System.ArgumentException("replyToEmail is null or empty.");
            }
        }

        private static void ConfigureCommonFields(this Email email, string recipientEmail, string senderEmail, string replyToEmail, string subject)
        {
            email.Sender = senderEmail;
            // The sender address doubles as the display name. Reply-to and To each hold one
            // address, while Cc is an empty array rather than null.
            email.SenderName = senderEmail;
            email.ReplyTo = new List<string>() { replyToEmail };
            email.Recipients = new Recipients()
            {
                ToAddresses = new string[] { recipientEmail },
                CcAddresses = new string[] { },
            };
            email.Subject = subject;
        }

        public static void ConfigureTextEmail(
            this Email email,
            string recipientEmail,
            string senderEmail,
            string replyToEmail,
            string subject,
            string body)
        {
            ValidateEmailAddresses(recipientEmail, senderEmail, replyToEmail);
            ConfigureCommonFields(email, recipientEmail, senderEmail, replyToEmail, subject);

            email.BodyText = body;
        }

        public static void ConfigureHtmlEmail(
            this Email email,
            string recipientEmail,
            string senderEmail,
            string replyToEmail,
            string subject,
            string body)
        {
            ValidateEmailAddresses(recipientEmail, senderEmail, replyToEmail);
            ConfigureCommonFields(email, recipientEmail, senderEmail, replyToEmail, subject);

            email.BodyHtml = body;
        }
    }
}
