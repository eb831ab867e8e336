/*
 * Builds a plain-text support report of the installation, service state, drive mappings, options
 * and recent profile changes. BuildConfigOverview writes five titled sections through
 * AppendSection, each produced by a delegate, so an exception in one section becomes an inline
 * note and the later sections still run. The sections read global singletons (Options.Instance,
 * DriveMappingResolver.Instance, ValidationEngine.Instance) and query the process and operating
 * system live, while the profile list comes from the caller. The drive-mapping section is split
 * into a method that gathers the data and a formatter that takes plain inputs, so the output can
 * be checked without touching real drives.
 */
using System.Diagnostics;
using System.Security.Principal;
using System.Text;

#pragma warning disable
#nullable disable

namespace MelroLia;

/// <summary>
/// Read-only configuration snapshots used when a support package is generated.
/// </summary>
public static class SupportConfigSummary
{
    /// <summary>
    /// Upper limit on active profiles that DescribeProfiles writes out in detail; any beyond it are
    /// reported only as a count.
    /// </summary>
    public const int MaxProfilesListed = 25;

    /// <summary>
    /// The sections always come in this order: environment, service, drive mappings, options,
    /// recent changes. A null profile list is accepted, because both profile helpers handle null.
    /// </summary>
    public static string BuildConfigOverview(IReadOnlyList<Profile> profiles)
    {
        StringBuilder sb = new();
        // Only the environment section uses the platform newline; the options section embeds
        // "\r\n" directly.
        string n = Environment.NewLine;
        AppendSection(sb, Langs.Lang.CfgSectEnvironment, () =>
        {
            string appDataDir = AppData.GetAppDataDirectory();
            // The eight slots are concatenated in order. Slot 1 stays empty unless AppData is on a
            // network path, so the warning and its leading newline appear only in that case.
            string[] lines = new string[8];
            lines[0] = "Installationspfad: " + AppContext.BaseDirectory + n
                + "AppData (Profil/Logs):  " + appDataDir;
            // A mapped-drive AppData deserves an upfront warning in the support report.
            lines[1] = AppData.IsNetworkPath(appDataDir)
                ? n + "AppData liegt auf einem NETZLAUFWERK -> Profil und globale Einstellungen wandern mit dem Update." : string.Empty;
            lines[2] = n;
            lines[3] = "Betriebssystem: ";
            lines[4] = Environment.OSVersion.VersionString;
            lines[5] = n;
            lines[6] = "Installierte Prozessor-Variante: ";
            lines[7] = ProcessorEnvironment.GetProfileEnvironmentDescription();
            return string.Concat(lines);
        });
        AppendSection(sb, Langs.Lang.CfgSectService, () =>
        {
            // The service is looked up by the processing executable's path under the install
            // directory. A null result leaves the not-installed text as the whole description.
            ProcessorServiceInfo installedService = ProcessorServiceLocator.FindIncludingMisconfigured(
                Path.Combine(AppContext.BaseDirectory, ProcessorEnvironment.ProcessingService.AppFileName));
            string serviceDescription = Langs.Lang.CfgSupportNotInstalled;
            if (installedService != null)
            {
                // The DelayedStart line is added only when it is true, and a null account is
                // printed as the unknown text.
                serviceDescription =
                    $"Service: {installedService.ServiceName}{Environment.NewLine}"
                    + $"StartMode: {installedService.StartMode}"
                    + (installedService.DelayedAutoStart ? $"{Environment.NewLine}DelayedStart: true" : string.Empty)
                    + $"{Environment.NewLine}Account: {installedService.Account ?? Langs.Lang.CfgUnknown}"
                    + $"{Environment.NewLine}ConfigState: {installedService.ConfigState}"
                    + $"{Environment.NewLine}IsRunning: " + (ProcessorServiceController.IsServiceRunning(installedService.ServiceName) ? "true" : "false");
            }

            // Two locks are checked: the named service mutex and the one used by the parameterless
            // overload. Each check reports whether the lock exists and whether this process holds
            // it, and FormatProcessingMutexHeldState turns that pair into one of three texts.
            bool hasServiceLock = ProcessingSingleInstanceLock.GetIsProcessingElsewhere(
                out bool serviceLockHeldByUs,
                ProcessingSingleInstanceLock.ServiceMutexName);
            bool hasPassiveLock = ProcessingSingleInstanceLock.GetIsProcessingElsewhere(
                out bool passiveLockHeldByUs);
            // Both alive checks use one captured timestamp, so they judge against the same
            // instant.
            DateTime utcNow = DateTime.UtcNow;
            return serviceDescription + Environment.NewLine
                + $"ExternalProcessorMode: {Options.Instance.Processing.ExternalProcessorMode}" + Environment.NewLine
                + "ServiceMutexHeld: " + FormatProcessingMutexHeldState(hasServiceLock, serviceLockHeldByUs)
                + " | PassiveMutexHeld: " + FormatProcessingMutexHeldState(hasPassiveLock, passiveLockHeldByUs) + Environment.NewLine
                + "ProcessorAlive: " + (ProcessorAliveMonitor.IsProcessorAlive(utcNow) ? "true" : "false")
                + " | SupervisorAlive: " + (ProcessorAliveMonitor.IsSupervisorAlive(utcNow) ? "true" : "false");
        });
        // The method group is passed directly, so a failure in the resolver is caught by
        // AppendSection like any other section.
        AppendSection(sb, "Laufwerkszuordnungen", BuildDriveMappingOverview);
        AppendSection(sb, Langs.Lang.CfgSectOptions, () =>
        {
            OptionsProcessing p = Options.Instance.Processing;
            OptionsReport r = Options.Instance.Report;
            OptionsBackup b = Options.Instance.Backup;
            OptionsGeneral g = Options.Instance.General;
            // The suffix appears only when the window is limited, for example " (06:00-18:00 Mo,
            // Tu)". The colon is escaped because ':' is otherwise a custom format separator.
            string processWindow = p.LimitProcessingWindow
                ? $" ({p.ProcessFrom:HH\\:mm}-{p.ProcessTo:HH\\:mm} {DescribeWeekdays(p.ProcessWeekdays)})"
                : string.Empty;
            // Recipient lists are reduced to counts. The backup directory and the central profile
            // file are reported only as configured or not, and the null-conditional Validation
            // reads print empty values when no Validation section exists.
            return
                $"CheckInterval: {p.CheckInterval} s\r\n" +
                $"LimitProcessingWindow: {p.LimitProcessingWindow}{processWindow}\r\n" +
                $"ReportMalfunction: {p.ReportMalfunction} | MalfunctionMinutes: {p.MalfunctionMinutes} -> {DescribeRecipients(p.RecipientsOnMalfunction)}\r\n" +
                $"NotifyOnErrors: {p.NotifyOnErrors} -> {DescribeRecipients(p.RecipientsOnErrors)}\r\n" +
                $"NotifyOnFilesWithoutInvoiceData: {p.NotifyOnFilesWithoutInvoiceData} -> {DescribeRecipients(p.RecipientsOnFilesWithoutInvoiceData)}\r\n" +
                $"NotifyOnNoMatch: {p.NotifyOnNoMatch} -> {DescribeRecipients(p.RecipientsOnNoMatch)}\r\n" +
                $"NotifyOnInvalidInvoices: {p.NotifyOnInvalidInvoices} -> {DescribeRecipients(p.RecipientsOnInvalidInvoices)}\r\n" +
                $"ProfileInactivityDays: {p.ProfileInactivityDays} | Highlight: {p.HighlightInactiveProfiles} | NotifyOnProfileInactivity: {p.NotifyOnProfileInactivity} -> {DescribeRecipients(p.RecipientsOnProfileInactivity)}\r\n" +
                $"MoveFilesCausingErrors: {p.MoveFilesCausingErrors} | NoMatch: {p.MoveFilesNotMatchingFilterCriteria} | NoInvoiceData: {p.MoveFilesWithoutInvoiceData}\r\n" +
                $"Target folder overrides active (errors/noFilterMatch/noInvoiceData): {MoveTargetFolder.GetOverrides(p, MoveTargetKind.Errors).Count}, " +
                $"{MoveTargetFolder.GetOverrides(p, MoveTargetKind.NoFilterMatch).Count}, " +
                $"{MoveTargetFolder.GetOverrides(p, MoveTargetKind.NoInvoiceData).Count}\r\n" +
                $"Target folders relative (errors/noFilterMatch/noInvoiceData): {MoveTargetFolder.IsRelative(p.PathForFilesCausingErrors)}, " +
                $"{MoveTargetFolder.IsRelative(p.PathForFilesNotMatchingFilterCriteria)}, " +
                $"{MoveTargetFolder.IsRelative(p.PathForFilesWithoutInvoiceData)}\r\n" +
                $"Validation configured: {Options.Instance.Validation?.Enabled} | Timeout: {Options.Instance.Validation?.TimeoutSeconds} s | MaxFindings: {Options.Instance.Validation?.MaxFindings} | PdfEnvelope: {Options.Instance.Validation?.CheckPdfEnvelope} | OriginalRuleTexts: {Options.Instance.Validation?.ShowOriginalRuleTexts}\r\n" +
                $"Validation available: {ValidationEngine.Instance.IsAvailable}\r\n" +
                $"SendReport: {r.SendReport} -> {DescribeRecipients(r.Recipients)}\r\n" +
                $"StoreReport: {r.StoreReport}\r\n" +
                $"CreateBackups: {b.CreateBackups} | BackupDirectory configured: {!string.IsNullOrWhiteSpace(b.BackupDirectory)}\r\n" +
                $"PasswordStorage: {g.PasswordStorageMode} | CentralProfiles configured: {!string.IsNullOrWhiteSpace(g.CentrallyManagedProfileFile)}";
        });
        // The profile summary and the activation history share one section, separated by a
        // newline.
        AppendSection(sb, Langs.Lang.CfgSectRecentChanges, () => DescribeProfiles(profiles) + Environment.NewLine
            + DescribeRecentActivationChanges(profiles, DateTime.UtcNow));
        return sb.ToString();
    }

