using System.Globalization;
using CsvHelper;
using CsvHelper.Configuration;

namespace PrisaRel;

/// <summary>
/// Finds the recipient of an e-mail task: the fixed address, or the row of the task's CSV list whose key
/// column holds the invoice's key (by default the buyer id), falling back to the invoice's own address or
/// to the task's fallback address.
/// </summary>
public static class RecipientCsv
{
    public static RecipientResolution Resolve(ProfileTask task, PlaceholderContext ctx)
    {
        if (task.RecipientType != RecipientType.Csv)
        {
            string fixedTo = Placeholders.Resolve(task.Recipient, ctx, out var unknown);
            return unknown.Count > 0
                ? new RecipientResolution(string.Empty, RecipientOrigin.Fixed, Error: "Unbekannter Platzhalter im Empfänger: " + string.Join(", ", unknown))
                : new RecipientResolution(fixedTo, RecipientOrigin.Fixed);
        }

        string key = Placeholders.Resolve(task.RecipientCsvKey, ctx).Trim();
        string path = task.RecipientCsvFilePath;
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            return new RecipientResolution(string.Empty, RecipientOrigin.None, key, "CSV-Empfängerliste nicht gefunden: " + path);

        string? found = null;
        if (key.Length > 0)
        {
            try
            {
                found = Lookup(path, string.IsNullOrEmpty(task.RecipientCsvDelimiter) ? ";" : task.RecipientCsvDelimiter,
                    key, task.RecipientCsvKeyColumn - 1, task.RecipientCsvEmailColumn - 1);
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or CsvHelperException)
            {
                return new RecipientResolution(string.Empty, RecipientOrigin.None, key, "CSV-Empfängerliste nicht lesbar: " + ex.Message);
            }
        }
        if (!string.IsNullOrWhiteSpace(found))
            return new RecipientResolution(found.Trim(), RecipientOrigin.Csv, key, Row: (path, key));

        if (task.RecipientCsvFallbackToInvoice)
        {
            string invoiceTo = Placeholders.Resolve("$(BuyerEmail)", ctx);
            if (invoiceTo.Length > 0)
                return new RecipientResolution(invoiceTo, RecipientOrigin.Invoice, key);
        }
        if (!string.IsNullOrWhiteSpace(task.RecipientCsvFallbackAddress))
            return new RecipientResolution(Placeholders.Resolve(task.RecipientCsvFallbackAddress, ctx), RecipientOrigin.Fallback, key);

        return new RecipientResolution(string.Empty, RecipientOrigin.None, key,
            key.Length == 0 ? "Kein Schlüssel für die CSV-Empfängerliste in der Rechnung." : $"Kein Eintrag für „{key}“ in der CSV-Empfängerliste.");
    }

    private static string? Lookup(string path, string delimiter, string key, int keyColumn, int emailColumn)
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = delimiter,
            HasHeaderRecord = false,
            BadDataFound = null,
            MissingFieldFound = null,
            DetectColumnCountChanges = false,
        };
        using var reader = new StreamReader(path, detectEncodingFromByteOrderMarks: true);
        using var csv = new CsvReader(reader, config);
        while (csv.Read())
        {
            if (csv.TryGetField(keyColumn, out string? cell)
                && string.Equals(cell?.Trim(), key, StringComparison.OrdinalIgnoreCase)
                && csv.TryGetField(emailColumn, out string? email))
                return email;
        }
        return null;
    }
}
