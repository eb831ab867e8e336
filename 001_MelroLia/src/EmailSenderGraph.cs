/*
 * Sends mail through Microsoft Graph with the Rebex GraphClient, using the Exchange Online part of
 * SendSettings. GraphAuthHelper signs in and supplies an access token first. BuildMessage then
 * turns the text, recipients, inline images and attachment files into a Rebex MailMessage.
 * SendWithProgress connects, logs in with the token, switches to a shared mailbox when one is set,
 * and sends, reporting each stage through an optional callback. SendEmlFile runs the same
 * connection steps for a message loaded from an .eml file. Addresses that fail a simple single-'@'
 * check are dropped without error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Rebex.Mail;
using Rebex.Mime.Headers;

namespace MelroLia
{
    public static class EmailSenderGraph
    {
        /// <summary>
        /// Applied to every client through CreateClient as the client's throttling retry limit.
        /// </summary>
        public const int cMaxThrottlingRetryCount = 2;

        public static Rebex.Net.GraphClient CreateClient()
        {
            Rebex.Net.GraphClient client = new Rebex.Net.GraphClient();
            client.Settings.MaxThrottlingRetryCount = cMaxThrottlingRetryCount;
            return client;
        }

        /// <summary>
        /// Only builds the message and does not send it; settings must be non-null, because its
        /// ExchangeOnline part is read directly.
        /// </summary>
        public static MailMessage BuildMessage(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, string cc = "", string bcc = "")
        {
            // The license is set before any Rebex object is created.
            RebexLicenseHelper.EnsureLicenseSet();

            MailMessage message = new MailMessage();
            SendSettings.ExchangeOnlineSettings ex = settings.ExchangeOnline;

            message.Subject = subject ?? string.Empty;

            if (isHtml)
            {
                string embeddedHtml = body ?? string.Empty;
                // Each local image path found in the HTML is added as a linked resource, and every
                // occurrence of that path in the body is replaced with a cid: reference to it; the
                // "N" format gives 32 hex digits with no dashes, so each content ID is unique.
                foreach (string imagePath in HtmlInlineImages.GetLocalImagePaths(embeddedHtml))
                {
                    string contentId = Guid.NewGuid().ToString("N") + "@" + "mineto.com";
                    message.Resources.Add(new LinkedResource(imagePath, contentId));
                    embeddedHtml = embeddedHtml.Replace(imagePath, "cid:" + contentId);
                }

                message.BodyHtml = embeddedHtml;
            }
            else
            {
                message.BodyText = body ?? string.Empty;
            }

            // The sender is the shared mailbox when one is set, otherwise the trimmed user name;
            // if neither passes IsValidEmailAddress, From is left empty.
            string fromAddress = string.IsNullOrWhiteSpace(ex.SharedMailboxAddress) ? ex.Username?.Trim() ?? string.Empty : ex.SharedMailboxAddress.Trim();
            if (IsValidEmailAddress(fromAddress))
            {
                message.From.Add(new MailAddress(fromAddress, ex.SenderName ?? string.Empty));
            }

            // A null recipient list is treated as empty, and each entry is trimmed before it is
            // checked.
            foreach (string to in recipients ?? Array.Empty<string>())
            {
                if (IsValidEmailAddress(to?.Trim()))
                {
                    message.To.Add(new MailAddress(to.Trim()));
                }
            }

            // A joined string such as "a@b;c@d, e@f" yields three addresses; any that fail the
            // check are skipped.
            foreach (string carbonCopy in SplitAddresses(cc))
            {
                if (IsValidEmailAddress(carbonCopy))
                {
                    message.CC.Add(new MailAddress(carbonCopy));
                }
            }

            foreach (string blindCopy in SplitAddresses(bcc))
            {
                if (IsValidEmailAddress(blindCopy))
                {
                    message.Bcc.Add(new MailAddress(blindCopy));
                }
            }

            if (attachmentFilePaths != null)
            {
                foreach (string path in attachmentFilePaths)
                {
                    // Blank or missing file paths are skipped silently, so a message can go out
                    // with fewer attachments than were asked for.
                    if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
                    {
                        // The whole file is read into memory, and its MIME type is chosen from the
                        // file name's extension.
                        byte[] bytes = File.ReadAllBytes(path);
                        string fileName = Path.GetFileName(path);

                        Attachment attachment = new Attachment();
                        using (MemoryStream ms = new MemoryStream(bytes))
                        {
                            attachment.SetContent(ms, fileName, GetMimeTypeFromPath(fileName));
                        }

                        message.Attachments.Add(attachment);
                    }
                }
            }

            return message;
        }

        public static void Send(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, out string response, string cc = "", string bcc = "")
        {
            SendWithProgress(settings, recipients, subject, body, isHtml, attachmentFilePaths, null, out response, cc, bcc);
        }

        /// <summary>
        /// Steps are reported in the order CheckingSignIn, Connecting, Sending; onStep may be null.
        /// </summary>
        public static void SendWithProgress(SendSettings settings, IEnumerable<string> recipients, string subject, string body, bool isHtml, IEnumerable<string> attachmentFilePaths, Action<SendStep> onStep, out string response, string cc = "", string bcc = "")
        {
            response = string.Empty;
            RebexLicenseHelper.EnsureLicenseSet();

            SendSettings.ExchangeOnlineSettings ex = settings.ExchangeOnline;

            onStep?.Invoke(SendStep.CheckingSignIn);
            GraphAuthHelper helper = GraphAuthHelper.GetOrCreate(ex.ClientId, ex.TenantId, ex.Username);
            // The async calls are blocked on with GetResult, so failures surface as their original
            // exception rather than an AggregateException.
            helper.InitializeAsync(System.Threading.CancellationToken.None).GetAwaiter().GetResult();
            string token = helper.GetAccessTokenAsync(System.Threading.CancellationToken.None, false).GetAwaiter().GetResult();

            // The message is built only after a token is obtained, so a failed sign-in stops the
            // send before any attachment file is read.
            MailMessage message = BuildMessage(settings, recipients, subject, body, isHtml, attachmentFilePaths, cc, bcc);

            using (Rebex.Net.GraphClient client = CreateClient())
            {
                try
                {
                    onStep?.Invoke(SendStep.Connecting);
                    client.Connect();
                    client.Login(token);

                    if (!string.IsNullOrWhiteSpace(ex.SharedMailboxAddress))
                    {
                        // Impersonation is set after login and before sending, so the message goes
                        // out from the shared mailbox.
                        client.Settings.Impersonation = new Rebex.Net.GraphImpersonation(ex.SharedMailboxAddress.Trim());
                    }

                    onStep?.Invoke(SendStep.Sending);
                    client.SendMessage(message);
                    // Set to an SMTP-style success reply only after SendMessage returns; if
                    // anything throws, response stays empty.
                    response = "250 OK";
                }
                finally
                {
                    // Errors while disconnecting are swallowed so they cannot replace an exception
                    // from the send itself.
                    try
                    {
                        client.Disconnect();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sends the loaded message as it is, with no progress callback and no address filtering.
        /// </summary>
        public static void SendEmlFile(SendSettings settings, string emlFilePath)
        {
            RebexLicenseHelper.EnsureLicenseSet();

            SendSettings.ExchangeOnlineSettings ex = settings.ExchangeOnline;
            GraphAuthHelper helper = GraphAuthHelper.GetOrCreate(ex.ClientId, ex.TenantId, ex.Username);
            helper.InitializeAsync(System.Threading.CancellationToken.None).GetAwaiter().GetResult();
            string token = helper.GetAccessTokenAsync(System.Threading.CancellationToken.None, false).GetAwaiter().GetResult();

            MailMessage message = new MailMessage();
            message.Load(emlFilePath);

            using (Rebex.Net.GraphClient client = CreateClient())
            {
                try
                {
                    client.Connect();
                    client.Login(token);

                    if (!string.IsNullOrWhiteSpace(ex.SharedMailboxAddress))
                    {
                        client.Settings.Impersonation = new Rebex.Net.GraphImpersonation(ex.SharedMailboxAddress.Trim());
                    }

                    client.SendMessage(message);
                }
                finally
                {
                    try
                    {
                        client.Disconnect();
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// A lazy iterator: null or whitespace input yields nothing. Whitespace between separators,
        /// as in "a@b; ;c@d", yields an empty string, which IsValidEmailAddress then rejects.
        /// </summary>
        private static IEnumerable<string> SplitAddresses(string joinedAddresses)
        {
            if (string.IsNullOrWhiteSpace(joinedAddresses))
            {
                yield break;
            }

            string[] parts = joinedAddresses.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                yield return part.Trim();
            }
        }

        private static bool IsValidEmailAddress(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return false;
            }

            int atIndex = address.IndexOf('@');
            return atIndex > 0
                && atIndex < address.Length - 1
                && address.IndexOf('@', atIndex + 1) < 0;
        }

        private static string GetMimeTypeFromPath(string path)
        {
            // The extension is lower-cased so ".PDF" matches; a missing or unknown extension falls
            // back to application/octet-stream.
            string extension = System.IO.Path.GetExtension(path ?? string.Empty).ToLowerInvariant();

            switch (extension)
            {
                case ".txt":
                    return "text/plain";
                case ".csv":
                    return "text/csv";
                case ".pdf":
                    return "application/pdf";
                case ".xml":
                    return "application/xml";
                case ".gif":
                    return "image/gif";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".png":
                    return "image/png";
                default:
                    return "application/octet-stream";
            }
        }
    }
}
