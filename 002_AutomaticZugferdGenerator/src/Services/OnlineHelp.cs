/*
 * Turns a screen's page type name, or a pair of guide slugs, into a help site URL and passes it to
 * AppData.OpenUrl. Two LangConfig instances hold the German and English URL parts and lookup
 * tables. Current picks one from AppData.GermanProductSite on every call, so changing the flag
 * affects the next link with nothing to rebuild. Chapter lookup tries an exact match, then a
 * prefix fallback, then the overview page, while guide links choose between the two slugs the
 * caller passes.
 */
using System.Collections.Generic;

namespace AutomaticZugferdGenerator.Services
{
    /// <summary>
    /// Single entry point for online help: every help button in the app
    /// opens the matching chapter or guide page of the German or English
    /// help site.
    ///
    /// AppData.GermanProductSite decides which language tree a link targets.
    ///
    /// Chapter URLs are looked up by page type name (SlugByPageType); pages
    /// without an entry fall back by prefix (FallbackSlugs), and unknown pages
    /// open the language's help overview. Guide URLs are built from
    /// GuidePagePrefix and the language's slug.
    /// </summary>
    public static class OnlineHelp
    {
        /// <summary>German slug of the guide to setting up the Windows service.</summary>
        public const string SetupServiceFile = "windows-dienst-einrichten";

        /// <summary>Per-language URL parameters.</summary>
        private sealed class LangConfig
        {
            /// <summary>
            /// The URL builders join these parts with "/" between base and page, and chapter URLs
            /// add the slug and a trailing "/"; both instances below set every field, so they never
            /// use the empty defaults.
            /// </summary>
            public string  BaseUrl            = "";
            public string  OverviewPage       = "";
            public string  ChapterSegment     = "";
            public string  GuidePagePrefix    = "";
            public string  GuidesOverviewPage = "";
            /// <summary>
            /// Keys are name prefixes tried in the dictionary's enumeration order with ordinal
            /// comparison, and the first match wins; with only "PPEn_" and "PPVn_" no name can
            /// match both, so that order does not change the result.
            /// </summary>
            public Dictionary<string, string> FallbackSlugs  = [];
            /// <summary>
            /// Exact, case-sensitive lookup by page type name, because the dictionary uses the
            /// default string comparer; it is tried before any prefix fallback.
            /// </summary>
            public Dictionary<string, string> SlugByPageType = [];
        }

        /// <summary>
        /// German tree. Several page types share one chapter: the kind, letter of confirmation and
        /// reminder selection pages all open the same slug. The PPAn_ key has no matching fallback
        /// prefix, so any other PPAn_ name ends on the overview page.
        /// </summary>
        private static readonly LangConfig cDeConfig = new()
        {
            BaseUrl            = "https://www.automatic-zugferd.com",
            OverviewPage       = "/hilfe",
            ChapterSegment     = "/hilfe-kapitel",
            GuidePagePrefix    = "anleitung-",
            GuidesOverviewPage = "/anleitungsuebersicht",
            FallbackSlugs = new Dictionary<string, string>
            {
                ["PPEn_"] = "preview-zugferd-create-invoice-1",
                ["PPVn_"] = "preview-invoice-editor-what-is-zugferd-invoice",
            },
            SlugByPageType = new Dictionary<string, string>
            {
                ["PPVn_ZugferdInvoiceDescriptionNone"]             = "preview-zugferd-invoice-description",
                ["PPVn_ZugferdInvoiceDescription_ForInvoicesToBeForwarded"] = "preview-zugferd-invoice-description",
                ["PPVn_ZugferdSelectScheme"]                       = "preview-donation-receipt",
                ["PPVn_SelectZugferdKind"]                         = "preview-free-text-notes-and-distribution-template",
                ["PPVn_SelectZugferdLetterOfConfirmation"]         = "preview-free-text-notes-and-distribution-template",
                ["PPVn_SelectZugferdReminder"]                     = "preview-free-text-notes-and-distribution-template",
                ["PPVn_InsertTextualValidity"]                     = "preview-textual-validity-and-delivery-date",
                ["PPVn_InvoiceText"]                               = "preview-invoice-text",
                ["PPAn_ReceiveCustomerAddressDataWithFieldMemory"] = "preview-checking-whether-the-address-data-has-been-recognized-correctly",
                ["PPEn_SelectedInvoiceFile"]                       = "preview-zugferd-create-invoice-2",
                ["PPEn_SelectedInvoiceFileList"]                   = "preview-zugferd-create-invoice-3",
                ["PPEn_SelectType"]                                = "preview-zugferd-create-invoice-6",
                ["PPEn_ReceiveCustomerAddressDataWithFieldMemory"] = "preview-zugferd-create-invoice-7",
                ["PPEn_IndicateTotalAmount"]                       = "preview-zugferd-create-invoice-15",
                ["PPEn_SelectCurrency"]                            = "preview-zugferd-create-invoice-17",
                ["PPEn_IndicateInvoiceReference"]                  = "preview-zugferd-create-invoice-7",
                ["PPEn_InspectTexts"]                              = "preview-zugferd-create-invoice-6",
            },
        };

