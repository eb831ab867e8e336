namespace PrisaRel;

/// <summary>
/// Pure logic of the notification system: which event belongs to which recipient list,
/// and how is the mail composed (grouped per kind, capped per section).
/// </summary>
public static class ProcessingNotifications
{
    /// <summary>Maximum number of items listed per notification section.</summary>
    public const int MaxItemsPerSection = 25;

    /// <summary>Order and grouping of the sections in subject and body.</summary>
    private static readonly NotificationKind[] Sections =
    [
        NotificationKind.Rejected,
        NotificationKind.Error,
        NotificationKind.TaskFailed,
        NotificationKind.Review,
        NotificationKind.NoMatch,
        NotificationKind.Inactive
    ];

    /// <summary>Culture for date stamps and amounts (31-03-2026).</summary>
    private static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.GetCultureInfo("nl-NL");

    /// <summary>The e-mail setting that belongs to an event type and its recipients.</summary>
    public static (bool Enabled, string Recipients) Setting(AppOptions o, NotificationKind k) => k switch
    {
        NotificationKind.Rejected => (o.NotifyOnRejected, o.RecipientsOnRejected),
        NotificationKind.Review => (o.NotifyOnReview, o.RecipientsOnReview),
        NotificationKind.TaskFailed => (o.NotifyOnTaskErrors, o.RecipientsOnTaskErrors),
        NotificationKind.NoMatch => (o.NotifyOnNoMatch, o.RecipientsOnNoMatch),
        NotificationKind.Error => (o.NotifyOnErrors, o.RecipientsOnErrors),
        _ => (o.NotifyOnInactivity, o.RecipientsOnInactivity)
    };

    /// <summary>True if the event type is on and at least one recipient is configured.</summary>
    public static bool IsActive(AppOptions o, NotificationKind k)
    {
        var (on, to) = Setting(o, k);
        return on && MailSender.SplitAddresses(to).Count >= 1;
    }

    /// <summary>All notifications of one processing result of a profile/test (per file).</summary>
    public static List<NotificationItem> FromResult(string profile, FileResult r)
    {
        var list = new List<NotificationItem>();
        var file = Path.GetFileName(r.File);
        var no = r.Conversion?.Model.InvoiceNo ?? string.Empty;
        var gross = r.Conversion?.Model.Gross;
        var detail = string.Join("; ", r.Reasons.Take(5));

        switch (r.Outcome)
        {
            case FileOutcome.Rejected:
                list.Add(new NotificationItem(NotificationKind.Rejected, profile, file, detail, r.MovedTo ?? string.Empty, no, gross));
                break;
            case FileOutcome.Review:
                list.Add(new NotificationItem(NotificationKind.Review, profile, file, string.Empty, Path.GetDirectoryName(r.OutputPath ?? string.Empty) ?? string.Empty, no, gross));
                break;
            case FileOutcome.Filtered:
                list.Add(new NotificationItem(NotificationKind.NoMatch, profile, file, detail, r.MovedTo ?? string.Empty, no, gross));
                break;
            case FileOutcome.Error:
            case FileOutcome.Skipped:
                list.Add(new NotificationItem(NotificationKind.Error, profile, file, detail, r.MovedTo ?? string.Empty, no, gross));
                break;
        }

        // Errors in the task chain: one item per task that ended the chain.
        foreach (var task in r.Tasks.Where(t => t.EndsChain))
            list.Add(new NotificationItem(NotificationKind.TaskFailed, profile, file, task.ToString(), r.OutputPath ?? string.Empty, no, gross));
        return list;
    }

    /// <summary>Inactivity detection: the moment since which nothing was registered, once that lasts N days or longer.</summary>
    public static DateTime? InactiveSince(DateTime created, DateTime? lastEntry, DateTime now, int days)
    {
        var since = lastEntry is { } l && l > created ? l : created;
        return now - since >= TimeSpan.FromDays(Math.Max(1, days)) ? since : null;
    }

