namespace MelroLia
{
    /// <summary>Rule ids of the PDF envelope (hybrid invoice) checks of <see cref="PdfEnvelopeCheck"/>.</summary>
    public static class PdfEnvelopeRuleIds
    {
        public const string Missing = ValidationFindingIds.HybridPrefix + "PDFA";
        public const string Encrypted = ValidationFindingIds.HybridPrefix + "ENCRYPTED";
        public const string Extension = ValidationFindingIds.HybridPrefix + "EXTENSION";
        public const string ExtensionSchemaUri = ValidationFindingIds.HybridPrefix + "EXTENSION-URI";
        public const string ExtensionPrefix = ValidationFindingIds.HybridPrefix + "EXTENSION-PREFIX";
        public const string DocumentType = ValidationFindingIds.HybridPrefix + "DOCUMENTTYPE";
        public const string ConformanceLevel = ValidationFindingIds.HybridPrefix + "CONFORMANCELEVEL";
        public const string DocumentFileName = ValidationFindingIds.HybridPrefix + "DOCUMENTFILENAME";
        public const string Version = ValidationFindingIds.HybridPrefix + "VERSION";
        public const string FileNameMismatch = ValidationFindingIds.HybridPrefix + "FILENAME-MISMATCH";
        public const string ProfileMismatch = ValidationFindingIds.HybridPrefix + "PROFILE-MISMATCH";
        public const string NotInCatalogAf = ValidationFindingIds.HybridPrefix + "CATALOG-AF";
        public const string Relationship = ValidationFindingIds.HybridPrefix + "AFRELATIONSHIP";
        public const string LegacyFileName = ValidationFindingIds.HybridPrefix + "FILENAME";
        public const string UnembeddedFonts = ValidationFindingIds.HybridPrefix + "FONTS";
        public const string UnregisteredPage = ValidationFindingIds.HybridPrefix + "ANNOTATION-FILES";
        public const string JavaScript = ValidationFindingIds.HybridPrefix + "ACTIONS";
        public const string Xfa = ValidationFindingIds.HybridPrefix + "XFA";
        public const string InfoXmpMismatch = ValidationFindingIds.HybridPrefix + "INFO-XMP";
        public const string OutputIntent = ValidationFindingIds.HybridPrefix + "OUTPUTINTENT";
    }
}
