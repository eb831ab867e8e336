/*
 * Holds backup settings as plain read-write properties over fields with defaults, and applies no
 * validation to any value assigned.
 */
namespace MelroLia;

public class OptionsBackup
{
    private bool _backupAfterProfileChanges;
    private bool _createBackups = true;
    private bool _backupEveryXHours = true;
    /// <summary>
    /// Defaults to 4 hours; the setter accepts any int, including zero or negative values.
    /// </summary>
    private int _hourlyInterval = 4;
    /// <summary>
    /// Starts as an empty string rather than null, so readers get a non-null value unless a caller
    /// assigns null.
    /// </summary>
    private string _backupDirectory = string.Empty;
    /// <summary>
    /// The default cap is 50, but nothing in this class enforces it.
    /// </summary>
    private int _maxNumberOfBackups = 50;

    public OptionsBackup()
    {
    }

    public bool CreateBackups
    {
        get => _createBackups;
        set => _createBackups = value;
    }

    public bool BackupEveryXHours
    {
        get => _backupEveryXHours;
        set => _backupEveryXHours = value;
    }
    
    public int HourlyInterval
    {
        get => _hourlyInterval;
        set => _hourlyInterval = value;
    }

    public bool BackupAfterProfileChanges
    {
        get => _backupAfterProfileChanges;
        set => _backupAfterProfileChanges = value;
    }

    public string BackupDirectory
    {
        get => _backupDirectory;
        set => _backupDirectory = value;
    }

    public int MaxNumberOfBackups
    {
        get => _maxNumberOfBackups;
        set => _maxNumberOfBackups = value;
    }
}
