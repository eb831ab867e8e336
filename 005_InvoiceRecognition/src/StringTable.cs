/// <summary>
/// Stand-in for the texts of the recognition (labels, patterns, unit names, notes and record texts) that the code asks
/// by number. The build's hidden texts are not in the repository and are not decoded: every id gives the same fixed
/// placeholder (a plain word, so that it is also a valid regex, format and file name).
/// </summary>
internal static class StringTable
{
    public static string Decode(int id) => "hidden_text";
}
