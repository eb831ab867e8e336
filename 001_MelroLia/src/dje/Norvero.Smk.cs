using System.Collections.Generic;

namespace Norvero
{
    /// <summary>
    /// String decoder of the obfuscated build (UpdateManager, V1AppDataMigrator): it turned a scrambled literal into
    /// its text. The scheme was not in the repository; the texts are written anew from the code that uses them.
    /// </summary>
    public static class Smk
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            // download page of the program update
            ["sxA8xM4dCFxoQU`vQAݝ̢ͱунכңককܪ۩ܨ޳աݝۡ"] = "https://www.automatic-zugferd.com/download",
            // update list (CSV: program name;version per line)
            ["sxA8xM4dCFxoQU`vQӏъӷҲכңঠঝতফѣकशԫझठࡠ"] = "https://www.automatic-zugferd.com/versions.csv",
            // profile file of version 1
            ["%ppDʶՊۢژعþݾԿࠨ"] = "Profiles.json",
        };

        /// <summary>The text behind a scrambled literal (empty for an unknown one).</summary>
        public static string Senf(string scrambled)
        {
            return Texts.TryGetValue(scrambled ?? string.Empty, out string text) ? text : string.Empty;
        }
    }
}
