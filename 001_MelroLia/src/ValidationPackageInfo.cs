/*
 * Describes one validation package as read from JSON, with a base value and an English variant for
 * its name, version and component list. The English fields map to explicit snake_case keys, and
 * the Display properties pick one value of each pair through ValidationCatalog.LocalizedValue and
 * are not serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelroLia;

public sealed class ValidationPackageInfo
{
    public string Key { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    [JsonProperty("name_en")] public string NameEn { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    [JsonProperty("version_en")] public string VersionEn { get; set; } = string.Empty;
    public string Date { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;
    [JsonProperty("source_code")] public string SourceCode { get; set; } = string.Empty;
    public string License { get; set; } = string.Empty;
    /// <summary>
    /// Starts as an empty list, so a package whose JSON has no components key still has a list to
    /// read.
    /// </summary>
    public List<string> Components { get; set; } = new();
    [JsonProperty("components_en")] public List<string> ComponentsEn { get; set; } = new();

    /// <summary>Name for the active UI language.</summary>
    [JsonIgnore] public string DisplayName => ValidationCatalog.LocalizedValue(Name, NameEn);
    /// <summary>Version for the active UI language.</summary>
    [JsonIgnore] public string DisplayVersion => ValidationCatalog.LocalizedValue(Version, VersionEn);
    /// <summary>Component list for the active UI language.</summary>
    [JsonIgnore] public List<string> DisplayComponents => ValidationCatalog.LocalizedValue(Components, ComponentsEn);
}
