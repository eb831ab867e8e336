namespace MelroLia
{
    /// <summary>
    /// Stand-in for the string table of the obfuscated build, which the code asks by number. The build's hidden texts
    /// are not in the repository and are not decoded: every id gives the same fixed placeholder.
    /// </summary>
    public static class dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd
    {
        /// <summary>The placeholder: a plain word, so that it is also a valid file name, XML name, regex and key.</summary>
        internal const string Placeholder = "hidden_text";

        public static string dje_zUDCQ73NU_ejd(int id) => Placeholder;
    }
}
