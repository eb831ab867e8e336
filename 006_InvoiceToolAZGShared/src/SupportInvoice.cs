namespace PrisaRel;

/// <summary>An invoice attached to a <see cref="SupportRequest"/>: the file, its side files and where it came from.</summary>
public sealed class SupportInvoice
{
    /// <summary>The file as it lies on disk.</summary>
    public string SourcePath { get; set; } = string.Empty;
    /// <summary>Files of the same stem that go with it (see <see cref="SupportPackage.SideFilesOf"/>).</summary>
    public List<string> SidePaths { get; set; } = new();
    /// <summary>Name inside the package (made unique).</summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>Readable origin: log entry or the user's choice.</summary>
    public string Origin { get; set; } = string.Empty;
}
