using System.Globalization;
using System.Threading;

namespace AutomaticZugferdGenerator.Services
{
    /// <summary>
    /// Language switching at runtime: sets the UI culture of the current
    /// thread, of new threads and of the resource strings.
    /// </summary>
    public class LocalizationService
    {
        public string CurrentLanguage { get; private set; } = string.Empty;

        public LocalizationService()
        {
        }

        /// <summary>Supported languages: ISO code and display name.</summary>
        public static readonly (string IsoCode, string Name)[] SupportedLanguages =
        {
            (PrisaRel.LanguageCodes.German, "German"),
            (PrisaRel.LanguageCodes.English, "English")
        };

        /// <summary>Sets the UI culture.</summary>
        public void SetLanguage(string isoCode)
        {
            // Null or empty falls back to the system language, and that resolved code becomes
            // CurrentLanguage.
            if (string.IsNullOrEmpty(isoCode))
                isoCode = PrisaRel.AppOptions.GetSystemLanguage();

            // An unknown code throws here before any culture has been changed.
            var culture = new CultureInfo(isoCode);
            Thread.CurrentThread.CurrentUICulture = culture;
            // Without this, threads started later would keep the old UI culture.
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Localization.UIStrings.Culture = culture;
            CurrentLanguage = isoCode;
        }
    }
}
