using System.Globalization;

namespace MelroLia;

/// <summary>
/// Texts of the scheduled report (by section and key), German or English after the UI culture.
/// </summary>
public static class ReportTexts
{
    private static readonly Dictionary<string, (string German, string English)> Texts = new()
    {
        ["scheduler.hdrReport"] = ("Verarbeitungsbericht", "Processing report"),
    };

    public static string Translate(string section, string key)
    {
        if (!Texts.TryGetValue(section + "." + key, out var text)) return key;
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? text.German : text.English;
    }
}
