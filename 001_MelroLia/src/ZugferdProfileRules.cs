/*
 * Holds the settings for one ZUGFeRD profile: its identifier, display name, and schema and
 * Schematron file paths.
 */
namespace MelroLia
{
    public sealed class ZugferdProfileRules
    {
        public string Profile { get; init; } = string.Empty;
        public string DisplayName { get; init; } = string.Empty;
        public string SchemaPath { get; init; } = string.Empty;
        public string SchematronPath { get; init; } = string.Empty;
    }
}