        /// <summary>
        /// Same page type keys and fallback prefixes as the German tree, so a given name takes the
        /// same path (exact entry, fallback or overview) in both languages and only the slug text
        /// differs.
        /// </summary>
        private static readonly LangConfig cEnConfig = new()
        {
            BaseUrl            = "https://www.automatic-zugferd.com/en",
            OverviewPage       = "/help",
            ChapterSegment     = "/help-chapter",
            GuidePagePrefix    = "guide-",
            GuidesOverviewPage = "/guides-overview",
            FallbackSlugs = new Dictionary<string, string>
            {
                ["PPEn_"] = "preview-zugferd-create-invoice-step-1-zugferd-invoice-description-and-invoice-file-selection",
                ["PPVn_"] = "preview-zugferd-overview-for-entering-invoice-information-the-invoice-editor",
            },
            SlugByPageType = new Dictionary<string, string>
            {
                ["PPVn_ZugferdInvoiceDescriptionNone"]             = "preview-zugferd-invoice-description-overview-of-the-values-stored-in-the-zugferd-invoice",
                ["PPVn_ZugferdInvoiceDescription_ForInvoicesToBeForwarded"] = "preview-zugferd-invoice-description-overview-of-the-values-stored-in-the-zugferd-invoice",
                ["PPVn_ZugferdSelectScheme"]                       = "preview-donation-receipt-please-select-the-strategy-to-be-used-for-generating-the-zugferd-invoice-file-attachments",
                ["PPVn_SelectZugferdKind"]                         = "preview-was-moechten-sie-in-wo-speichern",
                ["PPVn_SelectZugferdLetterOfConfirmation"]         = "form-pre-registration-letter-of-confirmation-and-distribution-template",
                ["PPVn_SelectZugferdReminder"]                     = "preview-reminder-and-distribution-template",
                ["PPVn_InsertTextualValidity"]                     = "preview-textual-validity-and-delivery-date",
                ["PPVn_InvoiceText"]                               = "texts-attached-to-the-invoice",
                ["PPAn_ReceiveCustomerAddressDataWithFieldMemory"] = "preview-checking-if-the-address-information-has-been-captured-correctly",
                ["PPEn_SelectedInvoiceFile"]                       = "preview-zugferd-create-invoice-step-2-selecting-the-invoice-from-searching-or-using-rotation",
                ["PPEn_SelectedInvoiceFileList"]                   = "preview-zugferd-create-invoice-step-3-selecting-the-invoice-manually",
                ["PPEn_SelectType"]                                = "preview-zugferd-create-invoice-step-6-selecting-the-invoice-type",
                ["PPEn_ReceiveCustomerAddressDataWithFieldMemory"] = "preview-zugferd-create-invoice-step-7-reviewing-the-recipient-data",
                ["PPEn_IndicateTotalAmount"]                       = "preview-zugferd-create-invoice-step-15-specifying-the-total-amount-to-be-paid-incl-vat",
                ["PPEn_SelectCurrency"]                            = "preview-zugferd-create-invoice-step-17-selecting-the-currency",
                ["PPEn_IndicateInvoiceReference"]                  = "preview-zugferd-create-invoice-step-7-reviewing-the-recipient-data",
                ["PPEn_InspectTexts"]                              = "preview-zugferd-create-invoice-step-6-selecting-the-invoice-type",
            },
        };

