using System.Collections.Generic;

namespace AXP_WPF
{
    /// <summary>
    /// String table of the obfuscated build used by HtmlInlineImages and GraphErrorClassifier (alias StringTable).
    /// The original table was not in the repository; the patterns are written anew from the code that uses them.
    /// </summary>
    public static class dje_zDLNQ8WPW5KGTSF7XU3D4OEPKN1P8HPPQ4_esj
    {
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            // HtmlInlineImages: src of <img> tags; references that are no local files
            [1760338378] = "<img\\b[^>]*?\\bsrc\\s*=\\s*[\"']([^\"']+)[\"']",
            [1760338416] = "cid:",
            [1760338428] = "data:",
            [1760342132] = "http://",
            [1760337929] = "https://",

            // GraphErrorClassifier: Microsoft Graph / Exchange Online answers that mean a server-side fault
            [1760338284] = "\\b(50[0-4]|InternalServerError|BadGateway|ServiceUnavailable|GatewayTimeout|ErrorInternalServerError|ErrorInternalServerTransientError|ErrorServerBusy|ErrorMailboxStoreUnavailable)\\b",
        };

        /// <summary>The text with the given number (empty for an unknown number).</summary>
        public static string dje_zUDCQ73NU_ejd(int id)
        {
            return Texts.TryGetValue(id, out string text) ? text : string.Empty;
        }
    }
}