    /// <summary>
    /// Collects activation and deactivation events from all profiles, keeps those no older than 30
    /// days before nowUtc, and returns at most the ten newest. A time equal to DateTime.MinValue
    /// counts as never set and is skipped. Events later than nowUtc give a negative difference and
    /// therefore pass the filter.
    /// </summary>
    public static string DescribeRecentActivationChanges(
        IEnumerable<Profile> profiles,
        DateTime nowUtc)
    {
        List<(DateTime TimeUtc, string Entry)> entries = new();

        // A null sequence is treated as empty, and null profiles or profiles without General are
        // skipped.
        foreach (Profile? profile in profiles ?? Enumerable.Empty<Profile>())
        {
            General? general = profile?.General;
            if (general == null)
                continue;

            if (general.LastActivationTime != DateTime.MinValue)
                entries.Add((TimeHelper.ToUtc(general.LastActivationTime),
                    "Profil " + general.Name + " aktiviert"));

            if (general.LastDeactivationTime != DateTime.MinValue)
                entries.Add((TimeHelper.ToUtc(general.LastDeactivationTime),
                    "Profil " + general.Name + " deaktiviert"));
        }

        // Example: with 12 events in the last 30 days and one 31 days old, the old one is dropped
        // and only the 10 newest remain. Times are converted back to local time for display.
        List<string> recentEntries = entries
            .Where(e => nowUtc - e.TimeUtc <= TimeSpan.FromDays(30))
            .OrderByDescending(e => e.TimeUtc)
            .Take(10)
            .Select(e => e.Entry + " - " + e.TimeUtc.ToLocalTime().ToString("dd.MM.yyyy HH:mm"))
            .ToList();

        // The title is joined directly to either the none text or the CRLF-separated entries.
        return Langs.Lang.CfgSupportActivationHistoryTitle + (recentEntries.Count == 0
            ? Langs.Lang.CfgNone
            : string.Join("\r\n", recentEntries));
    }

