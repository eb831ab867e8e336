/*
 * Holds deserialized validation-version data: two string-to-string maps with case-insensitive
 * keys, one of them bound to the JSON key resources_en, and a list of package entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelroLia
{
    public sealed class ValidationVersionsFile
    {
        public Dictionary<string, string> Resources { get; set; } = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        [JsonProperty("resources_en")]
        public Dictionary<string, string> ResourcesEn { get; set; } = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        public List<ValidationPackageInfo> Packages { get; set; } = new List<ValidationPackageInfo>();
    }
}
