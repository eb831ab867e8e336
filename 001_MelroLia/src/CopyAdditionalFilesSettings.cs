/*
 * Plain holder for two settings: whether remaining files are copied, and a waiting time in
 * seconds. Neither setter validates, so negative waits are kept.
 */
namespace MelroLia;

/// <summary>
/// Invisible user setting on main form.
/// </summary>
public class CopyAdditionalFilesSettings
{
    private bool copyRemainingFiles;
    private int waitingTimeInSeconds;

    public CopyAdditionalFilesSettings()
    {
    }

    public bool CopyRemainingFiles
    {
        get { return copyRemainingFiles; }
        set { copyRemainingFiles = value; }
    }

    public int WaitingTimeInSeconds
    {
        get { return waitingTimeInSeconds; }
        set { waitingTimeInSeconds = value; }
    }
}
