using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using PrisaRel;

namespace AutomaticZugferdGenerator;

/// <summary>
/// Export and import of profiles as one JSON file (a JSON array of profiles),
/// without their sample folders (those travel in a profile package).
/// </summary>
public static class ProfileTransfer
{
    public sealed record ImportResult(List<ProcessingProfile> ToSave, int Added, int Imported);

    public static string Export(IReadOnlyList<ProcessingProfile> profiles)
        => "[\n" + string.Join(",\n", profiles.Select(p => p.ToJson())) + "\n]";

    /// <summary>Reads a transfer file: an array of profiles or a single profile.</summary>
    public static List<ProcessingProfile> Read(string json)
    {
        using var doc = JsonDocument.Parse(json);
        var items = doc.RootElement.ValueKind == JsonValueKind.Array
            ? doc.RootElement.EnumerateArray().ToList()
            : new List<JsonElement> { doc.RootElement };
        var list = items.Select(e => ProcessingProfile.FromJson(e.GetRawText())).ToList();
        if (list.Count == 0) throw new JsonException("no profiles");
        return list;
    }

    /// <summary>Decides per incoming profile what to save; a name that exists is
    /// overwritten, skipped or added as a copy with <paramref name="copySuffix"/>.</summary>
    public static ImportResult Import(List<ProcessingProfile> incoming, List<ProcessingProfile> existing,
        ImportConflictMode mode, string copySuffix)
    {
        var toSave = new List<ProcessingProfile>();
        var names = new HashSet<string>(existing.Select(p => p.Name), StringComparer.OrdinalIgnoreCase);
        var ids = new HashSet<string>(existing.Select(p => p.Id));
        int added = 0;
        foreach (var p in incoming)
        {
            var same = existing.FirstOrDefault(e => string.Equals(e.Name, p.Name, StringComparison.OrdinalIgnoreCase));
            if (same != null)
            {
                if (mode == ImportConflictMode.Skip) continue;
                if (mode == ImportConflictMode.Overwrite)
                {
                    p.Id = same.Id;
                    toSave.Add(p);
                    continue;
                }
                var name = p.Name + copySuffix;
                for (int i = 2; names.Contains(name); i++) name = p.Name + copySuffix + " " + i;
                p.Name = name;
            }
            if (ids.Contains(p.Id)) p.Id = Guid.NewGuid().ToString();
            names.Add(p.Name);
            ids.Add(p.Id);
            toSave.Add(p);
            added++;
        }
        return new ImportResult(toSave, added, toSave.Count);
    }
}
