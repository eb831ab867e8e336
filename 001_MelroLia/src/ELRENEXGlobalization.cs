namespace MelroLia
{
    /// <summary>
    /// Stand-in for the resource keys of the obfuscated build, asked for by number (SharedGlobalStrings.2.Designer.cs).
    /// The build's hidden keys are not in the repository and are not decoded: every id gives the same fixed placeholder.
    /// </summary>
    public static class ELRENEXGlobalization
    {
        public static string GetKey(int id) => dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.Placeholder;
    }
}
