using System.Collections.Generic;

namespace AXP_WPF
{
    /// <summary>
    /// String table of the obfuscated build for the mail helpers (HtmlInlineImages, GraphErrorClassifier): the code
    /// asks for its literals by number. The original table was not in the repository; the texts are written anew
    /// from the code that uses them.
    /// </summary>
    public static class dje_zDLNQ8WPW5KGTSF7XU3D4OEPKN1P8HPPQ4_esj
    {
        private static readonly Dictionary<int, string> Texts = new Dictionary<int, string>
        {
            // HtmlInlineImages: src of each <img> tag (group 1), and the sources that are not local files
            [1760338378] = "<img[^>]+?src\\s*=\\s*[\"']([^\"']+)[\"']",
            [1760338416] = "cid:",
            [1760338428] = "data:",
            [1760342132] = "http://",
            [1760337929] = "https://",

            // GraphErrorClassifier: answers of a Microsoft server that is down or overloaded (not a sign-in/setup fault)
            [1760338284] = "\\b(500|502|503|504)\\b|InternalServerError|BadGateway|ServiceUnavailable|GatewayTimeout|temporarily_unavailable|service_not_available",
        };

        public static string dje_zUDCQ73NU_ejd(int id) => Texts[id];
    }
}
