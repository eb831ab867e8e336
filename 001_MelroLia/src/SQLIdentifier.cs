using System.Globalization;
using System.Text.RegularExpressions;

namespace MelroLia;

/// <summary>
/// Identifier safety for the SQL Server parameterized row writer.
/// Table names may be let through (validated + escaped + bracketed); column
/// names must never be let through — they are bound as named parameters.
/// </summary>
public static class SQLIdentifier
{
    /// <summary>
    /// Allowed shape for a table name: optional schema, no dots inside segments,
    /// only letters/digits/underscore (incl. Unicode letters), length-bounded.
    /// </summary>
    private static readonly Regex _tablePattern = new Regex(
        @"^[\p{L}_][\p{L}\p{Nd}_]{0,127}(\.[\p{L}_][\p{L}\p{Nd}_]{0,127})?$",
        RegexOptions.Compiled);

    /// <summary>
    /// Surrounding whitespace is accepted because only the trimmed name is matched.
    /// </summary>
    public static bool IsValidTableName(string? name)
    {
        return !string.IsNullOrWhiteSpace(name) && _tablePattern.IsMatch(name.Trim());
    }

    /// <summary>
    /// Escapes the inner content of a bracketed identifier (doubles ']'), so it
    /// is safe to drop inside [ ] delimiters.
    /// </summary>
    public static string Escape(string? identifier)
    {
        // Null yields an empty string; "a]b" becomes "a]]b".
        return identifier?.Replace("]", "]]") ?? string.Empty;
    }

    public static System.Collections.Generic.List<string> CreateOrdinalParameterNames(int count, string prefix = "p")
    {
        var list = new System.Collections.Generic.List<string>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add("@" + prefix + i.ToString(CultureInfo.InvariantCulture));
        }
        return list;
    }
}
