namespace PrisaRel;

/// <summary>Manifest of a profile package: which profile it holds and the hashes of its parts.</summary>
public sealed class ProfilePackageManifest
{
    public int Schema { get; set; } = 1;
    public string ProfileName { get; set; } = string.Empty;
    /// <summary>SHA-256 of the profile JSON inside the package.</summary>
    public string ProfileHash { get; set; } = string.Empty;
    /// <summary>SHA-256 per sample file name.</summary>
    public Dictionary<string, string> SampleHashes { get; set; } = new();
    public int SampleCount { get; set; }
    public int ConfirmedCount { get; set; }
}
