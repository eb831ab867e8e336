using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// Resource keys of the obfuscated build, asked for by number (SharedGlobalStrings.2.Designer.cs).
    /// The original table was not in the repository; the keys are written anew for the members callers use.
    /// </summary>
    public static class ELRENEXGlobalization
    {
        private static readonly Dictionary<int, string> Keys = new Dictionary<int, string>
        {
            [1760323660] = "FileDoesNotExist",
        };

        /// <summary>The resource key with the given number (empty for an unknown number).</summary>
        public static string GetKey(int id)
        {
            return Keys.TryGetValue(id, out string key) ? key : string.Empty;
        }
    }
}