    /// <summary>
    /// A null list gives the not-loaded message instead of a count.
    /// </summary>
    public static string DescribeProfiles(IReadOnlyList<Profile> profiles)
    {
        if (profiles == null)
            return Langs.Lang.CfgSupportProfilesNotLoaded;

        int totalProfileCount = profiles.Count;
        // Only Active == true counts, so null profiles or profiles without General are included in
        // the total but never counted as active.
        List<Profile> activeProfiles = profiles.Where(profile => profile?.General?.Active == true).ToList();
        StringBuilder sb = new();
        sb.AppendLine(string.Format(Langs.Lang.CfgSupportActiveProfilesFmt, activeProfiles.Count, totalProfileCount));
        // Example: with 30 active profiles, 25 lines are written, followed by a "more" line
        // carrying 5.
        foreach (Profile profile in activeProfiles.Take(MaxProfilesListed))
        {
            // Null folders and blank paths are skipped. Each remaining path is shown as
            // configured, plus its expanded form when that differs.
            List<string> folders = (profile.MonitoredFolders?.Folders ?? new List<MonitoredFolder>())
                .Where(folder => folder != null && !string.IsNullOrWhiteSpace(folder.Path))
                .Select(folder => DescribeConfiguredPath(folder.Path, SafeExpandPath(folder.Path)) + (folder.IncludeSubfolders ? " +Unterordner" : string.Empty))
                .ToList();
            sb.AppendLine("- " + profile.General.Name + " | Modus: " + profile.General.ProcessingMode
                + " | Ordner: " + (folders.Count == 0 ? Langs.Lang.CfgNone : string.Join(", ", folders)));
        }

        if (activeProfiles.Count > MaxProfilesListed)
            sb.AppendLine(string.Format(Langs.Lang.CfgSupportMoreProfilesFmt, activeProfiles.Count - MaxProfilesListed));

        // TrimEnd removes the trailing newline left by AppendLine, so AppendSection's own
        // AppendLine does not leave a blank line.
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Shows only the quoted configured path when the resolved path is empty or equal ignoring
    /// case. Example: configured "%DATA%\in" resolving to "D:\in" prints both paths.
    /// </summary>
    public static string DescribeConfiguredPath(
        string configuredPath,
        string resolvedPath)
    {
        if (string.IsNullOrEmpty(resolvedPath) || string.Equals(configuredPath, resolvedPath, StringComparison.OrdinalIgnoreCase))
            return "'" + configuredPath + "'";

        return "'" + configuredPath + "' (aktuell aufgloest: '" + resolvedPath + "')";
    }

    /// <summary>
    /// Drive letters are process-local (especially for services). Export the
    /// table saved by the UI and the current process view, because UI and
    /// processing service can intentionally differ.
    /// </summary>
    public static string BuildDriveMappingOverview()
    {
        // Gathers live data and passes it on. Any exception thrown by the resolver calls reaches
        // the caller.
        return FormatDriveMappingOverview(
            DriveMappingResolver.Instance.GetMappingsSnapshot(),
            DriveMappingResolver.GetStoredTableTime(),
            DriveMappingResolver.QueryVisibleDrives(),
            DescribeCurrentProcessDriveContext());
    }

    /// <summary>Pure formatter so the support export is unit testable.</summary>
    public static string FormatDriveMappingOverview(
        IReadOnlyDictionary<string, string> storedMappings,
        DateTime? storedTableTime,
        IReadOnlyList<VisibleDrive> visibleDrives,
        string processDescription)
    {
        StringBuilder sb = new();
        // The table counts as absent only when there are no mappings and no stored time. A stored
        // time with zero mappings still prints the header with the zero-count text.
        int storedMappingCount = storedMappings?.Count ?? 0;
        if (storedMappingCount == 0 && storedTableTime == null)
        {
            sb.AppendLine(Langs.Lang.CfgSupportDriveMappingTableAbsent);
        }
        else
        {
            string timeInfo = storedTableTime == null
                ? string.Empty
                : "UI " + storedTableTime.Value.ToString("dd.MM.yyyy HH:mm");
            string countInfo;

            // Chooses the singular or plural text. For two or more mappings the number is
            // prefixed, for example "3" followed by the matches text.
            switch (storedMappingCount)
            {
                case 0:
                    countInfo = Langs.Lang.CfgDriveMappingsNoArgsMatch;
                    break;

                case 1:
                    countInfo = Langs.Lang.CfgDriveMappingNoArgMatch;
                    break;

                default:
                    countInfo = storedMappingCount + Langs.Lang.CfgDriveMappingNoArgMatches;
                    break;
            }

            sb.AppendLine(Langs.Lang.CfgSupportDriveTableTitle + timeInfo + Langs.Lang.CfgDriveMappingSeparator + countInfo);
            if (storedMappings != null)
            {
                // Sorting by drive key, ignoring case, keeps the export order stable between runs.
                foreach (KeyValuePair<string, string> mapping in storedMappings.OrderBy(pair => pair.Key, StringComparer.OrdinalIgnoreCase))
                    sb.AppendLine("  " + mapping.Key + Langs.Lang.CfgDriveMappingStoredLabelSeparator + mapping.Value);
            }
        }

        sb.AppendLine(Langs.Lang.CfgSupportCurrentProcessReality + processDescription + Langs.Lang.CfgDriveMappingRightParen);
        // A null or empty list of visible drives is reported as a read error rather than as "no
        // drives".
        if (visibleDrives == null || visibleDrives.Count == 0)
        {
            sb.AppendLine(Langs.Lang.CfgDriveMappingReadError);
        }
        else
        {
            foreach (VisibleDrive drive in visibleDrives)
                sb.AppendLine("  " + DescribeVisibleDrive(drive));
        }

        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Maps the drive type to a localized label. A null drive gives an empty string, so its line
    /// holds only the indentation.
    /// </summary>
    public static string DescribeVisibleDrive(VisibleDrive drive)
    {
        if (drive == null)
            return string.Empty;

        string state;

        switch (drive.Type)
        {
            case DriveType.Fixed:
                state = Langs.Lang.CfgSupportDriveTypeFixed;
                break;

            case DriveType.Network:
                state = Langs.Lang.CfgSupportDriveTypeNetwork;
                break;

            case DriveType.Removable:
                state = Langs.Lang.CfgSupportDriveTypeRemovable;
                break;

            case DriveType.CDRom:
                state = Langs.Lang.CfgSupportDriveTypeCdromDvd;
                break;

            case DriveType.Ram:
                state = Langs.Lang.CfgSupportDriveTypeRamDisk;
                break;

            case DriveType.NoRootDirectory:
                state = Langs.Lang.CfgSupportDriveTypePathMissing;
                break;

            default:
                state = Langs.Lang.CfgDriveMappingUnknown;
                break;
        }

        // A known UNC root is appended. A network drive without one gets an explicit note, and
        // other drive types show only the letter and the state.
        if (!string.IsNullOrEmpty(drive.UncRoot))
            return drive.Letter + Langs.Lang.CfgDriveMappingStoredLabelSeparator + state + ": " + drive.UncRoot;

        return drive.Type == DriveType.Network
            ? drive.Letter + Langs.Lang.CfgDriveMappingStoredLabelSeparator + state + Langs.Lang.CfgSupportDriveNoUncGiven
            : drive.Letter + Langs.Lang.CfgDriveMappingStoredLabelSeparator + state;
    }

    public static string DescribeRecipients(string recipients)
    {
        // Counts non-blank entries separated by ';' or ','. Example: "a@x; ,b@y" splits into
        // "a@x", " ", "b@y", and the blank entry is filtered out, giving 2.
        int count = (recipients ?? string.Empty).Split(
            new[] { ';', ',' },
            StringSplitOptions.RemoveEmptyEntries).Count(s => !string.IsNullOrWhiteSpace(s));
        return count > 0 ? $"{count} Empfaenger"
                         : Langs.Lang.CfgSupportRecipientsNone;
    }

    private static string FormatProcessingMutexHeldState(bool lockExists, bool heldByUs)
    {
        // Holding the lock ourselves takes precedence over the lock merely existing.
        if (heldByUs) return Langs.Lang.CfgSupportMutexByUs;
        return lockExists ? Langs.Lang.CfgSupportMutexBySomeoneElse : Langs.Lang.CfgSupportMutexNo;
    }

    private static string DescribeWeekdays(HashSet<DayOfWeek> weekdays)
    {
        if (weekdays == null || weekdays.Count == 0)
            return Langs.Lang.CfgNone;

        // (day + 6) % 7 maps Monday to 0 and Sunday to 6, so days are listed Monday first. Each
        // day is shortened to the first two letters of its enum name, for example "Mo".
        return string.Join(", ", weekdays.OrderBy(day => ((int)day + 6) % 7)
            .Select(day => day.ToString().Substring(0, 2)));
    }

    /// <summary>
    /// Any exception during expansion falls back to the raw path, so one bad folder entry does not
    /// fail the whole profiles section.
    /// </summary>
    private static string SafeExpandPath(string path)
    {
        try
        {
            return Watcher.ExpandPath(path);
        }
        catch
        {
            return path;
        }
    }

    private static string DescribeCurrentProcessDriveContext()
    {
        // Each value starts as an unknown text and is filled by its own try block, so one failing
        // query does not lose the others.
        string processName = Langs.Lang.CfgUnknown;
        string sessionId = Langs.Lang.CfgDriveMappingUnknown;

        try
        {
            using Process currentProcess = Process.GetCurrentProcess();
            processName = currentProcess.ProcessName;
            // Session 0 is printed as the non-interactive text instead of the number.
            sessionId = currentProcess.SessionId == 0
                ? Langs.Lang.CfgSupportDriveNonInteractiveSessionSuffix
                : currentProcess.SessionId.ToString();
        }
        catch { }

        string identity = Langs.Lang.CfgUnknown;
        try
        {
            identity = Environment.UserDomainName + Path.DirectorySeparatorChar + Environment.UserName;
        }
        catch { }

        string elevation = Langs.Lang.CfgDriveMappingUnknown;
        try
        {
            // Elevation is checked only on Windows; on other platforms it stays unknown.
            if (OperatingSystem.IsWindows())
            {
                using WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
                elevation = new WindowsPrincipal(currentIdentity).IsInRole(WindowsBuiltInRole.Administrator)
                    ? Langs.Lang.CfgElevationElevated : Langs.Lang.CfgElevationStandard;
            }
        }
        catch { }

        // The mode comes from the resolver's IsInteractive flag, not from the session id above.
        string mode = DriveMappingResolver.Instance.IsInteractive
            ? Langs.Lang.CfgSupportDriveContextInteractive
            : Langs.Lang.CfgSupportDriveContextNonInteractive;

        return processName
            + Langs.Lang.CfgSupportDriveIdentitySeparator + identity
            + Langs.Lang.CfgSupportDriveSessionIdMiddle + sessionId
            + Langs.Lang.CfgSupportDriveSeparator + elevation + Langs.Lang.CfgDriveMappingSeparator + mode;
    }

    /// <summary>
    /// Writes a "=== title ===" header, then the content. If the provider throws, the exception
    /// message is written in place of the content.
    /// </summary>
    private static void AppendSection(
        StringBuilder stringBuilder,
        string title,
        Func<string> contentProvider)
    {
        stringBuilder.AppendLine("=== " + title + " ===");
        try
        {
            stringBuilder.AppendLine(contentProvider());
        }
        catch (Exception ex)
        {
            stringBuilder.AppendLine(Langs.Lang.CfgSupportNotAvailable + ex.Message + Langs.Lang.CfgDriveMappingRightParen);
        }

        // The blank separator line is written even after a failed section, so the next header
        // stays visually separate.
        stringBuilder.AppendLine();
    }
}
