/*
 * Turns arbitrary text into SEPA basic characters, with no shared state between calls. CleanText
 * handles free text such as names and remittance lines, and CleanReference handles the stricter
 * end-to-end reference. Both normalize to composed form and pass each character through
 * AppendCharacter. AppendCharacter tries, in order: keep, German-special handling, whitespace,
 * explicit mapping, surrogate, then compatibility decomposition. The callers then collapse spaces
 * and cut to a maximum length.
 */
using System;
using System.Text;

namespace MelroLia
{
    /// <summary>
    /// Character cleanup for SEPA fields. Element content must contain only
    /// SEPA basic characters, and special characters are not permitted
    /// (Bankenverband, 2019).
    /// </summary>
    public static class SepaText
    {
        /// <summary>
        /// Required placeholder when no reference is present;
        /// max. 35 characters.
        /// </summary>
        public const string NotProvided = "NOTPROVIDED";

        /// <summary>
        /// Limits are counted in characters of the cleaned result, because truncation happens after
        /// all replacements.
        /// </summary>
        public const int MaxNameLength = 70;
        public const int MaxRemittanceLength = 140;
        public const int MaxReferenceLength = 35;

        /// <summary>
        /// A SEPA basic character: <c>a-z A-Z 0-9 / - ? : ( ) . , ' + space</c>.
        /// </summary>
        public static bool IsBasicCharacter(char c)
        {
            // Only ASCII ranges qualify, so letters like 'é' are not basic and fall through to
            // mapping or decomposition.
            return (c >= 'a' && c <= 'z')
                   || (c >= 'A' && c <= 'Z')
                   || (c >= '0' && c <= '9')
                   || c == ' ' || c == '/' || c == '-' || c == '?' || c == ':'
                   || c == '(' || c == ')' || c == '.' || c == ',' || c == '\'' || c == '+';
        }

        /// <summary>
        /// German special characters handled specially: replaceable by an
        /// approximation, or kept as they are.
        /// </summary>
        public static bool IsGermanSpecialCharacter(char c)
        {
            // When replacement is requested, '*', '$' and '%' hit the default arm and become a
            // space; for example, "Müller & Co" becomes "Mueller und Co".
            return c == 'Ä' || c == 'Ö' || c == 'Ü' || c == 'ä' || c == 'ö' || c == 'ü' || c == 'ß'
                   || c == '&' || c == '*' || c == '$' || c == '%';
        }

        /// <summary>
        /// Cleans free text: maps special characters to SEPA basic characters
        /// and collapses whitespace; German umlauts can optionally be
        /// replaced with ae/oe/ue.
        /// </summary>
        public static string CleanText(string? value, int maxLength, bool replaceGermanSpecials)
        {
            // Null or empty input yields an empty string, not the NOTPROVIDED placeholder.
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            // Combine precomposed accented characters before mapping fallback
            // sequences so composed and decomposed input behave the same.
            var normalized = value.Normalize(NormalizationForm.FormC);
            var builder = new StringBuilder(normalized.Length);
            foreach (char c in normalized)
            {
                AppendCharacter(builder, c, replaceGermanSpecials);
            }

            // Collapsing runs before truncation, so the limit applies to the collapsed text.
            // Truncate's trim can make the result shorter than maxLength.
            return Truncate(CollapseWhitespace(builder.ToString()), maxLength);
        }

        /// <summary>
        /// Cleans the end-to-end reference: characters that are not SEPA basic
        /// characters become hyphens, umlauts are expanded, and a reference
        /// without any valid characters falls back to <c>NOTPROVIDED</c>.
        /// </summary>
        public static string CleanReference(string? value, int maxLength = MaxReferenceLength)
        {
            // Whitespace-only input gets the placeholder at once.
            if (string.IsNullOrWhiteSpace(value))
            {
                return NotProvided;
            }

            var normalized = value.Normalize(NormalizationForm.FormC);
            var builder = new StringBuilder(normalized.Length);
            foreach (char c in normalized)
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c))
                {
                    builder.Append(' ');
                    continue;
                }

                // A separate builder per character lets the output of that one character be
                // inspected on its own.
                var converted = new StringBuilder();
                AppendCharacter(converted, c, true);
                var preserved = converted.ToString();

                // A character without any replacement becomes a hyphen.
                if (preserved.Trim().Length == 0)
                {
                    builder.Append('-');
                    continue;
                }

