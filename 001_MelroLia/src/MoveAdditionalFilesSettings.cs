/*
 * Holds three independent settings, a move flag, a wait in seconds and a delete-empty-parent flag,
 * each a property over a private field with no checks; a new instance starts as false, 0 and
 * false.
 */
namespace MelroLia;

public class MoveAdditionalFilesSettings
{
    private bool _MoveRemainingFiles;
    private int _WaitingTimeInSeconds;
    private bool _DeleteParentDirectoryIfEmpty;

    public MoveAdditionalFilesSettings()
    {
    }

    public bool MoveRemainingFiles
    {
        get
        {
            return _MoveRemainingFiles;
        }

        set
        {
            _MoveRemainingFiles = value;
        }
    }

    public int WaitingTimeInSeconds
    {
        get
        {
            return _WaitingTimeInSeconds;
        }

        set
        {
            // Any int is stored as given, including negative values.
            _WaitingTimeInSeconds = value;
        }
    }

    public bool DeleteParentDirectoryIfEmpty
    {
        get
        {
            return _DeleteParentDirectoryIfEmpty;
        }

        set
        {
            _DeleteParentDirectoryIfEmpty = value;
        }
    }
}
