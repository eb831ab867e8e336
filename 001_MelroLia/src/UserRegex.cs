using System.Text.RegularExpressions;

namespace MelroLia;

/// <summary>
/// Zentraler Regex-Wrapper mit globalem MatchTimeout (2s), um ReDoS via
/// User-Config (PDF-Source-Regex, Header-Filter, Attachment-Filter,
/// Template-/Tag-/Import-Patterns) zu verhindern. Alle Konstruktionen
/// von User-Patterns sollten ueber diese Klasse laufen - statische,
/// nicht-interpolierte Literale duerfen weiterhin plain `new Regex(...)` nutzen.
/// </summary>
public static class UserRegex
{
    /// <summary>Maximale Dauer fuer ein einzelnes Regex-Match. Default 2s.</summary>
    public static TimeSpan MatchTimeout { get; set; } = TimeSpan.FromSeconds(2);

    /// <summary>Erzeugt eine Regex mit MatchTimeout gesetzt.</summary>
    public static Regex Create(string pattern, RegexOptions options = RegexOptions.None) =>
        new(pattern, options, MatchTimeout);

    /// <summary>Static Regex.IsMatch mit MatchTimeout.</summary>
    public static bool IsMatch(string input, string pattern, RegexOptions options = RegexOptions.None) =>
        Regex.IsMatch(input ?? string.Empty, pattern, options, MatchTimeout);

    /// <summary>Static Regex.Match mit MatchTimeout.</summary>
    public static Match Match(string input, string pattern, RegexOptions options = RegexOptions.None) =>
        Regex.Match(input ?? string.Empty, pattern, options, MatchTimeout);
}
