
/*
 * Holds the processing settings as plain get/set properties with defaults, so a new instance is
 * usable without further setup; they cover notifications, file moving, the processing window and
 * monitoring of an external processor. Only ProfileInactivityDays checks its input, by clamping in
 * its setter. Collections start as empty instances rather than null. The default window times are
 * built from one shared static anchor, so their date part is fixed and only the added hours
 * differ.
 */
namespace MelroLia
{
  /// <summary>
  /// All variables that are exposed by the Processing options tab
  /// </summary>
  public class OptionsProcessing
  {
    /// <summary>
    /// Midnight anchor that ProcessFrom and ProcessTo add hours to for their defaults.
    /// </summary>
    public static readonly DateTime cDateForLimitProcessingWindow = new DateTime(2000, 1, 1, 0, 0, 0);

    /// <summary>
    /// The initializer bypasses the clamp, so the default of 45 relies on already lying inside the
    /// setter's range.
    /// </summary>
    private int profileInactivityDays = 45;

    public int CheckInterval { get; set; } = 120;

    public int PauseUntilProcessingNextMessage { get; set; }

        /// <summary>
        /// No-progress timeout in minutes.
        /// </summary>
        public int FileNoProgressTimeoutMinutes { get; set; } = 10;

    public int FileAvailabilityTimeoutSeconds { get; set; } = 10;

    public int FileSizeStableSeconds { get; set; }

    public bool LogErrors { get; set; } = true;

    public bool NotifyOnErrors { get; set; }

    public string RecipientsOnErrors { get; set; } = string.Empty;

    public bool NotifyOnFilesWithoutInvoiceData { get; set; }

    public string RecipientsOnFilesWithoutInvoiceData { get; set; } = string.Empty;

    public bool NotifyOnNoMatch { get; set; }

    public string RecipientsOnNoMatch { get; set; } = string.Empty;

    public bool NotifyOnInvalidInvoices { get; set; }

    public string RecipientsOnInvalidInvoices { get; set; } = string.Empty;

    /// <summary>
    /// true, if messages for detected issues have been migrated
    /// </summary>
    public bool NoMatchNotificationMigrated { get; set; }

    public int ProfileInactivityDays
    {
      get => profileInactivityDays;
      // Out-of-range input is corrected rather than rejected: 0 becomes 1, 5000 becomes 3650, and
      // 45 stays 45.
      set => profileInactivityDays = Math.Clamp(value, 1, 3650);
    }

    public bool HighlightInactiveProfiles { get; set; } = true;

    public bool NotifyOnProfileInactivity { get; set; }

    public string RecipientsOnProfileInactivity { get; set; } = string.Empty;

    public bool LimitProcessingWindow { get; set; }

    /// <summary>
    /// Starts empty, so no weekday is selected until one is added.
    /// </summary>
    public HashSet<DayOfWeek> ProcessWeekdays { get; set; } = new HashSet<DayOfWeek>();

    /// <summary>
    /// Default start is 09:00 on the anchor date.
    /// </summary>
    public DateTime ProcessFrom { get; set; } = cDateForLimitProcessingWindow.AddHours(9);

    /// <summary>
    /// Default end is 17:00 on the anchor date.
    /// </summary>
    public DateTime ProcessTo { get; set; } = cDateForLimitProcessingWindow.AddHours(17);

    public bool MoveFilesCausingErrors { get; set; }
    public string PathForFilesCausingErrors { get; set; } = string.Empty;
    public bool MoveFilesNotMatchingFilterCriteria { get; set; }
    public string PathForFilesNotMatchingFilterCriteria { get; set; } = string.Empty;
    public bool MoveFilesWithoutInvoiceData { get; set; }
    public string PathForFilesWithoutInvoiceData { get; set; } = string.Empty;
    /// <summary>
    /// Each override list starts empty rather than null, so callers can enumerate or add without a
    /// null check.
    /// </summary>
    public List<MoveTargetOverride> IndividualFoldersForFilesCausingErrors { get; set; } = new List<MoveTargetOverride>();
    public List<MoveTargetOverride> IndividualFoldersForFilesNotMatchingFilterCriteria { get; set; } = new List<MoveTargetOverride>();
    public List<MoveTargetOverride> IndividualFoldersForFilesWithoutInvoiceData { get; set; } = new List<MoveTargetOverride>();

    public bool TreatMovedFilesAsAlreadyKnown { get; set; } = true;

    public bool TreatSameInvoiceContentAsAlreadyKnown { get; set; }

    public bool ExternalProcessorMode { get; set; }

    public int MalfunctionMinutes { get; set; } = 60;

    public bool ReportMalfunction { get; set; }

    public string RecipientsOnMalfunction { get; set; } = string.Empty;

    public int ExternalProcessorAliveTimeoutSeconds { get; set; } = 120;



    }
}
