using System.Text.RegularExpressions;

using System.Linq;
namespace InvoiceRecognition;

/// <summary>
/// Whether the document's monetary amounts stand in a currency other than EUR.
///
/// A document counts as foreign when its text carries foreign currency codes at least as
/// often as euro marks.
/// </summary>
public static class CurrencyCheck
{
    // A foreign currency code.
    private static readonly Regex CurrencyRegex = new(
        @"\b(USD|US-\$|US\$|CHF|GBP|JPY|CAD|AUD|PLN|CZK|SEK|NOK|DKK)(?:\b|(?<=\$))", RegexOptions.Compiled);

    // A euro mark.
    private static readonly Regex EuroRegex = new(@"(EUR|\u20AC)", RegexOptions.Compiled);

    /// <summary>
    /// The foreign currency of a document's text - null when the document is in EUR.
    /// </summary>
    public static string? FindForeignCurrency(PageText t)
        => FindForeignCurrency(t.Rows.Select(row => row.Text));

    /// <summary>
    /// The foreign currency of a set of text lines - null when the lines show none or when
    /// the euro marks outnumber the foreign codes.
    /// </summary>
    public static string? FindForeignCurrency(IEnumerable<string> lines)
    {
        int euroStatements = 0, marked = 0;
        string? foreign = null;
        foreach (var line in lines)
        {
            foreach (Match m in CurrencyRegex.Matches(line))
            {
                marked++;
                foreign ??= m.Value;
            }
            euroStatements += EuroRegex.Matches(line).Count;
        }
        return marked > 0 && marked >= euroStatements ? foreign : null;
    }
}
