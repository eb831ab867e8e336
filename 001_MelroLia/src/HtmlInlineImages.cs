/*
 * Scans HTML with a pattern from the string table and treats capture group 1 of each match as a
 * candidate image path. Blank candidates and those starting with any of four excluded prefixes are
 * dropped. Only paths of existing files are kept, each once, in the order they first appear.
 */
using System.Text.RegularExpressions;
using StringTable = AXP_WPF.dje_zDLNQ8WPW5KGTSF7XU3D4OEPKN1P8HPPQ4_esj;
namespace MelroLia;

/// <summary>
/// Ermittelt die lokal vorhandenen Bilddateien, die in einem HTML-Text referenziert werden.
/// </summary>
public static class HtmlInlineImages
{
    private static readonly Regex ImageSourcePattern = new(
        StringTable.dje_zUDCQ73NU_ejd(1760338378),
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static List<string> GetLocalImagePaths(string html)
    {
        if (string.IsNullOrEmpty(html))
            return new List<string>();

        var seen = new List<string>();
        foreach (Match m in ImageSourcePattern.Matches(html))
        {
            // Group 1 holds the path text, and a capture that is empty or whitespace is skipped.
            var path = m.Groups[1].Value;
            if (string.IsNullOrWhiteSpace(path))
                continue;
            if (path.StartsWith(StringTable.dje_zUDCQ73NU_ejd(1760338416), StringComparison.OrdinalIgnoreCase))
                continue;
            if (path.StartsWith(StringTable.dje_zUDCQ73NU_ejd(1760338428), StringComparison.OrdinalIgnoreCase))
                continue;
            if (path.StartsWith(StringTable.dje_zUDCQ73NU_ejd(1760342132), StringComparison.OrdinalIgnoreCase))
                continue;
            if (path.StartsWith(StringTable.dje_zUDCQ73NU_ejd(1760337929), StringComparison.OrdinalIgnoreCase))
                continue;
            try
            {
                // The duplicate check is a case-sensitive list lookup, so paths differing only in
                // case are both kept; any exception simply drops that path.
                if (File.Exists(path) && !seen.Contains(path))
                    seen.Add(path);
            }
            catch
            {
                // Pfadfehler ignorieren
            }
        }

        return seen;
    }

}