                foreach (var preservedCharacter in preserved)
                {
                    // Each produced character is rechecked, so anything that is not basic still
                    // ends up as a hyphen.
                    builder.Append(IsBasicCharacter(preservedCharacter) ? preservedCharacter : '-');
                }
            }

            var cleaned = CollapseWhitespace(builder.ToString());
            // Replace works in one non-overlapping pass, so the loop is needed: "---" becomes "--"
            // on the first pass and "-" on the second.
            while (cleaned.Contains("--", StringComparison.Ordinal) || cleaned.Contains("//", StringComparison.Ordinal))
            {
                cleaned = cleaned.Replace("--", "-", StringComparison.Ordinal).Replace("//", "/", StringComparison.Ordinal);
            }

            // Only slashes and spaces are trimmed from the ends; leading or trailing hyphens stay.
            cleaned = cleaned.Trim('/', ' ');
            if (cleaned.Length > maxLength)
            {
                // The trim is repeated after cutting so a cut cannot leave a trailing slash or
                // space.
                cleaned = cleaned[..maxLength].TrimEnd('/', ' ');
            }

            // Input that cleans down to nothing, such as "///", also falls back to the
            // placeholder.
            return cleaned.Length == 0 ? NotProvided : cleaned;
        }

        /// <summary>
        /// The order of checks decides the output. German specials are handled before the general
        /// mapping, so 'ä' becomes "ae" or stays, and is never decomposed to 'a'.
        /// </summary>
        private static void AppendCharacter(StringBuilder builder, char c, bool replaceGermanSpecials)
        {
            if (IsBasicCharacter(c))
            {
                builder.Append(c);
                return;
            }

            if (IsGermanSpecialCharacter(c))
            {
                if (!replaceGermanSpecials)
                {
                    builder.Append(c);
                    return;
                }

                builder.Append(c switch
                {
                    'Ä' => "Ae",
                    'Ö' => "Oe",
                    'Ü' => "Ue",
                    'ä' => "ae",
                    'ö' => "oe",
                    'ü' => "ue",
                    'ß' => "ss",
                    '&' => "und",
                    _ => " "
                });
                return;
            }

            if (char.IsWhiteSpace(c) || char.IsControl(c))
            {
                builder.Append(' ');
                return;
            }

            // Explicit mapping runs before decomposition because letters like 'ø' or 'ł' have no
            // decomposition into a basic base letter.
            if (MapCharacter(c) is { } directMapping)
            {
                builder.Append(directMapping);
                return;
            }

            // Each half of a surrogate pair, such as an emoji, becomes its own space;
            // CollapseWhitespace later merges them.
            if (char.IsSurrogate(c))
            {
                builder.Append(' ');
                return;
            }

            // Compatibility decomposition splits 'é' into 'e' plus a combining accent; the accent
            // is skipped as a non-spacing mark, leaving 'e'.
            var decomposed = c.ToString().Normalize(NormalizationForm.FormKD);
            var appended = false;
            foreach (var item in decomposed)
            {
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(item) == System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    continue;
                }

                if (IsBasicCharacter(item))
                {
                    builder.Append(item);
                    appended = true;
                    continue;
                }

                if (MapCharacter(item) is { } mapped)
                {
                    builder.Append(mapped);
                    appended = true;
                }
            }

            // If no part was usable, a space keeps neighbouring words apart.
            if (!appended)
            {
                builder.Append(' ');
            }
        }

        /// <summary>
        /// Returns null when there is no mapping. Every replacement consists only of basic
        /// characters, and '!' maps to a space.
        /// </summary>
        private static string? MapCharacter(char c)
        {
            return c switch
            {
                'Ø' => "O",
                'ø' => "o",
                'Æ' => "Ae", 'æ' => "ae",
                'Œ' => "Oe", 'œ' => "oe",
                'Ł' => "L", 'ł' => "l",
                'Đ' or 'Ð' => "D", 'đ' or 'ð' => "d",
                'Þ' => "Th", 'þ' => "th",
                'ı' => "i",
                'Ħ' => "H", 'ħ' => "h",
                '‘' or '’' or '‚' or '‛' or '“' or '”' or '„' or '‟'
                    or '«' or '‹' or '»' or '›' or '"' or '`' or '´' => "'",
                '‐' or '‑' or '‒' or '–' or '—' or '−' or '=' or '_' or '~' => "-",
                '…' => "...",
                '€' => "EUR",
                '@' => "(at)",
                ';' => ",",
                '!' => " ",
                '[' or '{' or '<' => "(",
                ']' or '}' or '>' => ")",
                '|' or '\\' or '⁄' => "/",
                _ => null
            };
        }

        /// <summary>
        /// Only ' ' is merged, which is enough because earlier steps turn every whitespace and
        /// control character into ' '.
        /// </summary>
        private static string CollapseWhitespace(string value)
        {
            var builder = new StringBuilder(value.Length);
            var lastWasSpace = false;
            foreach (var c in value)
            {
                if (c == ' ')
                {
                    if (!lastWasSpace)
                    {
                        builder.Append(' ');
                    }

                    lastWasSpace = true;
                    continue;
                }

                builder.Append(c);
                lastWasSpace = false;
            }

            return builder.ToString().Trim();
        }

        /// <summary>
        /// For example, "Hello World" with maxLength 6 is cut to "Hello " and trimmed to "Hello".
        /// </summary>
        private static string Truncate(string value, int maxLength)
        {
            return value.Length <= maxLength ? value : value[..maxLength].TrimEnd();
        }
    }
}
