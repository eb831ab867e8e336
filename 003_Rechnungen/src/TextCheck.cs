/*
 * Checks whether invoice values appear in rendered text by building several formatted spellings of
 * each date and amount and looking for any of them with ordinal substring search. Check collects
 * one German message per missing field of an invoice model, while ValueOnText tests a single
 * expected string. Both compare against text that should already have passed through Normalize so
 * that whitespace and composed characters line up.
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace InvoiceCore;

public static class TextCheck
{
    /// <summary>
    /// de-CH supplies the two-digit-year and abbreviated-month date spellings, and de-DE the full
    /// month name and German number grouping.
    /// </summary>
    private static readonly CultureInfo De = CultureInfo.GetCultureInfo("de-DE");
    private static readonly CultureInfo De_CH = CultureInfo.GetCultureInfo("de-CH");

    // --- Text-Normalisierung ---

    public static string Normalize(string text) =>
        Regex.Replace(text.Normalize(NormalizationForm.FormC).Replace('\u00A0', ' '), @"\s+", " ");

    /// <summary>
    /// Covers grouped and ungrouped forms in both conventions: 1234.5 yields "1.234,50",
    /// "1,234.50", "1234.50" and "1234,50".
    /// </summary>
    public static string[] AmountVariants(decimal v) => new[]
    {
        v.ToString("N2", De),
        v.ToString("N2", CultureInfo.InvariantCulture),
        v.ToString("0.00", CultureInfo.InvariantCulture),
        v.ToString("0.00", De)
    };

    // --- Anzeige-Check: Wert auf dem Rendering? ---

    public static string[] DateVariants(DateTime d) => new[]
    {
        d.ToString("yyyy-MM-dd"),
        d.ToString("dd.MM.yyyy"),
        d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture),
        d.ToString("dd.MM.yy", De_CH),
        d.ToString("d. MMM yyyy", De_CH),
        d.ToString("d. MMMM yyyy", De),
        d.ToString("d.M.yyyy")
    };

    public static List<string> Check(InvoiceModel m, string normalizedText)
    {
        var issues = new List<string>();
        // Null or empty variants are dropped; if none remain, such as an empty invoice number, no
        // issue is reported. The message quotes the first remaining variant.
        void HasAny(string label, string[] variants)
        {
            var cand = variants.Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Normalize(NormalizationForm.FormC)).ToList();
            if (cand.Count == 0) return;
            if (!cand.Any(v => normalizedText.Contains(v, StringComparison.Ordinal)))
                issues.Add(label + ": fehlt im gerenderten Text, sollte " + cand[0] + " sein");
        }
        HasAny("Rechnungsnr.", new[] { m.InvoiceNo });
        if (m.InvoiceDate is DateTime d) HasAny("Rechnungsdatum", DateVariants(d));
        HasAny("Nettobetrag", AmountVariants(m.Net));
        HasAny("Bruttobetrag", AmountVariants(m.Gross));
        // The open amount is only checked when something was prepaid.
        if (m.Prepaid != 0) HasAny("offener Betrag", AmountVariants(m.Due));
        return issues;
    }

    /// <summary>
    /// Prueft, ob der erwartete Inhalt auf dem Block steht.
    /// Trennzeichen zwischen Alternativen ist das Semikolon ';' (nicht der Schraegstrich).
    /// Ein geklammerter Erwartungswert '(...)' ist ein Ansagewert aus der Form und gilt
    /// hier ohne Pruefung als erfuellt.
    /// </summary>
    public static bool ValueOnText(string expected, string normalizedText)
    {
        if (expected.StartsWith('('))
            return true;
        expected = expected.Normalize(NormalizationForm.FormC);
        // Every non-empty part between semicolons must be found; a single missing part makes the
        // result false.
        foreach (var alt in expected.Split(';').Select(s => s.Trim()).Where(s => !string.IsNullOrEmpty(s)))
        {
            // ISO dates are matched against every spelling from DateVariants.
            if (DateTime.TryParseExact(alt, "yyyy-MM-dd", De, DateTimeStyles.None, out var d))
            {
                if (!DateVariants(d).Any(v => normalizedText.Contains(v, StringComparison.Ordinal))) return false;
                continue;
            }
            // Each number found in the part is parsed with German separators, so "1.234,50"
            // becomes 1234.50, and must appear in some amount spelling.
            var nums = Regex.Matches(alt, @"\d[\d.,]*\d|\d").Select(x => x.Value).ToList();
            if (nums.Count > 0)
            {
                foreach (var ns in nums)
                {
                    var val = decimal.Parse(ns, NumberStyles.Number, De);
                    var variants = AmountVariants(val)
                        .Concat(new[] { Math.Abs(val).ToString("N2", De), Math.Abs(val).ToString("N2", CultureInfo.InvariantCulture) });
                    if (!variants.Any(v => normalizedText.Contains(v, StringComparison.Ordinal))) return false;
                }
                continue;
            }
            // Two or three capital letters are treated as a currency code and not searched for.
            if (Regex.IsMatch(alt, @"^[A-Z]{2,3}$")) continue; // Waehrungscode
            var core = Regex.Replace(alt, @"\s+", " ").Trim();
            // Remaining text is matched case-insensitively after collapsing whitespace.
            if (core.Length > 0 && !normalizedText.Contains(core, StringComparison.OrdinalIgnoreCase)) return false;
        }
        return true;
    }
}
