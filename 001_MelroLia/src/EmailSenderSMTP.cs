/*
 * Sends mail over SMTP with MailKit and MimeKit. BuildMessage assembles a MimeMessage from the
 * sender settings, recipients, subject, body, attachment files and any local images referenced in
 * HTML. SendWithProgress builds that message and then connects with the chosen TLS mode. It
 * authenticates only when a user name is set, sends, and returns the server's reply, reporting
 * stages through an optional callback. SendExistingMessage repeats the same connection steps for a
 * message built elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using MailKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Utils;

namespace MelroLia
{
    public static class EmailSenderSMTP
    {
        public static MimeMessage BuildMessage(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, string cc = "", string bcc = "")
        {
            MimeMessage message = new MimeMessage();
            // The sender name and address are taken from settings as they are, with no check.
            message.From.Add(new MailboxAddress(settings.SenderName ?? string.Empty, settings.SenderEmailAddress ?? string.Empty));

            // The recipient list must not be null; blank entries are skipped, but
            // MailboxAddress.Parse throws on a malformed address instead of skipping it.
            foreach (string to in recipients)
            {
                if (!string.IsNullOrWhiteSpace(to))
                {
                    message.To.Add(MailboxAddress.Parse(to.Trim()));
                }
            }

            // Cc and Bcc are split on commas and semicolons, with empty pieces removed; a null
            // string gives no addresses.
            foreach (string carbonCopy in (cc ?? string.Empty).Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                message.Cc.Add(MailboxAddress.Parse(carbonCopy.Trim()));
            }

            foreach (string blindCopy in (bcc ?? string.Empty).Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                message.Bcc.Add(MailboxAddress.Parse(blindCopy.Trim()));
            }

            message.Subject = subject ?? string.Empty;

            BodyBuilder builder = new BodyBuilder();
            if (isHtml)
            {
                builder.HtmlBody = body ?? string.Empty;
            }
            else
            {
                builder.TextBody = body ?? string.Empty;
            }

            if (attachmentFilePaths != null)
            {
                foreach (string path in attachmentFilePaths)
                {
                    if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    {
                        builder.Attachments.Add(path);
                    }
                }
            }

            // Runs after the attachments are added. Each local image path in the HTML becomes a
            // linked resource with a generated unique content ID, and every occurrence of the path
            // in the body is rewritten to that cid: reference.
            if (isHtml)
            {
                foreach (string imagePath in HtmlInlineImages.GetLocalImagePaths(builder.HtmlBody))
                {
                    MimeEntity inline = builder.LinkedResources.Add(imagePath);
                    inline.ContentId = MimeUtils.GenerateMessageId();
                    builder.HtmlBody = builder.HtmlBody.Replace(imagePath, "cid:" + inline.ContentId);
                }
            }

            // Only real attachments are touched, not inline images. The Content-Disposition file
            // name is copied from the Content-Type name, and the name parameter is switched to RFC
            // 2047 encoded-word form so that non-ASCII file names are encoded that way.
            foreach (MimeEntity attachment in builder.Attachments)
            {
                if (!string.IsNullOrEmpty(attachment.ContentType.Name))
                {
                    attachment.ContentDisposition.FileName = attachment.ContentType.Name;
                    if (attachment.ContentType.Parameters.TryGetValue("name", out Parameter value))
                    {
                        value.EncodingMethod = ParameterEncodingMethod.Rfc2047;
                    }
                }
            }

            message.Body = builder.ToMessageBody();
            return message;
        }

        public static void Send(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, out string response, string cc = "", string bcc = "")
        {
            SendWithProgress(settings, recipients, subject, body, isHtml, attachmentFilePaths, null, out response, cc, bcc);
        }

        public static void SendWithProgress(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, Action<SendStep> onStep, out string response, string cc = "", string bcc = "")
        {
            response = string.Empty;
            MimeMessage message = BuildMessage(settings, recipients, subject, body, isHtml, attachmentFilePaths, cc, bcc);

            using (SmtpClient smtpClient = new SmtpClient())
            {
                smtpClient.CheckCertificateRevocation = settings.CheckCertificateRevocation;
                // 20000 ms, so each network operation is given 20 seconds.
                smtpClient.Timeout = 20000;

                onStep?.Invoke(SendStep.Connecting);
                smtpClient.Connect(settings.Host, settings.Port, GetSecureSocketOption(settings.SMTPEncryption));

                // Authentication is skipped entirely when no user name is set; the password is
                // decrypted only at this point.
                if (!string.IsNullOrEmpty(settings.UserName))
                {
                    onStep?.Invoke(SendStep.Authenticating);
                    smtpClient.Authenticate(settings.UserName, settings.GetPasswordDecrypted());
                }

                onStep?.Invoke(SendStep.Sending);
                // MailKit returns the server's final reply text for the message, which is passed
                // back to the caller.
                response = smtpClient.Send(message);
                // Passing true sends QUIT before the connection is closed.
                smtpClient.Disconnect(true);
            }
        }

        public static void SendExistingMessage(MimeMessage message, SendSettings settings)
        {
            using (SmtpClient smtpClient = new SmtpClient())
            {
                smtpClient.CheckCertificateRevocation = settings.CheckCertificateRevocation;
                smtpClient.Timeout = 20000;
                smtpClient.Connect(settings.Host, settings.Port, GetSecureSocketOption(settings.SMTPEncryption));

                if (!string.IsNullOrWhiteSpace(settings.UserName))
                {
                    smtpClient.Authenticate(settings.UserName, settings.GetPasswordDecrypted());
                }

                smtpClient.Send(message);
                smtpClient.Disconnect(true);
            }
        }

        /// <summary>
        /// Any value not listed maps to Auto, which lets MailKit choose the TLS mode from the port.
        /// </summary>
        private static SecureSocketOptions GetSecureSocketOption(SendSettings.SMTPEncryptions encryption)
        {
            switch (encryption)
            {
                case SendSettings.SMTPEncryptions.None:
                    return SecureSocketOptions.None;
                case SendSettings.SMTPEncryptions.SslOnConnect:
                    return SecureSocketOptions.SslOnConnect;
                case SendSettings.SMTPEncryptions.StartTls:
                    return SecureSocketOptions.StartTls;
                case SendSettings.SMTPEncryptions.StartTlsWhenAvailable:
                    return SecureSocketOptions.StartTlsWhenAvailable;
                default:
                    return SecureSocketOptions.Auto;
            }
        }
    }
}
