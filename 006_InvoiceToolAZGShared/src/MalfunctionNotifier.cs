/*
 * Builds malfunction and recovery texts and reports a malfunction by always logging the message
 * and then optionally mailing the configured recipients. Report returns false with an error text
 * only when mail is not configured or sending throws.
 */
using System;
using System.Collections.Generic;

namespace PrisaRel;
public static class MalfunctionNotifier
{
    public static string Message(DateTime sinceLocal)
    {
        return $"{dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523411202)}{sinceLocal.ToString(dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523411408))}{dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523411416)}";
    }

    public static string RecoveredMessage => dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407468);

    public static bool Report(string root, AppOptions options, string message, out string error)
    {
        error = string.Empty;
        ErrorLog.Write(message);
        // Turning reporting off or having an empty recipient list counts as success, because the
        // log entry is already written.
        if (!options.ReportMalfunction)
        {
            return true;
        }
        List<string> recipients = MailSender.SplitAddresses(options.MalfunctionRecipients);
        if (recipients.Count == 0)
        {
            return true;
        }
        if (!options.Mail.IsConfigured)
        {
            error = dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407573);
            ErrorLog.Write(error);
            return false;
        }
        // Send failures are caught here, so the caller gets false and the exception message
        // instead of an exception.
        try
        {
            // The body adds the root path and this machine's name below the message.
            string body = message + Environment.NewLine + Environment.NewLine + dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407679) + root + Environment.NewLine + dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407659) + Environment.MachineName;
            MailSender.Send(root, options.Mail, MailSender.Build(options.Mail, recipients, null, null, dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407643), body, Array.Empty<string>()));
            return true;
        }
        catch (Exception ex)
        {
            error = dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407808) + ex.Message;
            ErrorLog.Write(dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd.dje_zJK9UT8HK_ejd(523407791), ex);
            return false;
        }
    }
}
