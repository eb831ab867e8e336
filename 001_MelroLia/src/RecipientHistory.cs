/*
 * Maintains the settings' list of recent notification recipients with the newest first, at most
 * 15, comparing addresses case-insensitively. Remember moves the given addresses to the front, and
 * Seed only appends missing ones until the list is full. Both return whether the list changed.
 */
namespace MelroLia;

public static class RecipientHistory
{
    public const int MaxEntries = 15;

    /// <summary>
    /// Splits on semicolons and commas and trims, so "a; b,,c" yields a, b and c, and blank fields
    /// yield nothing.
    /// </summary>
    public static IEnumerable<string> SplitRecipients(params string[] fields)
    {
        return (fields ?? Array.Empty<string>())
            .Where(f => !string.IsNullOrWhiteSpace(f))
            .SelectMany(f => f.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            .Select(r => r.Trim())
            .Where(r => r.Length > 0);
    }

    public static bool Remember(Settings settings, params string[] recipientFields)
    {
        if (settings == null)
        {
            return false;
        }
        var list = settings.RecentNotificationRecipients ??= new List<string>();
        var before = list.ToList();
        var fresh = SplitRecipients(recipientFields).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        // Inserting from last to first keeps the input order at the front: fields "a;b" with list
        // [c, a] give [b, c, a], then [a, b, c].
        for (int i = fresh.Count - 1; i >= 0; i--)
        {
            var address = fresh[i];
            int existing = list.FindIndex(a => string.Equals(a, address, StringComparison.OrdinalIgnoreCase));
            if (existing >= 0)
            {
                list.RemoveAt(existing);
            }
            list.Insert(0, address);
        }
        while (list.Count > MaxEntries)
        {
            list.RemoveAt(list.Count - 1);
        }

        // Compared with the earlier copy, so a change in order alone counts as a change.
        return !before.SequenceEqual(list);
    }

    public static bool Seed(Settings settings, params string[] recipientFields)
    {
        if (settings == null)
        {
            return false;
        }
        var list = settings.RecentNotificationRecipients ??= new List<string>();
        bool changed = false;
        foreach (var address in SplitRecipients(recipientFields))
        {
            // Seed never evicts, so once the list holds 15 addresses further ones are ignored.
            if (list.Count >= MaxEntries)
            {
                break;
            }
            if (!list.Any(a => string.Equals(a, address, StringComparison.OrdinalIgnoreCase)))
            {
                list.Add(address);
                changed = true;
            }
        }

        return changed;
    }
}
