/*
 * Loads a validation resource directory into a catalog that does not change after loading. It
 * reads KoSIT scenarios from the xrechnung scenarios file, reads an optional versions JSON file,
 * and builds three fixed ZUGFeRD profile entries whose schema and Schematron paths follow a naming
 * convention. After Load, callers use it to pick a fallback scenario by document kind and
 * customization, to look up profiles and packages without regard to case, and to resolve display
 * names. The localization helpers return English text only when the active culture's two-letter
 * language is "en" and English text exists; otherwise they return the German text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using MelroLia;

namespace MelroLia
{
    /// <summary>
    /// Instances come only from Load, because the constructor is private.
    /// </summary>
    public sealed class ValidationCatalog
    {
        public const string XRechnungFolder = "xrechnung";
        public const string ZugferdFolder = "zugferd";
        public const string VersionsFileName = "versions.json";
        public const string ScenariosFileName = "scenarios.xml";

        private readonly string _Directory;
        private readonly IReadOnlyList<KositScenario> _Scenarios;
        private readonly ValidationVersionsFile _Versions;
        private readonly IReadOnlyList<ZugferdProfileRules> _ZugferdProfiles;

        private ValidationCatalog(string directory, List<KositScenario> scenarios, ValidationVersionsFile versions, List<ZugferdProfileRules> zugferdProfiles)
        {
            _Directory = directory;
            _Scenarios = scenarios;
            _Versions = versions;
            _ZugferdProfiles = zugferdProfiles;
        }

        public string Directory => _Directory;
        public IReadOnlyList<KositScenario> Scenarios => _Scenarios;
        public ValidationVersionsFile Versions => _Versions;
        public IReadOnlyList<ZugferdProfileRules> ZugferdProfiles => _ZugferdProfiles;

        public static string GetScenariosPath(string validationDirectory)
        {
            return Path.Combine(validationDirectory, XRechnungFolder, ScenariosFileName);
        }

        public static ValidationCatalog Load(string validationDirectory)
        {
            var scenarios = KositScenarioCatalog.Load(GetScenariosPath(validationDirectory));

            var versions = new ValidationVersionsFile();
            var versionsPath = Path.Combine(validationDirectory, VersionsFileName);
            // If the file is missing, or the JSON deserializes to null, the default empty versions
            // object is kept.
            if (File.Exists(versionsPath)) versions = JsonConvert.DeserializeObject<ValidationVersionsFile>(File.ReadAllText(versionsPath)) ?? versions;
            // Both maps are rebuilt with case-insensitive keys, and null maps become empty ones,
            // so GetResourceDisplayName can look up file names regardless of case.
            versions.Resources = new Dictionary<string, string>(versions.Resources ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            versions.ResourcesEn = new Dictionary<string, string>(versions.ResourcesEn ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);

            var zugferdDir = Path.Combine(validationDirectory, ZugferdFolder);
            var zugferdProfiles = new List<ZugferdProfileRules>();
            foreach (var entry in new[]{
                (Profile:"EXTENDED", Display:"ZUGFeRD EXTENDED", Folder:"EXTENDED", Name:"EXTENDED"),
                (Profile:"EN16931",  Display:"ZUGFeRD EN 16931",  Folder:"EN16931",  Name:"EN16931"),
                (Profile:"BASIC",    Display:"ZUGFeRD BASIC",     Folder:"BASIC",    Name:"BASIC")
            })
            {
                // For example, Name "EN16931" gives "ZUGFeRD_EN16931.xsd" under xsd/EN16931.
                // Spaces are stripped only for the schema file name, and none of the listed names
                // contain spaces.
                var schemaFileName = "ZUGFeRD_" + entry.Name.Replace(" ", string.Empty) + ".xsd";
                zugferdProfiles.Add(new ZugferdProfileRules{
                    Profile = entry.Profile,
                    DisplayName = entry.Display,
                    SchemaPath = Path.Combine(zugferdDir, "xsd", entry.Folder, schemaFileName),
                    SchematronPath = Path.Combine(zugferdDir, "xslt", "ZUGFeRD_" + entry.Name + "_Schematron.xsl")
                });
            }

            return new ValidationCatalog(validationDirectory, scenarios, versions, zugferdProfiles);
        }

        public ZugferdProfileRules GetZugferdProfile(string profile)
        {
            // Returns null when the profile matches none of EXTENDED, EN16931 or BASIC.
            return ZugferdProfiles.FirstOrDefault(rules => string.Equals(rules.Profile, profile, StringComparison.OrdinalIgnoreCase));
        }

        public KositScenario FindFallbackScenario(KositDocumentKind kind, string customization)
        {
            // A null customization is treated as empty, which selects the Generic variant.
            var lower = (customization ?? string.Empty).ToLowerInvariant();
            var candidates = Scenarios.Where(scenario => scenario.Kind == kind).ToList();
            // "reversecharge" is tested before "smallseller", so a customization containing
            // "xrechnung" together with both words selects ReverseCharge.
            var selectedVariant = lower.Contains("xrechnung")
                ? (lower.Contains("reversecharge") ? KositScenarioVariant.ReverseCharge :
                    lower.Contains("smallseller") ? KositScenarioVariant.SmallSeller :
                    KositScenarioVariant.Standard)
                : KositScenarioVariant.Generic;

            var exact = candidates.FirstOrDefault(scenario => scenario.Variant == selectedVariant);
            // Scenarios are tried in this order: the exact variant, then Generic, then Standard,
            // then the first scenario of the kind. The result is null only when no scenario has
            // that kind.
            return exact ??
                candidates.FirstOrDefault(scenario => scenario.Variant == KositScenarioVariant.Generic) ??
                candidates.FirstOrDefault(scenario => scenario.Variant == KositScenarioVariant.Standard) ??
                candidates.FirstOrDefault();
        }

        /// <summary>
        /// SharedGlobalStrings.CurrentCulture is preferred, and CurrentUICulture is used when it
        /// returns null. The value is evaluated on every access, so a culture change takes effect
        /// immediately.
        /// </summary>
        public static bool UseEnglish => (SharedGlobalStrings.CurrentCulture() ?? CultureInfo.CurrentUICulture)?.TwoLetterISOLanguageName?.Equals("en", StringComparison.OrdinalIgnoreCase) == true;

        internal static string LocalizedValue(string germanText, string englishText)
        {
            if (UseEnglish && !string.IsNullOrWhiteSpace(englishText)) return englishText;
            return germanText ?? string.Empty;
        }

        internal static List<string> LocalizedValue(List<string> germanTexts, List<string> englishTexts)
        {
            // The English list is used only when it is non-empty. A null German list yields a new
            // empty list.
            return UseEnglish && englishTexts != null && englishTexts.Count > 0 ? englishTexts : (germanTexts ?? new List<string>());
        }

        public string GetResourceDisplayName(string path)
        {
            // Only the file name part is used as the key, so a different directory does not change
            // the result. If no non-blank entry is found, the bare file name is returned.
            var fileName = Path.GetFileName(path ?? string.Empty);
            if (UseEnglish && Versions.ResourcesEn?.TryGetValue(fileName, out var englishName) == true && !string.IsNullOrWhiteSpace(englishName)) return englishName;
            return Versions.Resources?.TryGetValue(fileName, out var name) == true && !string.IsNullOrWhiteSpace(name) ? name : fileName;
        }

        public ValidationPackageInfo GetPackage(string key)
        {
            // Returns null when Packages is null or no key matches, ignoring case.
            return Versions.Packages?.FirstOrDefault(package => string.Equals(package.Key, key, StringComparison.OrdinalIgnoreCase));
        }

        public string GetPackageVersion(string key)
        {
            var package = GetPackage(key);
            // An unknown key is returned unchanged. Trim removes the joining space when
            // DisplayName or DisplayVersion is empty.
            return package == null ? key : (package.DisplayName + " " + package.DisplayVersion).Trim();
        }
    }
}
