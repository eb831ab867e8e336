namespace MelroLia;

/// <summary>
/// Represents a monitored folder path with configuration about scanning subfolders.
/// </summary>
public class MonitoredFolder
{
    /// <summary>
    /// The monitored folder path.
    /// </summary>
    public string Path { get; set; } = string.Empty;

    /// <summary>
    /// Leaves Path empty and IncludeSubfolders false.
    /// </summary>
    public MonitoredFolder()
    {
    }

    /// <summary>
    /// The path is stored as given, without a null or existence check.
    /// </summary>
    public MonitoredFolder(string path, bool includeSubfolders = false)
    {
        Path = path;
        IncludeSubfolders = includeSubfolders;
    }

    /// <summary>
    /// Whether subfolders of the monitored folder are included. Default false.
    /// </summary>
    public bool IncludeSubfolders { get; set; }
}
