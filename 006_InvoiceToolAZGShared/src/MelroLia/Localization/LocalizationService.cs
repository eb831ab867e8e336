namespace MelroLia.Localization;

/// <summary>Numbered texts of the log report (<see cref="PrisaRel.LogReportLabels"/>).</summary>
/// <remarks>Stand-in: the build's hidden texts are not in the repository and are not decoded; every id gives the same
/// fixed placeholder (a plain word, so that it is also a valid worksheet name).</remarks>
public static class LocalizationService
{
    public static string Text(int id) => "hidden_text";
}