        /// <summary>
        /// Evaluated on each access rather than cached; methods that build a URL from several
        /// fields read it once into a local, so all parts come from one language.
        /// </summary>
        private static LangConfig Current => AppData.GermanProductSite
            ? cDeConfig
            : cEnConfig;

        /// <summary>Help overview page.</summary>
        public static void Open()        => AppData.OpenUrl(Current.BaseUrl + "/" + Current.OverviewPage);

        /// <summary>Guide overview page.</summary>
        public static void OpenGuides()  => AppData.OpenUrl(Current.BaseUrl + "/" + Current.GuidesOverviewPage);

        /// <summary>Open the help chapter for the current page type.</summary>
        public static void OpenForPageTypeName(string pageTypeName)
            => AppData.OpenUrl(ResolveChapterUrlForPage(pageTypeName));

        public static string ResolveChapterUrlForPage(string pageTypeName)
        {
            LangConfig Config = Current;

            // A null name skips both lookups and yields the overview page; TryGetValue would
            // otherwise throw on a null key.
            if (pageTypeName is not null)
            {
                // Example: in German, "PPEn_SelectCurrency" matches exactly and goes to
                // ResolveChapterUrl with slug "preview-zugferd-create-invoice-17".
                if (Config.SlugByPageType.TryGetValue(pageTypeName, out string Slug))
                    return ResolveChapterUrl(Slug);

                // Example: "PPEn_Other" has no exact entry but starts with "PPEn_", so it opens
                // the first invoice-creation chapter of the current language.
                foreach (System.Collections.Generic.KeyValuePair<string, string> Fallback in Config.FallbackSlugs)
                    if (pageTypeName.StartsWith(Fallback.Key, System.StringComparison.Ordinal))
                        return ResolveChapterUrl(Fallback.Value);
            }

            // Reached for null, for names matching neither table, such as an unmapped PPAn_ name,
            // and for an empty string, which starts with neither prefix.
            return Config.BaseUrl + "/" + Config.OverviewPage;
        }

        /// <summary>Chapter page slug -> full chapter URL.</summary>
        public static string ResolveChapterUrl(string slug)
        {
            LangConfig Config = Current;
            // The slug is inserted unchanged, with no escaping, and every chapter URL ends with
            // "/".
            return Config.BaseUrl + "/" + Config.ChapterSegment + "/" + slug + "/";
        }

        /// <summary>Guide page URL for the current language's slug.</summary>
        public static string ResolveGuideUrl(string deSlug, string enSlug)
        {
            // Reads the flag directly instead of using Current, and only the active language's
            // slug is used. Example: deSlug SetupServiceFile gives BaseUrl +
            // "/anleitung-windows-dienst-einrichten.html" on the German site.
            return AppData.GermanProductSite
                ? cDeConfig.BaseUrl + "/" + cDeConfig.GuidePagePrefix + deSlug + ".html"
                : cEnConfig.BaseUrl + "/" + cEnConfig.GuidePagePrefix + enSlug + ".html";
        }

        /// <summary>
        /// Callers pass both slugs every time because the language is decided only here, when the
        /// guide is opened.
        /// </summary>
        public static void OpenGuide(string deSlug, string enSlug)
            => AppData.OpenUrl(ResolveGuideUrl(deSlug, enSlug));

        /// <summary>Read-only mapping page type name -> chapter slug.</summary>
        public static System.Collections.Generic.IReadOnlyDictionary<string, string> GermanSlugsByPageType => cDeConfig.SlugByPageType;
        /// <summary>
        /// Both views return the config's own tables typed as read-only, so callers can enumerate
        /// or look up page types but cannot add entries through them.
        /// </summary>
        public static System.Collections.Generic.IReadOnlyDictionary<string, string> EnglishSlugsByPageType => cEnConfig.SlugByPageType;
    }
}
