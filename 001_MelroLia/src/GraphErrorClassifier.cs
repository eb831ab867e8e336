/*
 * Reports whether an error message matches a case-insensitive, culture-invariant pattern loaded
 * from the string table; a null or empty message never matches.
 */
using System.Text.RegularExpressions;
using StringTable = AXP_WPF.dje_zDLNQ8WPW5KGTSF7XU3D4OEPKN1P8HPPQ4_esj;
namespace MelroLia;

public static class GraphErrorClassifier
{
    private static readonly Regex MicrosoftServerErrorPattern =
        new(StringTable.dje_zUDCQ73NU_ejd(1760338284), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    public static bool IsMicrosoftServerError(string? message) =>
        !string.IsNullOrEmpty(message) && MicrosoftServerErrorPattern.IsMatch(message);
}
