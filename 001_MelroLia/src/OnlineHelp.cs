/*
 * Builds German or English help-page URLs and opens them in the default shell handler. The
 * language comes from an explicit two-letter code or from the current UI culture. That language
 * picks one of two static UrlMap instances, whose base host, help segment and slug tables are
 * joined into a URL. Page type names and fallback sections are looked up in the chosen map, and a
 * missing slug leads to the root help page. OpenUrl starts the result and logs any failure instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace MelroLia
{
    /// <summary>
    /// URL-Resolution für die Online-Hilfe.
    /// </summary>
    public static class OnlineHelp
    {
        /// <summary>
        /// Root help page that ResolveHelpUrl returns for "de"; ResolveChapterUrl also uses it when
        /// no slug is given.
        /// </summary>
        public const string GermanHelpUrl = "https://de.ixvidex-software.example/produkte/automatic-x-invoice-processor/online-hilfe.aspx";
        /// <summary>
        /// Root help page for every language other than "de", including null or empty codes.
        /// </summary>
        public const string EnglishHelpUrl = "https://www.ixvidex-software.example/products/automatic-x-invoice-processor/online-help.aspx";

        /// <summary>
        /// Per-language data bundle; both instances are built once in static initializers and are
        /// only read afterwards.
        /// </summary>
        private sealed class UrlMap
        {
            public string Germany;
            public string International18;
            public string InternationalEn;
            /// <summary>
            /// Path segment placed between the base URL and a chapter slug or guide suffix.
            /// </summary>
            public string HelpBase;  // Trennung „online-hilfe" (de) vs „online-help" (en)
            /// <summary>
            /// Named fallback chapters; Overview has no entry, so a lookup for it finds nothing and
            /// the root help page is used.
            /// </summary>
            public Dictionary<FallbackSection, string> Fallbacks;
            /// <summary>
            /// Keys are matched with the default case-sensitive string comparer, so a page type
            /// name must match exactly.
            /// </summary>
            public Dictionary<string, string> PageTypeSlugs;
        }

        /// <summary>
        /// Chosen for a "de" language; GetBaseUrl identifies this map by reference, not by content.
        /// </summary>
        private static readonly UrlMap GermanMap = new UrlMap
        {
            Germany = "https://de.ixvidex-software.example/produkte/automatic-x-invoice-processor",
            International18 = "https://www.ixvidex-software.example/products/automatic-x-invoice-processor",
            InternationalEn = "https://www.ixvidex-software.example/en/products/automatic-x-invoice-processor",
            HelpBase = "online-hilfe",
            Fallbacks = new Dictionary<FallbackSection, string>
            {
                [FallbackSection.ProfileSettings] = "profil-einstellungen-oder-profilkonfiguration",
                [FallbackSection.ProgramOptions] = "programmoptionen",
            },
            PageTypeSlugs = new Dictionary<string, string>
            {
                ["AXPX"] = "axpx-kundenauftraege-verarbeitung",
                ["AXPX_EX"] = "axpx-erweitert-kundenauftraege-verarbeitung",
                ["DATUVSAV"] = "datuvsav-kundenauftraege-verarbeitung",
                ["AutosunX_2to3_ex"] = "axp-zu-datuvsav-verarbeitung",
                ["UserDefinedFormat3"] = "erweiterte-datev-2to3-zu-datuvsav",
                ["DATEVExtFormat7"] = "datev-format7-zu-datuvsav",
                ["AutosunX_Import"] = "autosunx-lieferantenbelege",
                ["JTL_Rechnungsausgang"] = "jtl-rechnungsausgang",
                ["JTL_Wawi_Rechnungsausgang"] = "jtl-rechnungsausgang",
                ["JTL_Warenausgang"] = "jtl-lieferscheine",
                ["JTL_Wawi_Warenausgang"] = "jtl-lieferscheine",
                ["JTL_Rechnungseingang"] = "jtl-eingangsrechnungen",
                ["JTL_Wawi_Rechnungseingang"] = "jtl-eingangsrechnungen",
                ["JTL_Wareneingang"] = "jtl-eingangsscanner",
                ["JTL_Wawi_Wareneingang"] = "jtl-eingangsscanner",
                ["DevOrderSplitEx"] = "devorder-auftrag-split-ex-verarbeitung",
                ["EmailForwarder"] = "email-weiterleitung",
                ["FileWriter_XML_ZUGFeRD"] = "zugferd-xrechnung-verarbeitung",
                ["FileWriter_XML_ZUGFeRD_Revised"] = "zugferd-revised-verarbeitung",
                ["ShopSoftware"] = "shops",
                ["XmlToPdf"] = "xml-zu-pdf",
                ["ZUGFeRD_CSV"] = "zugferd-csv-verarbeitung",
                ["ZUGFeRD_CSV_Item"] = "zugferd-csv-item",
                ["ArchivPdfDbWriter"] = "pdf-archivierung-in-der-datenbank",
                ["AXP2Json"] = "axp-zu-json-verarbeitung",
                ["DataverseJson"] = "microsoft-fabric-dataverse",
                ["JSON_Import_Grid"] = "json-import-grid",
                ["JSON_Import_Array"] = "json-import-array",
                ["GoogleSheetsToTemplate"] = "google-sheets-zu-template",
                ["GoogleSheetsToHttp"] = "google-sheets-zu-http",
                ["Dokumentation"] = "dokumentation",
                ["IrfanViewToPdf"] = "irfanview-zu-pdf",
                ["IrfanViewPrinter"] = "irfanview-drucken",
                ["GoBDXmlZipPdfDatabaseWriter"] = "gobd-xml-pdf-archiv-zip-datenbank",
                ["GoBDXmlPdfDatabaseImporter"] = "gobd-importer-zip-datenbank",
                ["QRCodeDrucken"] = "qr-code-drucken",
                ["QRCodeOverlay"] = "qr-code-overlay",
            },
        };

        /// <summary>
        /// Same key set as the German table. Keys with and without the Wawi_ infix get distinct
        /// English slugs, while the German table repeats one slug for both.
        /// </summary>
        private static readonly UrlMap EnglishMap = new UrlMap
        {
            Germany = "https://de.ixvidex-software.example/produkte/automatic-x-invoice-processor",
            International18 = "https://www.ixvidex-software.example/products/automatic-x-invoice-processor",
            InternationalEn = "https://www.ixvidex-software.example/en/products/automatic-x-invoice-processor",
            HelpBase = "online-help",
            Fallbacks = new Dictionary<FallbackSection, string>
            {
                [FallbackSection.ProfileSettings] = "profile-settings-or-profile-configuration",
                [FallbackSection.ProgramOptions] = "program-options",
            },
            PageTypeSlugs = new Dictionary<string, string>
            {
                ["AXPX"] = "customer-order-processing-axpx",
                ["AXPX_EX"] = "customer-order-processing-axpx-advanced-version",
                ["DATUVSAV"] = "datev-customer-order-processing",
                ["AutosunX_2to3_ex"] = "axp-to-datuvsav-processing",
                ["UserDefinedFormat3"] = "advanced-datev-2to3-to-datuvsav",
                ["DATEVExtFormat7"] = "datev-format-7-to-datuvsav",
                ["AutosunX_Import"] = "autosun-x-vendor-documents",
                ["JTL_Rechnungsausgang"] = "jtl-outgoing-invoice",
                ["JTL_Wawi_Rechnungsausgang"] = "jtl-wawi-outgoing-invoice",
                ["JTL_Warenausgang"] = "jtl-delivery-notes",
                ["JTL_Wawi_Warenausgang"] = "jtl-wawi-delivery-notes",
                ["JTL_Rechnungseingang"] = "jtl-incoming-invoice",
                ["JTL_Wawi_Rechnungseingang"] = "jtl-wawi-incoming-invoice",
                ["JTL_Wareneingang"] = "jtl-goods-in-scanner",
                ["JTL_Wawi_Wareneingang"] = "jtl-wawi-goods-in-scan",
                ["DevOrderSplitEx"] = "devorder-split-processing-ex",
                ["EmailForwarder"] = "email-forwarding",
                ["FileWriter_XML_ZUGFeRD"] = "zugferd-xrechnung-processing",
                ["FileWriter_XML_ZUGFeRD_Revised"] = "zugferd-revised-processing",
                ["ShopSoftware"] = "shops",
                ["XmlToPdf"] = "xml-to-pdf",
                ["ZUGFeRD_CSV"] = "zugferd-csv-processing",
                ["ZUGFeRD_CSV_Item"] = "zugferd-csv-item",
                ["ArchivPdfDbWriter"] = "pdf-archiving-in-the-database",
                ["AXP2Json"] = "axp-to-json-processing",
                ["DataverseJson"] = "dataverse-json",
                ["JSON_Import_Grid"] = "json-import-grid",
                ["JSON_Import_Array"] = "json-import-array",
                ["GoogleSheetsToTemplate"] = "google-sheets-to-template",
                ["GoogleSheetsToHttp"] = "google-sheets-to-http",
                ["Dokumentation"] = "documentation",
                ["IrfanViewToPdf"] = "irfanview-to-pdf",
                ["IrfanViewPrinter"] = "irfanview-printer",
                ["GoBDXmlZipPdfDatabaseWriter"] = "gobd-xml-pdf-archive-zip-database",
                ["GoBDXmlPdfDatabaseImporter"] = "gobd-importer-zip-database",
                ["QRCodeDrucken"] = "qr-code-print",
                ["QRCodeOverlay"] = "qr-code-overlay",
            },
        };

        /// <summary>
        /// Reads the UI culture on each call, so a culture change takes effect on the next lookup.
        /// Any language other than German, e.g. "fr", gets the English map.
        /// </summary>
        private static UrlMap GetCurrentMap()
        {
            return string.Equals(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, "de", StringComparison.OrdinalIgnoreCase)
                ? GermanMap
                : EnglishMap;
        }

        /// <summary>
        /// Only the exact GermanMap instance yields the German host; every other map gets
        /// International18.
        /// </summary>
        private static string GetBaseUrl(UrlMap map)
        {
            return ReferenceEquals(map, GermanMap) ? map.Germany : map.International18;
        }

        /// <summary>Pure URL-Resolution nach Sprache (zweibuchstabig, culture-agnostisch).</summary>
        public static string ResolveHelpUrl(string twoLetterLanguage)
        {
            // The comparison ignores case, so "DE" also selects German. string.Equals with a null
            // argument returns false, which gives the English page.
            return string.Equals(twoLetterLanguage, "de", StringComparison.OrdinalIgnoreCase)
                ? GermanHelpUrl
                : EnglishHelpUrl;
        }

        /// <summary>Pure URL-Resolution für ein Kapitel nach Sprache und Slug.</summary>
        public static string ResolveChapterUrl(string twoLetterLanguage, string slug)
        {
            // Same language rule as ResolveHelpUrl, so root pages and chapter pages always agree
            // on language.
            var map = string.Equals(twoLetterLanguage, "de", StringComparison.OrdinalIgnoreCase)
                ? GermanMap : EnglishMap;

            // Example: ("de", "programmoptionen") gives the German base URL followed by
            // "/online-hilfe/programmoptionen/", and ("en", null) gives EnglishHelpUrl. Every
            // chapter URL ends with a trailing slash.
            return string.IsNullOrEmpty(slug)
                ? ResolveHelpUrl(twoLetterLanguage)
                : $"{GetBaseUrl(map)}/{map.HelpBase}/{slug}/";
        }

        /// <summary>
        /// A null or empty slug opens the root help page of the current UI language.
        /// </summary>
        public static void Open(string slug = null)
        {
            // The culture is read here, so ResolveChapterUrl depends only on its arguments.
            var l = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            var url = ResolveChapterUrl(l, slug);
            OpenUrl(url);
        }

        public static void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute lets the operating system open the URL with the registered
                // default handler instead of starting it as an executable.
                Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Failures, e.g. no registered handler, are only logged with an empty message
                // text; the caller gets no exception or result.
                ErrorLog.Instance.Add(new ErrorLogItem(ex, string.Empty));
            }
        }

        /// <summary>
        /// URL für einen Guide in der aktuellen UI-Sprache.
        /// </summary>
        public static string ResolveGuideUrl(string slugDe, string slugEn)
        {
            // Guide URLs follow the current UI culture, not an explicit language argument.
            var map = GetCurrentMap();
            var slug = ReferenceEquals(map, GermanMap) ? slugDe : slugEn;
            // The slug is appended directly after HelpBase with no separator, then ".aspx" is
            // added. So slugEn "/setup" gives the English base URL followed by
            // "/online-help/setup.aspx", and a null slug gives "online-help.aspx".
            return $"{GetBaseUrl(map)}/{map.HelpBase}{slug}.aspx";
        }

        /// <summary>Mappt einen PageType auf einen Slug. Liefert null, wenn unbekannt (→ aufrufender Caller benutzt Fallback-Slug für Programmoptionen / Profilkonfiguration).</summary>
        public static string GetSlugForPageTypeName(string pageTypeName)
        {
            // A null or empty name returns null before any lookup, the same result as an unknown
            // name.
            if (string.IsNullOrEmpty(pageTypeName)) return null;
            var map = GetCurrentMap();
            // The slug comes from the current UI culture's map. Open later builds the URL from
            // that same map, as long as the culture does not change between the two calls.
            return map.PageTypeSlugs.TryGetValue(pageTypeName, out var slug) ? slug : null;
        }

        /// <summary>Öffnet das PageType-spezifische Kapitel, mit Fallback auf eine allgemeine Seite.</summary>
        public static void OpenForPageTypeName(string pageTypeName, FallbackSection fallback = FallbackSection.Overview)
        {
            string slug = GetSlugForPageTypeName(pageTypeName);
            // With the Overview default no fallback is tried, and a null slug makes Open show the
            // root help page.
            if (slug == null && fallback != FallbackSection.Overview)
            {
                var map = GetCurrentMap();
                // TryGetValue sets slug to null on a miss, so an unmapped section also ends at the
                // root help page.
                map.Fallbacks.TryGetValue(fallback, out slug);
            }
            Open(slug);
        }

        /// <summary>
        /// Overview is the first member and so the enum's default value; it stands for the root
        /// help page rather than a chapter.
        /// </summary>
        public enum FallbackSection
        {
            Overview,
            ProfileSettings,
            ProgramOptions,
        }
    }
}
