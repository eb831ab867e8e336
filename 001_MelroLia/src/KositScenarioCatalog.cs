/*
 * Reads a scenarios XML file into a list of KositScenario records, one for each matching child of
 * the root in ScenarioNamespace. For each record, Load takes the name and the trimmed match text,
 * builds a map of namespace prefixes, and resolves schema and schematron paths against the XML
 * file's folder. It also collects per-token severity overrides that TryParseLevel accepts. The
 * match text is then classified by DetectKind, and the regex captures taken from it are classified
 * by DetectVariant. ScenarioNamespace is the only shared state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MelroLia;

public static class KositScenarioCatalog
{
    /// <summary>
    /// Every element lookup in Load is qualified with this namespace, so elements with the same
    /// local name in another namespace are ignored. Attributes are looked up without a namespace.
    /// </summary>
    private static readonly XNamespace ScenarioNamespace = XNamespace.Get((string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361470)));

    public static List<KositScenario> Load(string scenariosXmlPath)
    {
        // Taking the folder of the full path makes relative entries resolve against the XML file's
        // location rather than the working directory. A null folder, as for a root path, becomes
        // empty.
        var baseDirectory = Path.GetDirectoryName(Path.GetFullPath(scenariosXmlPath)) ?? string.Empty;
        var document = XDocument.Load(scenariosXmlPath);
        var result = new List<KositScenario>();
        // A document without a root yields an empty list instead of throwing.
        foreach (var scenario in document.Root?.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361018)) ?? Enumerable.Empty<XElement>())
        {
            var name = (string?)scenario.Element(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760342904)) ?? string.Empty;
            var match = ((string?)scenario.Element(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361029)) ?? string.Empty).Trim();
            // Entries with a blank attribute are dropped. Duplicate keys are grouped
            // case-insensitively and keep only the first element's trimmed value, so ToDictionary
            // never meets a duplicate key.
            var namespaces = scenario.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361041))
                .Where(x => !string.IsNullOrWhiteSpace((string?)x.Attribute(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361427))))
                .GroupBy(x => (string?)x.Attribute(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361427)) ?? string.Empty, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(x => x.Key, x => (x.First().Value ?? string.Empty).Trim());

            // Entries whose path element is missing or blank come back null from ResolvePath and
            // are filtered out. Cast only narrows the nullable type, and document order is kept.
            var schemaPaths = scenario.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361057))
                .SelectMany(x => x.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361436)))
                .Select(x => ResolvePath(baseDirectory, (string?)x.Element(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361455))))
                .Where(x => x != null)
                .Cast<string>()
                .ToList();

            // Built the same way as schemaPaths, but under a different parent element.
            var schematronPaths = scenario.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361085))
                .SelectMany(x => x.Elements(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361436)))
                .Select(x => ResolvePath(baseDirectory, (string?)x.Element(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361455))))
                .Where(x => x != null)
                .Cast<string>()
                .ToList();

            // Descendants finds sections nested at any depth. A token that appears in several
            // sections keeps the severity of the last one, with tokens compared
            // case-insensitively.
            var customLevels = new Dictionary<string, ValidationSeverity>(StringComparer.OrdinalIgnoreCase);
            foreach (var section in scenario.Descendants(ScenarioNamespace + dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361118)))
            {
                // A section whose level attribute is rejected is skipped as a whole rather than
                // defaulting to Error.
                if (!TryParseLevel((string?)section.Attribute(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361132)), out var severity))
                {
                    continue;
                }

                // The text is split on any whitespace, so "A B\nC" gives three tokens, each mapped
                // to the section's severity.
                foreach (var token in (section.Value ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    customLevels[token] = severity;
                }
            }

            // Only capture group 1 of each regex match is kept. Without such a group, each entry
            // would be an empty string.
            var matchLiterals = Regex.Matches(match, dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361144))
                .Select(m => m.Groups[1].Value)
                .ToList();

            result.Add(new KositScenario
            {
                Name = name,
                Match = match,
                Namespaces = namespaces,
                SchemaPaths = schemaPaths,
                SchematronPaths = schematronPaths,
                CustomLevels = customLevels,
                Kind = DetectKind(match),
                Variant = DetectVariant(matchLiterals),
                MatchLiterals = matchLiterals
            });
        }

        return result;
    }

    /// <summary>
    /// The input is trimmed and lowercased invariantly, so " X " is compared as "x". Two strings
    /// are accepted for each severity. On failure the out value is Error and false is returned, so
    /// callers must check the result.
    /// </summary>
    public static bool TryParseLevel(string? level, out ValidationSeverity severity)
    {
        var value = (level ?? string.Empty).Trim().ToLowerInvariant();
        if (value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361160)
            || value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361172))
        {
            severity = ValidationSeverity.Error;
            return true;
        }

        if (value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361184)
            || value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361202))
        {
            severity = ValidationSeverity.Warning;
            return true;
        }

        if (value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361209)
            || value == dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361743))
        {
            severity = ValidationSeverity.Information;
            return true;
        }

        severity = ValidationSeverity.Error;
        return false;
    }

    /// <summary>
    /// Blank input gives null. Forward slashes become the platform separator. Path.Combine returns
    /// a rooted path unchanged, so absolute entries pass through, and GetFullPath collapses ".."
    /// segments.
    /// </summary>
    private static string? ResolvePath(string baseDirectory, string? relative)
    {
        if (string.IsNullOrWhiteSpace(relative))
        {
            return null;
        }

        return Path.GetFullPath(Path.Combine(baseDirectory, relative.Trim().Replace('/', Path.DirectorySeparatorChar)));
    }

    /// <summary>
    /// Uses case-sensitive ordinal tests in a fixed order, and the first hit wins. A match text
    /// holding several markers is therefore classed by the earliest check, and Unknown is the
    /// fallback.
    /// </summary>
    private static KositDocumentKind DetectKind(string match)
    {
        if (match.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361754), StringComparison.Ordinal))
        {
            return KositDocumentKind.UblInvoice;
        }

        if (match.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361773), StringComparison.Ordinal))
        {
            return KositDocumentKind.UblCreditNote;
        }

        if (match.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760349438), StringComparison.Ordinal))
        {
            return KositDocumentKind.Cii;
        }

        return KositDocumentKind.Unknown;
    }

    /// <summary>
    /// The literals are joined with a separator and lowercased, then tested in the order Extension,
    /// Cvd, Standard. Generic is returned when none matches.
    /// </summary>
    private static KositScenarioVariant DetectVariant(List<string> matchLiterals)
    {
        var joined = string.Join((string)(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760336735)), matchLiterals).ToLowerInvariant();
        if (joined.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361806)))
        {
            return KositScenarioVariant.Extension;
        }

        if (joined.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361822)))
        {
            return KositScenarioVariant.Cvd;
        }

        if (joined.Contains(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760361828)))
        {
            return KositScenarioVariant.Standard;
        }

        return KositScenarioVariant.Generic;
    }
}
