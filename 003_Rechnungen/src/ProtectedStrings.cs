namespace InvoiceCore;

/// <summary>
/// Stand-in for the text table that the PDF/A conversion and the cash-discount parser ask by number. The build's hidden
/// texts are not in the repository and are not decoded: every id gives the same fixed placeholder.
/// </summary>
internal static class ProtectedStrings
{
    public static string Get(int id) => "hidden_text";
}
