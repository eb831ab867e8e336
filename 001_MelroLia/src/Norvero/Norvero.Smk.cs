namespace Norvero
{
    /// <summary>
    /// Stand-in for the string decoder of the obfuscated build (UpdateManager, V1AppDataMigrator). The build's hidden
    /// texts are not in the repository and are not decoded: every scrambled literal gives the same fixed placeholder.
    /// </summary>
    public static class Smk
    {
        public static string Senf(string scrambled) => "hidden_text";
    }
}