    /// <summary>Bundles all items of a cycle by distinct recipient combination into e-mails.</summary>
    public static List<NotificationMail> Compose(IReadOnlyList<NotificationItem> items, AppOptions o, string root, string machine, DateTime now)
    {
        // One mail per distinct combination of recipients — not one per recipient.
        var groups = new Dictionary<string, (List<string> To, List<NotificationItem> Items)>(StringComparer.OrdinalIgnoreCase);
        foreach (var item in items)
        {
            var (enabled, to) = Setting(o, item.Kind);
            var recipients = MailSender.SplitAddresses(to).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            if (!enabled || recipients.Count == 0) continue;
            var key = string.Join(" | ", recipients.Select(t => t.ToLowerInvariant()).OrderBy(t => t, StringComparer.Ordinal));
            if (!groups.TryGetValue(key, out var group))
                groups[key] = group = (recipients, []);
            group.Items.Add(item);
        }

        return groups.Values.Select(g => new NotificationMail(g.To, Subject(g.Items), Body(g.Items, root, machine, now))).ToList();
    }

    /// <summary>Mail subject: the event types present, each with its count.</summary>
    public static string Subject(IReadOnlyCollection<NotificationItem> items)
    {
        var parts = Sections.Where(k => items.Any(i => i.Kind == k)).Select(k => $"{Title(k)} {items.Count(i => i.Kind == k)}");
        return "InvoiceConverter — " + string.Join(", ", parts);
    }

    /// <summary>Section title (e.g. for the body and subject).</summary>
    public static string Title(NotificationKind k) => k switch
    {
        NotificationKind.Rejected => "Afgekeurd",
        NotificationKind.Review => "Herkeuring",
        NotificationKind.TaskFailed => "Taakfout",
        NotificationKind.NoMatch => "Niet-beoordelingsgereed",
        NotificationKind.Error => "Verwerkingsfout",
        _ => "Inactiviteit"
    };

    /// <summary>Short description under the section title.</summary>
    private static string Hint(NotificationKind k) => k switch
    {
        NotificationKind.Rejected => "Facturen met fouten — ZIP zonder EDI aan de leverancier",
        NotificationKind.Review => "Afgedwongen herkeuring — blijven lokaal, worden niet doorgestuurd",
        NotificationKind.TaskFailed => "Facturen in afgebroken taakketen — gelden als verwerkt, geen retry",
        NotificationKind.NoMatch => "Facturen van andere afnemers — beoordelingsgereed, via vervolgketen",
        NotificationKind.Error => "Facturen met technische fout — worden bij de volgende run opnieuw geprobeerd",
        _ => "Profielen zonder geregistreerde verwerking"
    };

    /// <summary>Plain-text body of the e-mail (cap per section noted at the end of the section).</summary>
    public static string Body(IReadOnlyList<NotificationItem> items, string root, string machine, DateTime now)
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendLine($"InvoiceConverter — meldingen {now.ToString("dd-MM-yyyy HH:mm", Inv)}");

        foreach (var k in Sections)
        {
            var section = items.Where(i => i.Kind == k).ToList();
            if (section.Count == 0) continue;
            sb.AppendLine();
            sb.AppendLine($"{Title(k)} ({section.Count})");
            sb.AppendLine(Hint(k));
            foreach (var item in section.Take(MaxItemsPerSection))
            {
                sb.AppendLine();
                var line = new List<string>();
                if (item.File.Length > 0) line.Add(item.File);
                line.Add("profiel " + item.Profile);
                if (item.InvoiceNo.Length > 0) line.Add("nr " + item.InvoiceNo);
                if (item.Gross is { } gross) line.Add(gross.ToString("N2", Inv) + " incl.");
                sb.AppendLine("  " + string.Join("  |  ", line));
                if (item.Detail.Length > 0) sb.AppendLine("  " + item.Detail);
                if (item.Location.Length > 0) sb.AppendLine("  → " + item.Location);
            }
            if (section.Count > MaxItemsPerSection)
                sb.AppendLine($"  … en {section.Count - MaxItemsPerSection} meer");
        }

        sb.AppendLine();
        sb.AppendLine("Machine: " + machine);
        sb.AppendLine("Systeem: " + root);
        sb.AppendLine("Verstuurd door InvoiceConverter · automatische e-mailnotificatie");
        return sb.ToString();
    }
}
