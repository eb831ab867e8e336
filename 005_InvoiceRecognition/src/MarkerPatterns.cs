using System.Text.RegularExpressions;

/// <summary>
/// Recognises list markers such as "1.", "(2)", "a)" or a single bullet character.
/// </summary>
internal static partial class MarkerPatterns
{
    [GeneratedRegex("^\\(?\\d{1,3}[.)]$")]
    internal static partial Regex NumberedMarkerRegex();

    [GeneratedRegex("^\\(?[a-zA-Z][.)]$")]
    internal static partial Regex LetteredMarkerRegex();

    internal static bool IsListMarker(string text)
    {
        if (text.Length == 1 && StringTable.Decode(-430486880).Contains(text[0]))
        {
            return true;
        }

        return NumberedMarkerRegex().IsMatch(text) || LetteredMarkerRegex().IsMatch(text);
    }

    /// <summary>A word that reads as an amount (1.234,56), which a list marker never is.</summary>
    internal static bool IsAmount(string text) => InvoiceRecognition.PageText.ParseAmount(text).HasValue;
}
