/*
 * Turns date format patterns built from .NET-style tokens into placeholder strings for one of
 * several date families, and renders sample text for the same patterns. TryExpand and
 * FormatExample both walk the pattern left to right, use FindTokenAt to match a token at each
 * position, and copy any other character unchanged. The family tables are built once in a static
 * field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MelroLia;

public static class DatePlaceholderFormat
{
    public static readonly string[] BuiltInFormats = { "dd.MM.yyyy", "yyyy-MM-dd" };
    /// <summary>
    /// Order matters because FindTokenAt returns the first match, so each longer token comes before
    /// its shorter prefix; "dd" is therefore one token, not two "d" tokens.
    /// </summary>
    public static readonly string[] Tokens = { "dd", "d", "MM", "M", "yyyy", "yy", "HH", "h", "mm", "ss" };

    public enum Family
    {
        InvoiceDate = 0,
        DueDate = 1,
        FileCreated = 2,
        FileModified = 3,
        Today = 4,
    }

    /// <summary>
    /// Invoice and due dates map only dd, MM and yyyy, so any other token makes TryExpand fail for
    /// them; the other three families cover all ten tokens.
    /// </summary>
    private static readonly Dictionary<Family, Dictionary<string, string>> FamilyPlaceholders = new(){
        [Family.InvoiceDate] = new(StringComparer.Ordinal)
        {
            ["dd"] = "{Invoice_Date}",
            ["MM"] = "{Invoice_Date_MM}",
            ["yyyy"] = "{Invoice_Date_YYYY}",
        },
        [Family.DueDate] = new(StringComparer.Ordinal)
        {
            ["dd"] = "{DD_DUE_DATE}",
            ["MM"] = "{MM_DUE_DATE}",
            ["yyyy"] = "{YYYY_DUE_DATE}",
        },
        [Family.FileCreated] = BuildPlaceholders("FileCreationDate"),
        [Family.FileModified] = BuildPlaceholders("FileModificationDate"),
        [Family.Today] = BuildPlaceholders("TODAY"),
    };

    /// <summary>
    /// A single token anywhere is enough, so "x-d" passes here, though TryExpand still rejects it
    /// for InvoiceDate, which has no "d" entry.
    /// </summary>
    public static bool IsValid(string format)
    {
        if (string.IsNullOrWhiteSpace(format)) return false;
        foreach (string token in Tokens)
        {
            if (format.Contains(token, StringComparison.Ordinal)) return true;
        }
        return false;
    }

    /// <summary>
    /// For "dd.MM.yyyy" and InvoiceDate the result is
    /// "{Invoice_Date}.{Invoice_Date_MM}.{Invoice_Date_YYYY}"; on failure the output stays null.
    /// </summary>
    public static bool TryExpand(string format, Family family, out string placeholders)
    {
        placeholders = null;
        if (string.IsNullOrEmpty(format)) return false;
        if (!FamilyPlaceholders.TryGetValue(family, out var replacements)) return false;
        var sb = new StringBuilder(format.Length * 4);
        bool sawToken = false;
        int i = 0;
        while (i < format.Length)
        {
            string token = FindTokenAt(format, i);
            if (token == null)
            {
                sb.Append(format[i]);
                i += 1;
                continue;
            }
            if (!replacements.TryGetValue(token, out string ph))
            {
                return false;
            }
            sb.Append(ph);
            sawToken = true;
            i += token.Length;
        }
        // A pattern with no tokens, such as "--", is rejected rather than returned as plain
        // literal text.
        if (!sawToken) return false;
        placeholders = sb.ToString();
        return true;
    }

    public static string FormatExample(string format, DateTime value, CultureInfo culture = null)
    {
        if (string.IsNullOrEmpty(format)) return string.Empty;
        if (culture == null) culture = CultureInfo.CurrentCulture;
        var sb = new StringBuilder(format.Length * 2);
        int i = 0;
        while (i < format.Length)
        {
            string token = FindTokenAt(format, i);
            if (token == null)
            {
                sb.Append(format[i]);
                i += 1;
                continue;
            }
            // One-letter tokens get a "%" prefix because .NET reads a lone "d" or "M" as a
            // standard pattern, and "h" is rendered as 24-hour "HH"; for 5 March, "d.M" gives
            // "5.3".
            sb.Append(value.ToString(token == "h" ? "HH" : (token.Length == 1 ? "%" + token : token), culture));
            i += token.Length;
        }
        return sb.ToString();
    }

    private static string FindTokenAt(string format, int index)
    {
        foreach (string token in Tokens)
        {
            if (index + token.Length <= format.Length
                && string.CompareOrdinal(format, index, token, 0, token.Length) == 0)
            {
                return token;
            }
        }
        return null;
    }

    /// <summary>
    /// "HH" and "h" share the _HH placeholder, and minutes use _MI so they stay distinct from the
    /// months' _MM.
    /// </summary>
    private static Dictionary<string, string> BuildPlaceholders(string prefix)
    {
        return new(StringComparer.Ordinal)
        {
            ["dd"] = "{" + prefix + "_DD}",
            ["d"] = "{" + prefix + "_D}",
            ["MM"] = "{" + prefix + "_MM}",
            ["M"] = "{" + prefix + "_M}",
            ["yyyy"] = "{" + prefix + "_YYYY}",
            ["yy"] = "{" + prefix + "_YY}",
            ["HH"] = "{" + prefix + "_HH}",
            ["h"] = "{" + prefix + "_HH}",
            ["mm"] = "{" + prefix + "_MI}",
            ["ss"] = "{" + prefix + "_SS}",
        };
    }
}
