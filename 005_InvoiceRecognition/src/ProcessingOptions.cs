/// <summary>
/// Holds mutable processing settings through get/set method pairs, with defaults of split depth 1,
/// splitting at bookmarks turned on, at least 3 bookmarks per level, a maximum file-name length of
/// 60, and the default OutputFormat value as layout; every setter stores its value as given,
/// without range checks.
/// </summary>
internal sealed class ProcessingOptions
{
    private OutputFormat layout;
    private int splitDepth = 1;
    private bool splitAtBookmarks = true;
    private int minBookmarksPerLevel = 3;
    private int maxFileNameLength = 60;

    public ProcessingOptions()
    {
    }

    public int GetSplitDepth()
    {
        return splitDepth;
    }

    public void SetSplitDepth(int value)
    {
        splitDepth = value;
    }

    public bool GetSplitAtBookmarks()
    {
        return splitAtBookmarks;
    }

    public void SetSplitAtBookmarks(bool value)
    {
        splitAtBookmarks = value;
    }

    public OutputFormat GetLayout()
    {
        return layout;
    }

    public void SetLayout(OutputFormat value)
    {
        layout = value;
    }

    public int GetMinBookmarksPerLevel()
    {
        return minBookmarksPerLevel;
    }

    public void SetMinBookmarksPerLevel(int value)
    {
        minBookmarksPerLevel = value;
    }

    public int GetMaxFileNameLength()
    {
        return maxFileNameLength;
    }

    public void SetMaxFileNameLength(int value)
    {
        maxFileNameLength = value;
    }
}
