#nullable enable
using System.Collections.Generic;

namespace PrisaRel;

// One sample folder in a backup manifest: its entry in the ZIP, its path and
// the profile ids that belong to it.

public sealed class BackupSampleFolder
{
    /// <summary>
    /// Name of this folder's entry inside the ZIP, separate from Path.
    /// </summary>
    public string Entry { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public List<string> ProfileIds { get; set; } = new();
}
