/*
 * Masks sensitive text in a log line with five compiled regex replacements run in a fixed order,
 * each working on the previous pass's output.
 */
using System;
using System.Text.RegularExpressions;

namespace MelroLia
{
    public static class LogRedactor
    {
        private static readonly Regex EmailRegex = new Regex(@"[\w\.\-\+%]+@[\w\-]+(\.[\w\-]+)+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex UuidRegex = new Regex(@"\b[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}\b", RegexOptions.Compiled);
        /// <summary>
        /// None of this pattern's alternatives can match a colon.
        /// </summary>
        private static readonly Regex TokenRegex = new Regex(@"\b(Bearer\s+)?[A-Za-z0-9_\-]+\.[A-Za-z0-9_\-]+\.[A-Za-z0-9_\-]+\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex SecretRegex = new Regex(@"(?i)(password|secret|key|token)(\s*[:=]\s*)[^\s,;\""']+", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex ConnectionStringRegex = new Regex(@"(?i)(Password|Pwd)\s*=\s*([^;]+)", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static string Redact(string input)
        {
            // Null and empty input come back unchanged.
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            string s = EmailRegex.Replace(input, m => m.Groups[1].Value + "=***");
            s = UuidRegex.Replace(s, "xxxx-xxxx");
            s = TokenRegex.Replace(s, m =>
            {
                // Matches never contain a colon, so colon is -1, Substring(0, 0) is empty and
                // every match becomes "***".
                int colon = m.Value.IndexOf(':');
                return m.Value.Substring(0, colon + 1) + "***";
            });
            // The captured separator is dropped, so "token: abc" becomes "token=***".
            s = SecretRegex.Replace(s, m => m.Groups[1].Value + "=***");
            s = ConnectionStringRegex.Replace(s, m => m.Groups[1].Value + "=***");
            return s;
        }
    }
}
