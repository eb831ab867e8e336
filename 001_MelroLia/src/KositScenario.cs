using System;
using System.Collections.Generic;

namespace MelroLia
{
    /// <summary>
    /// One validation scenario: its name, match expression, namespaces, schema and schematron
    /// paths, custom severity levels, document kind, variant and match literals.
    /// </summary>
    public sealed class KositScenario
    {
        /// <summary>
        /// Every string and collection defaults to empty rather than null, so an unset property can
        /// be read without a null check.
        /// </summary>
        public string Name { get; init; } = string.Empty;

        public string Match { get; init; } = string.Empty;

        public IReadOnlyDictionary<string, string> Namespaces { get; init; } = new Dictionary<string, string>();

        public IReadOnlyList<string> SchemaPaths { get; init; } = Array.Empty<string>();

        public IReadOnlyList<string> SchematronPaths { get; init; } = Array.Empty<string>();

        public IReadOnlyDictionary<string, ValidationSeverity> CustomLevels { get; init; } = new Dictionary<string, ValidationSeverity>();

        public KositDocumentKind Kind { get; init; }

        public KositScenarioVariant Variant { get; init; }

        public IReadOnlyList<string> MatchLiterals { get; init; } = Array.Empty<string>();

        /// <summary>
        /// Only the name is printed, so two scenarios sharing a name look alike here.
        /// </summary>
        public override string ToString() => Name;
    }
}
