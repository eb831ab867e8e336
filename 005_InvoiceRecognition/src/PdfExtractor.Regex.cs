/*
 * Supplies PdfExtractor with a source-generated regex that matches text whose first character is a
 * lowercase ASCII letter.
 */
using System.Text.RegularExpressions;

public partial class PdfExtractor
{
    /// <summary>
    /// Only the first character is tested, so uppercase letters, digits and empty strings don't
    /// match.
    /// </summary>
    [GeneratedRegex("^[a-z]")]
    private static partial Regex NumericPrefixRegex();
}
