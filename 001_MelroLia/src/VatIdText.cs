/*
 * Static helpers clean VAT ID text. Normalize removes every code point from a fixed set and leaves
 * ordinary spaces in place. NormalizeFilterValue removes all whitespace. Both return an empty
 * string for null or empty input.
 */
using System.Text.RegularExpressions;

namespace MelroLia
{
    public static class VatIdText
    {
        private static readonly Regex InvisibleCharsRegex = new Regex(@"[\u00AD\u034F\u061C\u115F\u1160\u17B4\u17B5\u180E\u2000-\u200F\u202A-\u202E\u2060-\u206F\u3000\u3164\uFEFF\uFFA0]", RegexOptions.Compiled);
        /// <summary>
        /// \s matches any Unicode whitespace, so spaces, tabs and line breaks all go: "DE 123 456"
        /// becomes "DE123456".
        /// </summary>
        private static readonly Regex FilterTextRegex = new Regex(@"\s", RegexOptions.Compiled);

        public static string Normalize(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return InvisibleCharsRegex.Replace(value, string.Empty);
        }

        public static string NormalizeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return FilterTextRegex.Replace(value, string.Empty);
        }
    }
}
