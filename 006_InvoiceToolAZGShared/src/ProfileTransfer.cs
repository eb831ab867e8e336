using System.Text.Json;

namespace PrisaRel;

/// <summary>Exports profiles into one transfer file (a JSON array of profile files) and imports them again.</summary>
public static class ProfileTransfer
{
    public static string Export(IReadOnlyList<ProcessingProfile> profiles) =>
        "[" + Environment.NewLine + string.Join("," + Environment.NewLine, profiles.Select(p => p.ToJson())) + Environment.NewLine + "]";

    /// <summary>Reads a transfer file; a single profile file is read as well.</summary>
    public static List<ProcessingProfile> Read(string json)
    {
        using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
        return doc.RootElement.ValueKind == JsonValueKind.Array
            ? doc.RootElement.EnumerateArray().Select(e => ProcessingProfile.FromJson(e.GetRawText())).ToList()
            : [ProcessingProfile.FromJson(doc.RootElement.GetRawText())];
    }

    /// <summary>Decides per incoming profile what is saved; a profile whose name exists already is
    /// overwritten, skipped or added as a copy named with <paramref name="copySuffix"/>.</summary>
    public static ImportResult Import(List<ProcessingProfile> incoming, List<ProcessingProfile> existing, ImportConflictMode mode, string copySuffix)
    {
        var result = new ImportResult();
        var names = new HashSet<string>(existing.Select(p => p.Name), StringComparer.CurrentCultureIgnoreCase);
        var ids = new HashSet<string>(existing.Select(p => p.Id));
        foreach (var profile in incoming)
        {
            var same = existing.FirstOrDefault(p => string.Equals(p.Name, profile.Name, StringComparison.CurrentCultureIgnoreCase));
            if (same != null && mode == ImportConflictMode.Skip)
            {
                result.Skipped++;
                continue;
            }
            if (same != null && mode == ImportConflictMode.Overwrite)
            {
                profile.Id = same.Id;
                result.Overwritten++;
            }
            else
            {
                if (same != null)
                {
                    string name = profile.Name + copySuffix;
                    for (int n = 2; names.Contains(name); n++) name = $"{profile.Name}{copySuffix} ({n})";
                    profile.Name = name;
                }
                if (ids.Contains(profile.Id)) profile.Id = Guid.NewGuid().ToString();
                result.Added++;
            }
            names.Add(profile.Name);
            ids.Add(profile.Id);
            result.ToSave.Add(profile);
        }
        return result;
    }
}
