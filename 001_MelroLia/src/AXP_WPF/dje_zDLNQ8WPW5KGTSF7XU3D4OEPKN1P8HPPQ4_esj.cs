namespace AXP_WPF
{
    /// <summary>
    /// Stand-in for the string table of the obfuscated build that the mail helpers (HtmlInlineImages,
    /// GraphErrorClassifier) ask by number. The build's hidden texts are not in the repository and are not decoded:
    /// every id gives the same fixed placeholder.
    /// </summary>
    public static class dje_zDLNQ8WPW5KGTSF7XU3D4OEPKN1P8HPPQ4_esj
    {
        public static string dje_zUDCQ73NU_ejd(int id) => "hidden_text";
    }
}
