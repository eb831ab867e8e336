#nullable enable
using System;
using System.Collections.Generic;

namespace PrisaRel;

// manifest.json inside a .azgbackup: product/version, the folder the backup
// belongs to, the list of sample folders and the profile ids of each sample
// folder.

public sealed class BackupManifest
{
    /// <summary>
    /// Empty strings by default, so a manifest missing these fields reads them as empty rather than
    /// null.
    /// </summary>
    public string Product { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
    public string Root { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }
    public List<BackupSampleFolder> SampleFolders { get; set; } = new();

    /// <summary>A support package, not a data backup: Restore refuses these.</summary>
    public bool Support { get; set; }
}
