using System;
using System.Globalization;
using System.Resources;

namespace AutomaticZugferdGenerator.Localization
{
    /// <summary>
    /// The texts of the user interface: a German table (UIStrings.resx) and an
    /// English one (UIStrings.en.resx); <see cref="Culture"/> picks the table.
    /// </summary>
    public static class UIStrings
    {
        // keys differ in case only where they mean the same text (Common.Ok, common.ok)
        private static readonly ResourceManager Resources =
            new("AutomaticZugferdGenerator.Localization.UIStrings", typeof(UIStrings).Assembly) { IgnoreCase = true };

        /// <summary>Language of the texts; set by LocalizationService.SetLanguage.</summary>
        public static CultureInfo Culture { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>The text of a key; the key itself when no table holds it.</summary>
        public static string Get(string key)
        {
            if (string.IsNullOrEmpty(key))
                return string.Empty;
            return Resources.GetString(key, Culture) ?? key;
        }

        /// <summary>The text of a key with its {0}… placeholders filled in.</summary>
        public static string Format(string key, params object?[] args)
        {
            var text = Get(key);
            try
            {
                return string.Format(Culture, text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
