/*
 * Emails an error report file as an attachment. It resolves and splits the recipients, optionally
 * hands off to a test delegate, then builds the subject and body and sends through Graph or SMTP
 * depending on the account type. Apart from the test path, failures are logged as an ErrorLogItem
 * and returned as false with an error message instead of being thrown.
 */
using System;
using System.Linq;

namespace MelroLia
{
    // Emails the personal error log report via the regular *sending*
    // account (Options.Instance.Transmissions; EmailSender*.Send).
    public static class ErrorReportSender
    {
        // Test hook: when set, TrySend short-circuits to this delegate instead of
        // sending. Returns true = sent, false = a send-level error.
        // Production never sets this, behaviour is unchanged.
        public static Func<string, string, bool> SendDelegateForTesting { get; set; }

        // recipientsOverride supplies the recipient(s) when non-null/whitespace;
        // when null or whitespace the configured ErrorReport recipient
        // list is used.
        public static bool TrySend(string reportFilePath, string recipientsOverride, out string errorMessage,
            bool pauseAfterSending = false)
        {
            errorMessage = string.Empty;
            try
            {
                string recipientsRaw = !string.IsNullOrWhiteSpace(recipientsOverride)
                    ? recipientsOverride
                    : Options.Instance.ErrorReport?.Recipients ?? string.Empty;
                // Semicolons and commas both separate recipients. For example, "one; ,two" splits
                // into "one", " " and "two"; the blank piece survives RemoveEmptyEntries but is
                // dropped after trimming, which leaves two recipients.
                var recipients = recipientsRaw
                    .Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(recipient => recipient.Trim())
                    .Where(recipient => recipient.Length > 0)
                    .ToList();

                if (recipients.Count == 0)
                {
                    errorMessage = SharedGlobalStrings.ErrorReportSender_NoRecipients();
                    ErrorLog.Instance.Add(new ErrorLogItem(new Exception(errorMessage)));
                    return false;
                }

                // The no-recipient check runs first even when a delegate is set. The delegate
                // receives the cleaned recipients rejoined with semicolons.
                if (SendDelegateForTesting != null)
                {
                    if (SendDelegateForTesting(reportFilePath, string.Join(";", recipients)))
                        return true;
                    errorMessage = "Injected send failure";
                    return false;
                }

                string machineName = string.Empty;
                try
                {
                    machineName = Environment.MachineName;
                }
                catch
                {
                    // the machine name is optional in the report
                }

                // The machine name stays empty if it can't be read, and TrimEnd then removes the
                // trailing space this would leave in the subject.
                string subject = $"{Application.ApplicationName} {ErrorLog.GetCurrentVersion()} {SharedGlobalStrings.ErrorReportSender_Subject()} {machineName}".TrimEnd();
                string body = string.Format(SharedGlobalStrings.ErrorReportSender_Body(), machineName, DateTime.Now.ToString("f", AppData.OriginalCultureInfo));
                var settings = Options.Instance.Transmissions;
                // ExchangeOnline accounts go through Graph and every other account type through
                // SMTP. The out result is discarded, so only a thrown exception counts as a
                // failure here.
                if (settings.AccountType == SendSettings.AccountTypes.ExchangeOnline)
                    EmailSenderGraph.Send(settings, recipients, subject, body, false, new string[] { reportFilePath },
                        out _, string.Empty, string.Empty);
                else
                    EmailSenderSMTP.Send(settings, recipients, subject, body, false, new string[] { reportFilePath },
                        out _, string.Empty, string.Empty);

                if (pauseAfterSending)
                    EmailPauseHelper.PauseAfterSending(settings);

                return true;
            }
            catch (Exception exception)
            {
                // The inner exception's message is preferred when one exists, the same choice
                // ErrorLogItem makes for the message it logs.
                errorMessage = (exception.InnerException ?? exception).Message;
                ErrorLog.Instance.Add(new ErrorLogItem(exception));
                return false;
            }
        }
    }
}
