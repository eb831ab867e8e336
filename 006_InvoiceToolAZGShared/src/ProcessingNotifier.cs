using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Product = MelroLia.Product;

namespace PrisaRel
{
    /// <summary>
    /// Sends the failure/review alert mail. Each event is mailed once,
    /// then repeated at most once a day while it stays unresolved — so
    /// nothing fails silently, without turning the address into an
    /// archive of resolved problems.
    /// </summary>
    public sealed class ProcessingNotifier
    {
        private readonly string root;
        // Injectable so the delivery loop is testable without a mail server.
        public Func<MailSettings, MimeKit.MimeMessage, string> Send { get; set; } = (settings, message) => MailSender.Send(settings, message);

        /// <summary>How long to wait before repeating an unresolved
        /// alert.</summary>
        public TimeSpan RepeatInterval { get; set; } = TimeSpan.FromHours(24);

        public ProcessingNotifier(string root) { this.root = root; }

        public static string StateFile(string root) =>
            Path.Combine(root, Product.Folders.Internal, "notify.json");

        /// <summary>True when the key was never mailed, or its last mail
        /// is at least one <see cref="RepeatInterval"/> ago. Marks it sent.</summary>
        public bool Due(string key, DateTime nowUtc)
        {
            Dictionary<string, DateTime> sent = Load();
            if (sent.TryGetValue(key, out DateTime last) && nowUtc - last < RepeatInterval)
                return false;

            sent[key] = nowUtc;
            Save();
            return true;
        }

        /// <summary>True when a batch with this finish time was never
        /// mailed. Marks it. Batches have no stable key across finishes,
        /// so the timestamp is the key.</summary>
        public bool FirstTime(string key, DateTime stamp)
        {
            Dictionary<string, DateTime> sent = Load();
            if (sent.TryGetValue(key, out DateTime previous) && previous == stamp)
                return false;

            sent[key] = stamp;
            Save();
            return true;
        }

        /// <summary>Composes and sends the digest. A mail problem is
        /// logged rather than thrown, so it does not take batch processing
        /// down. Returns the number of messages sent.</summary>
        public int Deliver(AppOptions o,
                           IReadOnlyList<NotificationItem> items, DateTime now)
        {
            if (items.Count == 0)
                return 0;

            List<NotificationMail> mails =
                ProcessingNotifications.Compose(items, o, root,
                                                Environment.MachineName, now);
            if (mails.Count == 0)
                return 0;

            if (!o.Mail.IsConfigured)
            {
                if (Due("config-error", now.ToUniversalTime()))
                    ErrorLog.Write("Failure notification is enabled, but mail / SMTP "
                                 + "settings are not configured.");
                return 0;
            }

            var   sentCount = 0;
            foreach (NotificationMail mail in mails)
            {
                try
                {
                    Send(o.Mail,
                         MailSender.Build(o.Mail,
                                          mail.To, null, null,
                                          mail.Subject, mail.Body, Array.Empty<string>()));
                    MailDeliveryStatus.Clear(root);
                    sentCount++;
                }
                catch (Exception ex)
                {
                    // Error.log, not <root>\Logs: a failure-notification
                    // mail problem is itself a failure and must be seen.
                    MailDeliveryStatus.Failed(root, (ex.InnerException ?? ex).Message);
                    ErrorLog.Write("Failure notification could not be sent to "
                                 + string.Join("; ", mail.To), ex);
                }
            }
            return sentCount;
        }

        private Dictionary<string, DateTime> state;

        private Dictionary<string, DateTime> Load()
        {
            if (state != null)
                return state;
            try
            {
                var path = StateFile(root);
                state = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, DateTime>>(File.ReadAllText(path))
                    : null;
            }
            catch
            {
                state = null;
            }
            return state ?? (state = new Dictionary<string, DateTime>());
        }

        private void Save()
        {
            try
            {
                var path = StateFile(root);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path,
                    JsonSerializer.Serialize(state), new System.Text.UTF8Encoding(false));
            }
            catch
            {
                // Surfaces next batch as a repeat, which is the safe direction.
            }
        }
    }
}
