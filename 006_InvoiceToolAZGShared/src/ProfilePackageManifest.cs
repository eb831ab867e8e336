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
    public DateTime CreatedAt { get; set; } = DateTime.Now;
    /// <summary>Program version that wrote the package.</summary>
    public string AppVersion { get; set; } = AppInfo.Version;
}

/// <summary>Where and under which name a profile package is installed.</summary>
public sealed class ProfilePackageInstall
{
    public string Name { get; set; } = string.Empty;
    public string InputFolder { get; set; } = string.Empty;
    public string OutputFolder { get; set; } = string.Empty;
    public string SampleFolder { get; set; } = string.Empty;
    /// <summary>Confirmed examples the installed profile wants before it trusts itself.</summary>
    public int TrainingInvoices { get; set; } = 3;
}

public static class ProfilePackage
{
    /// <summary>What keeps an installation from starting; each entry is a text key suffix.</summary>
    public static List<string> Problems(ProfilePackageInstall install)
    {
        var problems = new List<string>();
        if (string.IsNullOrWhiteSpace(install.Name)) problems.Add("NameMissing");
        if (string.IsNullOrWhiteSpace(install.InputFolder)) problems.Add("InputMissing");
        if (string.IsNullOrWhiteSpace(install.OutputFolder)) problems.Add("OutputMissing");
        if (string.IsNullOrWhiteSpace(install.SampleFolder)) problems.Add("SamplesMissing");
        if (!string.IsNullOrWhiteSpace(install.InputFolder) && !string.IsNullOrWhiteSpace(install.OutputFolder)
            && string.Equals(Path.GetFullPath(install.InputFolder), Path.GetFullPath(install.OutputFolder), StringComparison.OrdinalIgnoreCase))
            problems.Add("SameFolders");
        return problems;
    }
}
