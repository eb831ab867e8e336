/*
 * Composes a MIME message from the account settings, recipient lists, subject, body and attachment
 * paths, then delivers it either through Exchange Online or through a MailKit SMTP client. Build
 * relies on SplitAddresses for Cc and Bcc and on Sender for the From address. The two-argument
 * Send refuses unconfigured settings and picks the engine from the account type. The overload
 * taking a root wraps it and records success or failure in the delivery state. SendTest chains
 * Build and the two-argument Send for a single recipient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MailKit.Net.Smtp;
using MimeKit;

namespace PrisaRel;

/// <summary>
/// Builds and sends mail over SMTP or Exchange Online.
/// </summary>
public static class MailSender
{
    /// <summary>
    /// Splits a semicolon (also comma) separated list of mail addresses.
    /// </summary>
    public static List<String> SplitAddresses(String text)
    {
        return (text ?? String.Empty)
            .Split(new Char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(address => address.Trim())
            .Where(address => address.Length > 0)
            .ToList();
    }

    public static Boolean IsValidAddress(String address)
    {
        // A string can parse as a mailbox yet have no domain part, so the extra '@' check rejects
        // such input.
        return MailboxAddress.TryParse(address, out MailboxAddress mailbox) &&
            mailbox.Address.Contains('@');
    }

    public static MimeMessage Build(
        MailSettings settings,
        IEnumerable<String> to,
        String cc,
        String bcc,
        String subject,
        String body,
        IEnumerable<String> attachmentPaths)
    {
        MimeMessage message = new MimeMessage();
        message.From.Add(Sender(settings));

        foreach (String address in to)
        {
            // Entries in to are not split, so each must be a single address; Parse throws on
            // invalid input and aborts the whole build.
            message.To.Add(MailboxAddress.Parse(address));
        }

        foreach (String address in SplitAddresses(cc))
        {
            message.Cc.Add(MailboxAddress.Parse(address));
        }

        foreach (String address in SplitAddresses(bcc))
        {
            message.Bcc.Add(MailboxAddress.Parse(address));
        }
        // The copy goes to Bcc so other recipients cannot see it; it uses the same address as
        // From, including the placeholder.
        if (settings.SendCopyToSender)
        {
            message.Bcc.Add(Sender(settings));
        }

        message.Subject = subject ?? String.Empty;
        BodyBuilder builder = new BodyBuilder { TextBody = body ?? String.Empty };

        foreach (String path in attachmentPaths)
        {
            // Missing files are skipped silently, so the message can go out with fewer attachments
            // than requested.
            if (File.Exists(path))
                builder.Attachments.Add(path);
        }

        // Attachment file names may be Unicode; encode their parameters per RFC 2047.
        foreach (MimeEntity attachment in builder.Attachments)
        {
            if (attachment is MimePart part)
            {
                foreach (Parameter parameter in part.ContentType.Parameters)
                    parameter.EncodingMethod = ParameterEncodingMethod.Rfc2047;

                if (part.ContentDisposition is not null)
                {
                    foreach (Parameter parameter in part.ContentDisposition.Parameters)
                        parameter.EncodingMethod = ParameterEncodingMethod.Rfc2047;
                }
            }
        }

        // The body is built only after the attachments and their parameter encodings are in place.
        message.Body = builder.ToMessageBody();
        return message;
    }

    /// <summary>
    /// The sender of the configured account; a placeholder address when none is set.
    /// </summary>
    public static MailboxAddress Sender(MailSettings settings)
    {
        // Exchange Online uses its own sender address untrimmed and no display name; SMTP trims
        // SenderEmailAddress and uses SenderName.
        Boolean exchange = settings.AccountType == MailAccountType.ExchangeOnline;
        String address = exchange
            ? settings.ExchangeOnline.SenderAddress
            : (settings.SenderEmailAddress ?? String.Empty).Trim();
        String display = exchange ? String.Empty : settings.SenderName;
        // The placeholder keeps the mailbox constructible when no address is set; Send still
        // rejects such settings through IsConfigured.
        return new MailboxAddress(display ?? String.Empty,
            address.Length == 0 ? "configuration@invalid.local" : address);
    }

    /// <summary>
    /// Sends one message over its configured engine.
    /// </summary>
    public static String Send(MailSettings settings, MimeMessage message)
    {
        if (!settings.IsConfigured)
            throw new InvalidOperationException("E-Mail-Kontoeinstellungen fehlen.");

        if (settings.AccountType == MailAccountType.ExchangeOnline)
            return ExchangeOnlineMail.Send(settings, message);

        using SmtpClient client = new SmtpClient();
        client.CheckCertificateRevocation = settings.CheckCertificateRevocation;
        // MailKit reads this value in milliseconds, so each network operation may take up to 20
        // seconds.
        client.Timeout = 20000;
        client.Connect(settings.Host.Trim(), settings.Port, Options(settings.Encryption));

        // Without a user name, the message is sent without authenticating.
        if (!String.IsNullOrEmpty(settings.UserName))
            client.Authenticate(settings.UserName, settings.GetPassword());

        // The returned string is the server's response to the send.
        String result = client.Send(message);
        client.Disconnect(true);
        return result;
    }

    /// <summary>
    /// Sends one message and records success or failure in the delivery state
    /// under <paramref name="root"/>. Unconfigured settings are not recorded.
    /// </summary>
    public static String Send(
        String root,
        MailSettings settings,
        MimeKit.MimeMessage message)
    {
        // The inner Send throws here, and the delivery state is left untouched.
        if (!settings.IsConfigured)
            return Send(settings, message);

        try
        {
            String result = Send(settings, message);
            // The state is cleared only after a successful send.
            MailDeliveryStatus.Clear(root);
            return result;
        }
        catch (Exception ex)
        {
            // The inner exception's message is recorded when there is one, and the bare throw
            // keeps the original stack trace.
            MailDeliveryStatus.Failed(root, (ex.InnerException ?? ex).Message);
            throw;
        }
    }

    public static MailKit.Security.SecureSocketOptions Options(MailEncryption encryption)
    {
        switch (encryption)
        {
            case MailEncryption.None:
                return MailKit.Security.SecureSocketOptions.None;

            case MailEncryption.SslOnConnect:
                return MailKit.Security.SecureSocketOptions.SslOnConnect;

            case MailEncryption.StartTls:
                return MailKit.Security.SecureSocketOptions.StartTls;

            case MailEncryption.StartTlsWhenAvailable:
                return MailKit.Security.SecureSocketOptions.StartTlsWhenAvailable;

            default:
                // Auto also covers any enum value not listed above.
                return MailKit.Security.SecureSocketOptions.Auto;
        }
    }

    /// <summary>
    /// Test e-mail to a single recipient.
    /// </summary>
    public static String SendTest(MailSettings settings, String to, String subject, String body)
    {
        // This uses the unrecorded overload, so a test does not change the delivery state;
        // SendCopyToSender still adds a Bcc.
        return Send(settings, Build(settings, new String[] { to },
            String.Empty, String.Empty, subject, body, Array.Empty<String>()));
    }
}
