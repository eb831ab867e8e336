/*
 * Backs the main window. It shows the processing profiles from AppData.Store and up to 5000
 * entries from AppData.Log, split over four log tabs. It also shows the processor's status,
 * malfunction and mail-failure hints, licence state and update availability. The view first
 * assigns the dialog delegates and then calls Start. Start loads everything once and runs Reload
 * every two seconds; Reload rebuilds a part only when its file stamp or value has changed.
 * _allProfiles and _allLog hold the unfiltered data, and Profiles and the four tab collections are
 * filtered copies rebuilt from them. Commands mostly forward to a delegate and do nothing when it
 * is unset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AutomaticZugferdGenerator.Services;
using AutomaticZugferdGenerator.Localization;
using PrisaRel;

namespace AutomaticZugferdGenerator.ViewModels;

public partial class MainWindowViewModel : ViewModelBase
{
    /// <summary>
    /// Starts as the plain app name; RefreshLicenseState appends licence details after a separator.
    /// </summary>
    [ObservableProperty] private string _title = AppData.AppNamePlusVersion;
    [ObservableProperty] private ProfileItemViewModel? _selectedProfile;
    [ObservableProperty] private string _profileStatusText = string.Empty;
    /// <summary>
    /// Seeded with a count of 0 so the label has text before the first load; ApplyLogFilter
    /// replaces it with 1 or 0 for an active filter.
    /// </summary>
    [ObservableProperty] private string _logFilterText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR7, 0);
    /// <summary>
    /// Seeded with 0 entries; ApplyLogFilter later writes the real total of loaded entries.
    /// </summary>
    [ObservableProperty] private string _logEntriesText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR5, 0);
    [ObservableProperty] private string _statusBarText = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRD);
    /// <summary>
    /// Mirrors the processor liveness from the last Reload; Reload compares the new reading against
    /// it to decide whether the status bar must be rebuilt.
    /// </summary>
    [ObservableProperty] private bool _isProcessingActive;
    [ObservableProperty] private string _filterText = string.Empty;
    [ObservableProperty] private bool _showMatchesOnly;
    [ObservableProperty] private bool _selectMatches;
    [ObservableProperty] private bool _showFirstSteps;
    [ObservableProperty] private bool _hasLockedProfiles;
    [ObservableProperty] private string _lockedHintText = string.Empty;
    /// <summary>
    /// Sum of pending training reviews over all loaded profiles; Reload compares against it so the
    /// button text is re-formatted only when the number changes.
    /// </summary>
    [ObservableProperty] private int _reviewCount;
    [ObservableProperty] private string _reviewButtonText = string.Empty;
    [ObservableProperty] private bool _hasReviewItems;
    [ObservableProperty] private string _deliveredTabHeader = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYX);
    [ObservableProperty] private string _reviewTabHeader = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYL);
    [ObservableProperty] private string _rejectedTabHeader = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYW);
    [ObservableProperty] private string _otherTabHeader = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JZ0);
    [ObservableProperty] private int _selectedLogTabIndex;
    [ObservableProperty] private string _logQuickSearch = string.Empty;
    /// <summary>
    /// When set, the quick search is compiled as a case-insensitive regular expression instead of
    /// being split into words.
    /// </summary>
    [ObservableProperty] private bool _logSearchRegex;
    /// <summary>
    /// Set when the regular expression does not compile; the search then falls back to LogFilter
    /// alone.
    /// </summary>
    [ObservableProperty] private bool _logSearchHasError;
    [ObservableProperty] private string _logSearchResultSummary = string.Empty;
    [ObservableProperty] private bool _isOrderButtonVisible;
    [ObservableProperty] private bool _showLicenseWarning;
    [ObservableProperty] private bool _showLicenseExpiryUpcoming;
    [ObservableProperty] private string _licenseWarningText = string.Empty;
    [ObservableProperty] private string _licenseExpiryUpcomingText = string.Empty;
    [ObservableProperty] private string _statusBarToolTip = string.Empty;
    [ObservableProperty] private bool _hasDrafts;
    [ObservableProperty] private string _draftsButtonText = string.Empty;

    // True when the warning opens the order page (expired purchase) instead of the registration (expired demo).
    private bool _licenseWarningOpensOrderPage;

    /// <summary>
    /// Visible, filtered subset of _allProfiles, in the same order; ApplyProfileFilter clears and
    /// refills it.
    /// </summary>
    public ObservableCollection<ProfileItemViewModel> Profiles { get; } = new();
    /// <summary>
    /// Entries with TabIndex 0; the other three collections take indexes 1, 2 and 3, so an entry
    /// with any other index appears in no tab.
    /// </summary>
    public ObservableCollection<LogEntryViewModel> DeliveredEntries { get; } = new();
    public ObservableCollection<LogEntryViewModel> ReviewEntries { get; } = new();
    public ObservableCollection<LogEntryViewModel> RejectedEntries { get; } = new();
    public ObservableCollection<LogEntryViewModel> OtherEntries { get; } = new();
    /// <summary>
    /// Kept across reloads; ApplyLogFilter checks it before the quick search.
    /// </summary>
    public LogFilter LogFilter { get; } = new();

    /// <summary>
    /// Source list that is replaced as a whole by LoadProfiles; commands that act on all profiles
    /// iterate this list, so profiles hidden by the filter are included.
    /// </summary>
    private List<ProfileItemViewModel> _allProfiles = new();
    /// <summary>
    /// Unfiltered log entries, at most 5000, reversed from the order AppData.Log.Read returns them.
    /// </summary>
    private List<LogEntryViewModel> _allLog = new();
    /// <summary>
    /// Last store write time already loaded; Save updates it too, so the next tick does not reload
    /// profiles the window just wrote.
    /// </summary>
    private DateTime _profilesStamp = DateTime.MinValue;
    /// <summary>
    /// Total byte length of all monthly log files at the last load; -1 cannot match a real sum, and
    /// only a change in that total triggers a log reload.
    /// </summary>
    private long _logStamp = -1;
    /// <summary>
    /// Last licence-wait reading, compared in Reload like IsProcessingActive.
    /// </summary>
    private bool _waitingForLicense;
    /// <summary>
    /// Last external processor state; Unknown whenever the processor is not external.
    /// </summary>
    private ExternalProcessorState _externalState = ExternalProcessorState.Unknown;
    /// <summary>
    /// Created in Start; Stop halts it.
    /// </summary>
    private Avalonia.Threading.DispatcherTimer? _timer;

    /// <summary>
    /// Nothing is loaded here; data appears only after Start.
    /// </summary>
    public MainWindowViewModel()
    {
    }

    // Status text for a processor that runs in an external service; unknown states fall back to the idle text.
    private static string ExternalStatusText(ExternalProcessorState state) => state switch
    {
        ExternalProcessorState.Service => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQO7X6H91_SJB8159KMZZ79),
        ExternalProcessorState.Restarting => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQO7OW9PDK_M_WS8DZZNP5RA9KXJI),
        ExternalProcessorState.OtherInstance => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOEO1_LYQFUIR4HF10UOUGOP8C),
        ExternalProcessorState.OtherProcess => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOIDLE),
        ExternalProcessorState.Orphan => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOERROR),
        _ => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_Z45AP_9VSVQOUEJDP4MV6KSOI3_D_17XG9Y)
    };

    // PID, session and parent process of the running processor; empty without a heartbeat.
    private static string ProcessorToolTip(ProcessorService.HeartbeatInfo? beat)
    {
        // A missing heartbeat or a non-positive Pid both count as no processor, so the tooltip is
        // cleared.
        if (beat == null || beat.Pid <= 0) return string.Empty;
        // Three formats: a service shows Pid and session; a process without a parent (ParentPid
        // not positive) shows the same two values with its own text; otherwise the parent Pid is
        // added.
        return beat.IsService
            ? UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_EEQ02XD6RMMR0AN1L97F5CNZMU, beat.Pid, beat.Session)
            : beat.ParentPid <= 0
                ? UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_94PA5XEDNCDEMH025082NCCZKS, beat.Pid, beat.Session)
                : UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_2V5BZFBA_CBZ6LY81QOY3NJ62ZZ0UXDT0ZS, beat.Pid, beat.Session, beat.ParentPid);
    }

    /// <summary>
    /// Set by the view. The bool is true for a new profile (NewProfile, DuplicateProfile) and false
    /// for an edit. Its result decides only for new profiles whether the list is reloaded and the
    /// profile selected.
    /// </summary>
    public Func<ProcessingProfile, bool, Task<bool>>? EditProfileDialog { get; set; }
    /// <summary>
    /// Takes a title and a message and resolves to true to go on; while it is null, the delete and
    /// clear commands return without acting.
    /// </summary>
    public Func<string, string, Task<bool>>? ConfirmDialog { get; set; }
    /// <summary>
    /// Title and message; when null, messages are skipped, but PassesDemoProfileLimitAsync still
    /// returns false when blocked.
    /// </summary>
    public Func<string, string, Task>? InfoDialog { get; set; }
    public Func<string, string, Task>? ShowVisualReceiptDialog { get; set; }
    public Func<Task>? OpenOptionsDialog { get; set; }
    public Func<Task>? OpenAboutDialog { get; set; }
    public Func<Task>? OpenVersionHistoryDialog { get; set; }
    public Func<Task>? OpenReviewDialog { get; set; }
    public Func<Task>? OpenDraftsDialog { get; set; }
    /// <summary>
    /// Set by Reload from the drafts on disk. It raises no change notification itself, so the view
    /// follows DraftsButtonText and HasDrafts.
    /// </summary>
    public int DraftCount { get; private set; }
    public Func<Task>? ValidateInvoiceDialog { get; set; }
    public Func<Task>? OpenLogFilterDialog { get; set; }
    public Func<Task>? ExportCsvDialog { get; set; }
    public Func<Task>? CreateExcelDialog { get; set; }
    public Func<string, Task>? CopyToClipboard { get; set; }
    public Action? ExitApp { get; set; }
    public Func<Task>? OpenRegistrationDialog { get; set; }
    public Func<Task>? BackupNowDialog { get; set; }
    public Func<Task>? RestoreBackupDialog { get; set; }
    public Func<Task>? SupportBackupDialog { get; set; }
    public Func<SupportConcern, LogEntryViewModel?, Task>? SupportRequestDialog { get; set; }
    public Func<LogEntryViewModel, Task>? RejectionHelpDialog { get; set; }
    public Func<Task>? ImportProfilePackageDialog { get; set; }
    public Func<ProcessingProfile, Task>? ExportProfilePackageDialog { get; set; }
    public Func<Task>? ImportProfilesDialog { get; set; }
    public Func<IReadOnlyList<ProcessingProfile>, Task>? ExportProfilesDialog { get; set; }

    /// <summary>
    /// Exposes the current unfiltered list; LoadLog replaces the list, so a caller holding the
    /// returned sequence keeps the old one.
    /// </summary>
    public IEnumerable<LogEntryViewModel> AllLogEntries => _allLog;

    // Once per calendar day.
    private DateTime _lastPruneDay = DateTime.MinValue;

    /// <summary>
    /// Runs at Start and from the timer on the first tick of each new day, using the retention days
    /// from the options.
    /// </summary>
    private void PruneLog()
    {
        // Advances even when the pass throws — a broken retention rule must
        // not retry on every single two-second tick.
        _lastPruneDay = DateTime.Today;
        // A failing prune is written to ErrorLog and does not stop Start or the tick.
        try { AppData.Log.Prune(AppData.Options.LogRetentionDays); }
        catch (Exception ex) { ErrorLog.Write(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYM, ex); }
    }

    /// <summary>
    /// The order matters. The watchdog time is set first, then the log is pruned, everything is
    /// force-loaded and the licence state is shown, and only then does polling start.
    /// </summary>
    public void Start()
    {
        // Set before the first Reload, because Reload calls CheckMalfunction, which passes this
        // time to MalfunctionDetector.Evaluate; unset it would be DateTime.MinValue.
        _watchdogStartedUtc = DateTime.UtcNow;
        PruneLog();
        Reload(force: true);
        RefreshLicenseState();
        // Posted to the UI thread so the bound licence properties change there whatever thread
        // raises the event. If the manager throws, start-up goes on without licence change events.
        try { AZGLManager.Instance.LicenseChanged += (_, _) => Avalonia.Threading.Dispatcher.UIThread.Post(RefreshLicenseState); } catch { }
        // A DispatcherTimer ticks on the UI thread, so Reload can change the observable
        // collections directly.
        _timer = new Avalonia.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        _timer.Tick += (_, _) =>
        {
            // Comparing to _lastPruneDay makes the first tick after midnight prune once that day.
            if (DateTime.Today != _lastPruneDay) PruneLog();
            Reload(false);
        };
        _timer.Start();
    }

    /// <summary>
    /// Only the polling timer stops; the update timer from TriggerUpdateCheck is separate.
    /// </summary>
    public void Stop() => _timer?.Stop();

    /// <summary>
    /// Each section rebuilds only when its stamp or value changed, and force rebuilds every
    /// section. An exception stops the remaining sections for this pass.
    /// </summary>
    public void Reload(bool force)
    {
        try
        {
            var profilesStamp = AppData.Store.LastWriteUtc;
            // The store's last write time stands for all profiles, so any saved profile reloads
            // the whole list.
            if (force || profilesStamp != _profilesStamp)
            {
                _profilesStamp = profilesStamp;
                // Profiles load before the log so LoadLog can look up profile colours.
                // ApplyLastApplication here still sees the old log, and LoadLog runs it again with
                // the new one.
                LoadProfiles();
            }

            // Example: month files of 10,240 and 4,096 bytes give 14,336. An appended entry grows
            // the sum and triggers LoadLog, and a freshly created month file changes it as well.
            var logStamp = AppData.Log.MonthFiles().Sum(f => new FileInfo(f).Length);
            if (force || logStamp != _logStamp)
            {
                _logStamp = logStamp;
                LoadLog();
            }

            // Computed from the in-memory profile models.
            var reviewCount = _allProfiles.Sum(p => TrainingReview.Pending(p.Profile).Count);
            // A forced reload re-formats the text even when the count is unchanged, for example
            // after the culture changed in the options.
            if (reviewCount != ReviewCount || force)
            {
                ReviewCount = reviewCount;
                ReviewButtonText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXT, reviewCount);
                HasReviewItems = reviewCount > 0;
            }
            // Counted from AppData.Root on every tick; the text is rebuilt only on change or
            // force.
            var drafts = EmailDrafts.Count(AppData.Root);
            if (drafts != DraftCount || force)
            {
                DraftCount = drafts;
                DraftsButtonText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JX8, drafts);
                HasDrafts = drafts > 0;
            }

            // Screenshot mode reports a running processor; otherwise a heartbeat within the last
            // 15 seconds counts as alive.
            var alive = Program.IsScreenshotMode || ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(15));
            // Only read while alive, so a stale licence-wait marker from a stopped processor has
            // no effect.
            var waitingForLicense = alive && ProcessorService.IsWaitingForLicense(AppData.Root);
            // The malfunction and mail checks run on every tick, outside the change detection
            // below.
            CheckMalfunction(alive, waitingForLicense);
            CheckMailFailure();
            // Outside external mode the state is fixed at Unknown, so a stale external state
            // cannot make the comparison below fire.
            var external = AppManager.Instance.IsExternal
                ? AppManager.Instance.ExternalState
                : ExternalProcessorState.Unknown;
            if (alive != IsProcessingActive || waitingForLicense != _waitingForLicense
                || external != _externalState || force)
            {
                IsProcessingActive = alive;
                _waitingForLicense = waitingForLicense;
                _externalState = external;
                // Priority order: waiting for a licence first, then running (external state text,
                // or the check interval in seconds), then AppManager's last error, else the
                // default stopped text.
                StatusBarText = waitingForLicense
                    ? UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRV)
                    : alive
                        ? (AppManager.Instance.IsExternal ? ExternalStatusText(external) : UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXC, AppData.Options.CheckIntervalSeconds))
                        : AppManager.Instance.LastError ?? UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRM);
                // The heartbeat is read only while alive; a stopped processor clears the tooltip.
                StatusBarToolTip = alive ? ProcessorToolTip(ProcessorService.ReadHeartbeat(AppData.Root)) : string.Empty;
            }
        }
        catch (Exception ex)
        {
            // The message stays until a later tick detects a status change or a forced reload
            // rewrites the text.
            StatusBarText = ex.Message;
        }
    }

    /// <summary>
    /// The selection is restored by profile Id, because every item view model is rebuilt from the
    /// store.
    /// </summary>
    private void LoadProfiles()
    {
        var selectedId = SelectedProfile?.Profile.Id;
        // Each item receives a callback that persists its profile through Save.
        _allProfiles = AppData.Store.Load().Select(p => new ProfileItemViewModel(p, item => Save(item.Profile))).ToList();
        ApplyLastApplication();
        ApplyProfileFilter();
        // Falls back to the first visible profile when the old one was deleted or filtered out;
        // with an empty list the selection becomes null.
        SelectedProfile = Profiles.FirstOrDefault(p => p.Profile.Id == selectedId) ?? Profiles.FirstOrDefault();
        // Active count first, then total, e.g. 3 of 5 profiles active.
        ProfileStatusText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNI, _allProfiles.Count(p => p.Active), _allProfiles.Count);
        ShowFirstSteps = _allProfiles.Count == 0;
        var locked = _allProfiles.Where(p => p.IsLocked).ToList();
        HasLockedProfiles = locked.Count > 0;
        // One locked profile gets a fixed text, several get a text with the count, none gets an
        // empty hint.
        LockedHintText = locked.Count == 1
            ? UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO7)
            : locked.Count > 1 ? UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO0, locked.Count) : string.Empty;
    }

    /// <summary>Takes each profile's last application time from its processed log entries.</summary>
    private void ApplyLastApplication()
    {
        // Uses exact, case-sensitive name equality and only Delivered or Rejected entries.
        // Example: entries at 09:00 and 14:30 give 14:30, and no entries give DateTime.MinValue
        // through DefaultIfEmpty.
        foreach (var profile in _allProfiles)
        {
            var last = _allLog
                .Where(e => e.Entry.Profile == profile.Name && (e.Outcome == FileOutcome.Delivered || e.Outcome == FileOutcome.Rejected))
                .Select(e => e.Entry.Time).DefaultIfEmpty(DateTime.MinValue).Max();
            profile.LastApplicationRaw = last;
            profile.RefreshAll();
        }
    }

    private void ApplyProfileFilter()
    {
        // Trimmed, so a filter of only spaces counts as empty.
        var filter = FilterText.Trim();
        Profiles.Clear();
        // Profiles are matched case-insensitively on name, comment or monitored folders text, and
        // are added in _allProfiles order.
        foreach (var profile in _allProfiles)
        {
            // The filter only narrows the list when only matches are to be shown;
            // otherwise every profile stays visible.
            var visible = filter.Length == 0
                || profile.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)
                || profile.Comment.Contains(filter, StringComparison.OrdinalIgnoreCase)
                || profile.MonitoredFoldersText.Contains(filter, StringComparison.OrdinalIgnoreCase)
                || !ShowMatchesOnly || filter.Length == 0;
            if (visible) Profiles.Add(profile);
        }
        // Selects the first match when matches are to be selected. MatchingProfiles checks only
        // name and comment, so a profile that matches only by folder is shown but not selected.
        if (SelectMatches && filter.Length > 0)
        {
            var first = MatchingProfiles().FirstOrDefault();
            if (first != null) SelectedProfile = first;
        }
    }

    /// <summary>
    /// The filter text, the matches-only switch and the select-matches switch each rerun the whole
    /// filter.
    /// </summary>
    partial void OnFilterTextChanged(string value) => ApplyProfileFilter();

    partial void OnShowMatchesOnlyChanged(bool value) => ApplyProfileFilter();

    partial void OnSelectMatchesChanged(bool value) => ApplyProfileFilter();

    /// <summary>Profiles matching the filter text.</summary>
    public IEnumerable<ProfileItemViewModel> MatchingProfiles()
    {
        var filter = FilterText.Trim();
        // An empty filter yields no profiles rather than all; the search runs over the visible
        // Profiles, not _allProfiles.
        return filter.Length == 0
            ? Enumerable.Empty<ProfileItemViewModel>()
            : Profiles.Where(p => p.Name.Contains(filter, StringComparison.OrdinalIgnoreCase)
                || p.Comment.Contains(filter, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Called through each item's save callback.
    /// </summary>
    private void Save(ProcessingProfile p)
    {
        AppData.Store.Save(p);
        // The stamp is taken after the write, so the next tick sees no change and keeps the
        // existing item objects and selection.
        _profilesStamp = AppData.Store.LastWriteUtc;
        // Recomputed here because the callback may follow an Active switch that changes the active
        // count.
        ProfileStatusText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNI, _allProfiles.Count(x => x.Active), _allProfiles.Count);
    }

    private void LoadLog()
    {
        // Keys ignore case. Two profile names that differ only in case make ToDictionary throw,
        // and Reload shows that message in the status bar.
        var colors = _allProfiles.ToDictionary(p => p.Name, p => p.ProfileColorBrush, StringComparer.OrdinalIgnoreCase);
        // An entry whose profile is not loaded gets a null brush.
        _allLog = AppData.Log.Read(5000).Select(e => new LogEntryViewModel(e, colors.TryGetValue(e.Profile, out var b) ? b : null)).ToList();
        _allLog.Reverse();
        // Runs now that the fresh log is loaded, so the last application times match it.
        ApplyLastApplication();
        ApplyLogFilter();
    }

    public void ApplyLogFilter()
    {
        // rx stays null in plain search mode and when the pattern is invalid.
        Regex? rx = null;
        LogSearchHasError = false;
        var search = LogQuickSearch.Trim();
        if (search.Length > 0 && LogSearchRegex)
        {
            // An invalid pattern throws here; the error flag is set instead of filtering by it.
            try { rx = new Regex(search, RegexOptions.IgnoreCase); }
            catch { LogSearchHasError = true; }
        }
        // In plain mode every word has to occur, ignoring case: "acme invoice" matches only
        // entries whose search text contains both. After a regex error the word list is empty and
        // All is true, so only LogFilter filters.
        var words = search.Length > 0 && rx == null && !LogSearchHasError
            ? search.Split(' ', StringSplitOptions.RemoveEmptyEntries) : Array.Empty<string>();
        var shown = _allLog.Where(e =>
        {
            // The structured filter runs before the text search, so a text match cannot bring back
            // an entry it excludes.
            if (!LogFilter.Passes(e.Entry)) return false;
            if (rx != null) return rx.IsMatch(e.SearchText);
            return words.All(w => e.SearchText.Contains(w, StringComparison.OrdinalIgnoreCase));
        }).ToList();
        // The tabs are filled from one materialized list, so every tab reflects the same filter
        // pass.
        Fill(DeliveredEntries, shown.Where(e => e.TabIndex == 0));
        Fill(ReviewEntries, shown.Where(e => e.TabIndex == 1));
        Fill(RejectedEntries, shown.Where(e => e.TabIndex == 2));
        Fill(OtherEntries, shown.Where(e => e.TabIndex == 3));
        // Each header is the tab label, then the visible count between two fixed strings; the
        // counts are read after Fill.
        DeliveredTabHeader = $"{UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYX)}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIA}{DeliveredEntries.Count}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIX}";
        ReviewTabHeader = $"{UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYL)}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIA}{ReviewEntries.Count}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIX}";
        RejectedTabHeader = $"{UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JYW)}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIA}{RejectedEntries.Count}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIX}";
        OtherTabHeader = $"{UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JZ0)}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIA}{OtherEntries.Count}{Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JIX}";
        // Counts every loaded entry, not just the shown ones.
        LogEntriesText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR5, _allLog.Count);
        LogFilterText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR7, LogFilter.IsActive ? 1 : 0);
        // The summary of shown against total appears only while a search or filter narrows the
        // list.
        LogSearchResultSummary = search.Length > 0 || LogFilter.IsActive
            ? UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOE, shown.Count, _allLog.Count)
            : string.Empty;
    }

    partial void OnLogQuickSearchChanged(string value) => ApplyLogFilter();

    partial void OnLogSearchRegexChanged(bool value) => ApplyLogFilter();

    /// <summary>
    /// Clearing and re-adding raises one change notification per item; the target keeps its
    /// identity, so bindings stay attached.
    /// </summary>
    private static void Fill(ObservableCollection<LogEntryViewModel> target, IEnumerable<LogEntryViewModel> items)
    {
        target.Clear();
        foreach (var item in items) target.Add(item);
    }

    [RelayCommand]
    private async Task NewProfile()
    {
        if (EditProfileDialog == null) return;
        // Counts profiles freshly from the store, not from _allProfiles, so a profile saved since
        // the last tick is counted.
        if (!await PassesDemoProfileLimitAsync(AppData.Store.Load().Count)) return;
        var profile = new ProcessingProfile { Name = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JS1), CreationTime = DateTime.Now };
        // A true result reloads and selects the new profile by Id; otherwise nothing changes.
        if (await EditProfileDialog(profile, true))
        {
            Reload(force: true);
            SelectedProfile = Profiles.FirstOrDefault(x => x.Profile.Id == profile.Id);
        }
    }

    [RelayCommand]
    private async Task EditProfile()
    {
        if (EditProfileDialog == null || SelectedProfile == null) return;
        var id = SelectedProfile.Profile.Id;
        // The dialog result is ignored; the reload below runs either way and refreshes the list
        // after a cancel too.
        await EditProfileDialog(SelectedProfile.Profile, false);
        Reload(force: true);
        // Selection becomes null if the edited profile is now hidden by the filter.
        SelectedProfile = Profiles.FirstOrDefault(x => x.Profile.Id == id);
    }

    [RelayCommand]
    private async Task DuplicateProfile()
    {
        if (SelectedProfile == null || EditProfileDialog == null) return;
        if (!await PassesDemoProfileLimitAsync(AppData.Store.Load().Count)) return;
        // The copy gets a new 32-digit hex Id, a suffixed name and a new creation time. It starts
        // unlocked, without a lock reason and disabled.
        var copy = SelectedProfile.Profile.Clone();
        copy.Id = Guid.NewGuid().ToString("N");
        copy.Name += UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JX9);
        copy.CreationTime = DateTime.Now;
        copy.Locked = false;
        copy.LockReason = string.Empty;
        copy.Enabled = false;
        if (await EditProfileDialog(copy, true))
        {
            Reload(force: true);
            SelectedProfile = Profiles.FirstOrDefault(x => x.Profile.Id == copy.Id);
        }
    }

    [RelayCommand]
    private void ActivateProfile()
    {
        if (SelectedProfile != null) SelectedProfile.Active = true;
    }

    [RelayCommand]
    private void DeactivateProfile()
    {
        if (SelectedProfile != null) SelectedProfile.Active = false;
    }

    [RelayCommand]
    private void ActivateAllProfiles()
    {
        // Includes profiles hidden by the filter.
        foreach (var profile in _allProfiles)
            profile.Active = true;
    }

    [RelayCommand]
    private void DeactivateAllProfiles()
    {
        foreach (var profile in _allProfiles)
            profile.Active = false;
    }

    [RelayCommand]
    private async Task DeleteProfile()
    {
        if (SelectedProfile == null || ConfirmDialog == null) return;
        // The message carries the profile name; declining leaves everything as it is.
        if (!await ConfirmDialog(UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXU), UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVD, SelectedProfile.Name))) return;
        AppData.Store.Delete(SelectedProfile.Profile);
        Reload(force: true);
    }

    [RelayCommand]
    private async Task DeleteAllProfiles()
    {
        if (_allProfiles.Count == 0 || ConfirmDialog == null) return;
        if (!await ConfirmDialog(UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXU), UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVL))) return;
        // Deletes every loaded profile, including ones hidden by the filter, after a single
        // confirmation.
        foreach (var profile in _allProfiles)
            AppData.Store.Delete(profile.Profile);
        Reload(force: true);
    }

    /// <summary>
    /// added is the number of profiles about to be created; imports pass result.Added.
    /// </summary>
    private async Task<bool> PassesDemoProfileLimitAsync(int currentCount, int added = 1)
    {
        // Screenshot mode skips the limit.
        if (Program.IsScreenshotMode) return true;
        bool purchased;
        // If the licence manager throws, the licence counts as not purchased, so the limit
        // applies.
        try { purchased = AZGLManager.Instance.IsPurchased; }
        catch { purchased = false; }
        // LicenseDisplay.CanAddProfiles decides from purchase state, current count and added
        // count.
        if (LicenseDisplay.CanAddProfiles(purchased, currentCount, added)) return true;
        if (InfoDialog != null) await InfoDialog(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JWO, UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXA));
        return false;
    }

    /// <summary>
    /// Public entry for other windows that create profiles.
    /// </summary>
    public Task<bool> CheckDemoProfileLimitAsync(int currentCount, int added = 1) => PassesDemoProfileLimitAsync(currentCount, added);

    [RelayCommand]
    private async Task ImportProfilePackage()
    {
        if (ImportProfilePackageDialog != null) await ImportProfilePackageDialog();
    }

    [RelayCommand]
    private async Task ExportProfilePackage()
    {
        if (SelectedProfile != null && ExportProfilePackageDialog != null) await ExportProfilePackageDialog(SelectedProfile.Profile);
    }

    [RelayCommand]
    private async Task ImportProfiles()
    {
        if (ImportProfilesDialog != null) await ImportProfilesDialog();
    }

    [RelayCommand]
    private async Task ExportProfiles()
    {
        if (ExportProfilesDialog != null) await ExportProfilesDialog(_allProfiles.Select(p => p.Profile).ToList());
    }

    [RelayCommand]
    private async Task ExportSelectedProfile()
    {
        // With nothing selected, all loaded profiles are exported instead.
        if (ExportProfilesDialog != null)
            await ExportProfilesDialog(SelectedProfile == null
                ? _allProfiles.Select(p => p.Profile).ToList()
                : new[] { SelectedProfile.Profile });
    }

    /// <summary>Writes the given profiles to a transfer file.</summary>
    public void ExportProfilesToFile(string path, IReadOnlyList<ProcessingProfile> profiles)
    {
        try
        {
            // Written as UTF-8 without a byte order mark.
            File.WriteAllText(path, ProfileTransfer.Export(profiles), new UTF8Encoding(false));
            StatusBarText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JN7, profiles.Count);
        }
        catch (Exception ex)
        {
            // The error log entry carries the path; the status bar shows only the message.
            ErrorLog.Write(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLT + path, ex);
            StatusBarText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLY, ex.Message);
        }
    }

    /// <summary>Imports profiles from a transfer file. Name conflicts are resolved by <paramref name="mode"/>.</summary>
    public async Task ImportProfilesFromFileAsync(string path, ImportConflictMode mode)
    {
        List<ProcessingProfile> incoming, existing;
        try
        {
            // A file that cannot be read or parsed ends the import before anything is saved.
            incoming = ProfileTransfer.Read(File.ReadAllText(path));
        }
        catch (Exception ex)
        {
            ErrorLog.Write(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLI + path, ex);
            StatusBarText = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLG);
            return;
        }
        // Loaded fresh from the store so conflicts are checked against what is on disk.
        existing = AppData.Store.Load();
        // Conflicts are resolved by mode, and the same name suffix as DuplicateProfile is passed
        // in.
        var result = ProfileTransfer.Import(incoming, existing, mode, UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JX9));
        // The limit is checked with the number of added profiles before any save, so a blocked
        // import writes nothing.
        if (!await PassesDemoProfileLimitAsync(existing.Count, result.Added)) return;
        // All profiles are saved first and then reloaded once.
        foreach (var profile in result.ToSave)
            AppData.Store.Save(profile);
        Reload(force: true);
        StatusBarText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JN8, result.Imported);
    }

    [RelayCommand]
    private void OpenInputFolder()
    {
        // A missing folder is skipped without a message; the output and error folder commands
        // below do the same.
        if (SelectedProfile != null && Directory.Exists(SelectedProfile.Profile.InputFolder))
            AppData.OpenPath(SelectedProfile.Profile.InputFolder);
    }

    [RelayCommand]
    private void OpenOutputFolder()
    {
        if (SelectedProfile != null && Directory.Exists(SelectedProfile.Profile.OutputFolder))
            AppData.OpenPath(SelectedProfile.Profile.OutputFolder);
    }

    [RelayCommand]
    private void OpenErrorFolder()
    {
        if (SelectedProfile != null && Directory.Exists(SelectedProfile.Profile.EffectiveErrorFolder))
            AppData.OpenPath(SelectedProfile.Profile.EffectiveErrorFolder);
    }

    [RelayCommand]
    private async Task ShowLockedProfiles()
    {
        if (InfoDialog == null) return;
        // Selects the first locked profile (null when none) and lists each locked name with its
        // lock reason, separated by blank lines.
        var locked = _allProfiles.Where(p => p.IsLocked).ToList();
        SelectedProfile = locked.FirstOrDefault();
        await InfoDialog(UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JSU), string.Join("\n\n", locked.Select(p => p.Name + Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JES + p.Profile.LockReason)));
    }

    [RelayCommand]
    private async Task OpenOptions()
    {
        if (OpenOptionsDialog != null) await OpenOptionsDialog();
        // Reloads even when no dialog is set, so changed options such as the check interval reach
        // the status text.
        Reload(force: true);
    }

    [RelayCommand]
    private async Task OpenAbout()
    {
        if (OpenAboutDialog != null) await OpenAboutDialog();
    }

    [RelayCommand]
    private async Task OpenVersionHistory()
    {
        if (OpenVersionHistoryDialog != null) await OpenVersionHistoryDialog();
    }

    /// <summary>
    /// Called on every tick.
    /// </summary>
    private void CheckMalfunction(bool alive, bool waitingForLicense)
    {
        var now = DateTime.UtcNow;
        // The threshold is at least five minutes: an option of 2 gives 5, and 10 gives 10.
        var thresholdMinutes = Math.Max(5, AppData.Options.MalfunctionMinutes);
        var result = MalfunctionDetector.Evaluate(
            now,
            ProcessorService.LastHeartbeatUtc(AppData.Root),
            ProcessorService.LastRunUtc(AppData.Root),
            thresholdMinutes,
            _watchdogStartedUtc);
        // A stillstand counts only while the processor is not waiting for a licence. The tracker
        // turns per-tick readings into transitions, and only Notify and Recovered change the UI.
        var transition = _malfunctionTracker.Update(result.AnyStillstand && !waitingForLicense, now, thresholdMinutes);
        switch (transition)
        {
            case MalfunctionAlarmTracker.Transition.Notify:
                // Kept for ShowMalfunction, which has to show the same start time later.
                _malfunctionSinceUtc = result.ReportSinceUtc;
                HasMalfunction = true;
                MalfunctionHintText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQ3, result.ReportSinceUtc.ToLocalTime().ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK));
                // The policy decides from processor liveness whether the full notification
                // channels are used as well.
                if (MalfunctionChannelPolicy.DecideForGui(alive).UseFullChannels)
                {
                    var message = MalfunctionNotifier.Message(result.ReportSinceUtc.ToLocalTime());
                    // Runs on the thread pool so reporting does not hold the UI thread; the task
                    // and the out value are discarded.
                    _ = Task.Run(() => MalfunctionNotifier.Report(AppData.Root, AppData.Options, message, out _));
                }
                break;
            case MalfunctionAlarmTracker.Transition.Recovered:
                HasMalfunction = false;
                MalfunctionHintText = string.Empty;
                break;
        }
    }

    /// <summary>
    /// Holds the alarm state between ticks.
    /// </summary>
    private readonly MalfunctionAlarmTracker _malfunctionTracker = new();

    [ObservableProperty] private bool _hasMalfunction;
    [ObservableProperty] private string _malfunctionHintText = string.Empty;

    /// <summary>True when something in the bar needs attention (mail failed, stillstand or locked profiles).</summary>
    public bool HasAttentionBar => HasMailFailure || HasMalfunction || HasLockedProfiles;

    /// <summary>Raised when something moved into the bar.</summary>
    public event Action? AttentionBarAppeared;

    /// <summary>
    /// The generated setter calls this only when the value changes, so the event fires on each
    /// false-to-true switch; the two handlers below work the same way.
    /// </summary>
    partial void OnHasLockedProfilesChanged(bool value)
    {
        if (value) AttentionBarAppeared?.Invoke();
    }

    partial void OnHasMalfunctionChanged(bool value)
    {
        if (value) AttentionBarAppeared?.Invoke();
    }

    partial void OnHasMailFailureChanged(bool value)
    {
        if (value) AttentionBarAppeared?.Invoke();
    }

    [ObservableProperty] private bool _hasMailFailure;
    [ObservableProperty] private string _mailFailureHintText = string.Empty;
    private MailDeliveryState? _mailFailure;
    /// <summary>
    /// Starts at MaxValue so the first check always differs, even when the file is missing
    /// (MinValue), and sets the initial state.
    /// </summary>
    private DateTime _mailFailureStamp = DateTime.MaxValue;

    private DateTime _watchdogStartedUtc;
    private DateTime _malfunctionSinceUtc;

    /// <summary>
    /// The status file is re-read only when its last write time changes; a missing file means no
    /// failure.
    /// </summary>
    private void CheckMailFailure()
    {
        var path = MailDeliveryStatus.FilePath(AppData.Root);
        var stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
        if (stamp == _mailFailureStamp) return;
        _mailFailureStamp = stamp;
        _mailFailure = stamp == DateTime.MinValue ? null : MailDeliveryStatus.Read(AppData.Root);
        HasMailFailure = _mailFailure != null;
        // Exactly one failure gets the singular text, and any other count gets the plural text
        // with the count.
        MailFailureHintText = _mailFailure != null
            ? UIStrings.Format(_mailFailure.Failures == 1 ? Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOG : Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOQ, _mailFailure.FirstFailureUtc.ToLocalTime().ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK), _mailFailure.Failures)
            : string.Empty;
    }

    [RelayCommand]
    private async Task ShowMailFailure()
    {
        // Nothing is shown while no failure is loaded.
        if (InfoDialog == null || _mailFailure == null) return;
        await InfoDialog(
            UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQJ),
            UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPE,
                _mailFailure.FirstFailureUtc.ToLocalTime().ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK),
                _mailFailure.Failures,
                _mailFailure.LastFailureUtc.ToLocalTime().ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK),
                _mailFailure.LastError));
    }

    [RelayCommand]
    private async Task ShowMalfunction()
    {
        // Shows the start time recorded at the last Notify; before any Notify this is the default
        // DateTime.
        if (InfoDialog == null) return;
        await InfoDialog(
            UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JO_),
            UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JOS, _malfunctionSinceUtc.ToLocalTime().ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMK)));
    }

    [ObservableProperty] private bool _isUpdateAvailable;
    [ObservableProperty] private string _updateVersion = string.Empty;
    private System.Threading.Timer? _updateTimer;

    /// <summary>Checks for a new app version now and then every four hours.</summary>
    public void TriggerUpdateCheck()
    {
        // Only the first call starts checking: once right away, then every four hours on a thread
        // pool timer.
        if (_updateTimer != null) return;
        RunUpdateCheck();
        _updateTimer = new System.Threading.Timer(_ => RunUpdateCheck(), null, TimeSpan.FromHours(4), TimeSpan.FromHours(4));
    }

    private void RunUpdateCheck()
    {
        // The check runs off the UI thread, and a null result means no newer version.
        _ = Task.Run(async () =>
        {
            var available = await UpdateCheck.CheckAsync();
            if (available == null) return;
            // Posted back because the callback runs on the thread pool; once set,
            // IsUpdateAvailable is not reset here.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                UpdateVersion = available.ToString();
                IsUpdateAvailable = true;
            });
        });
    }

    [RelayCommand]
    private void OpenDownloadPage() => AppData.OpenUrl(AppData.DownloadUrl);

    [RelayCommand]
    private void OpenHelp() => OnlineHelp.Open();

    [RelayCommand]
    private void OpenAnleitungen() => OnlineHelp.OpenGuides();

    [RelayCommand]
    private async Task OpenRegistration()
    {
        if (OpenRegistrationDialog != null) await OpenRegistrationDialog();
        // Refreshes even when no dialog is set, so the title and warnings match the current
        // licence.
        RefreshLicenseState();
    }

    [RelayCommand]
    private void OpenOrderPage() => AppData.OpenUrl(AppData.OrderUrl);

    [RelayCommand]
    private async Task LicenseWarningClick()
    {
        // The flag comes from the last RefreshLicenseState that showed the warning.
        if (_licenseWarningOpensOrderPage)
            OpenOrderPage();
        else
            await OpenRegistration();
    }

    /// <summary>
    /// Resets every visible licence field first. The order-page flag is not reset, but it is read
    /// only while the warning is shown, and both paths that show it set it.
    /// </summary>
    public void RefreshLicenseState()
    {
        ShowLicenseWarning = false;
        LicenseWarningText = string.Empty;
        ShowLicenseExpiryUpcoming = false;
        LicenseExpiryUpcomingText = string.Empty;
        IsOrderButtonVisible = false;
        Title = AppData.AppNamePlusVersion;
        // Registration status is not part of the product screenshots.
        if (Program.IsScreenshotMode)
            return;
        try
        {
            var manager = AZGLManager.Instance;
            string details;
            // Decided from the purchase state alone, before the expiry checks.
            IsOrderButtonVisible = LicenseDisplay.ShouldShowOrderButton(manager.IsPurchased);
            if (manager.IsPurchased)
            {
                // The hint depends on lifetime, the shown expiration date and today.
                var expiryHint = LicenseDisplay.GetExpiryHint(
                    purchasedLicense: true,
                    lifetime: manager.IsLifetime,
                    shownExpiration: LicenseDisplay.GetShownExpiration(manager.MaxDate),
                    today: DateTime.Today);

                var expiration = expiryHint.ExpirationDate.ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMI);
                details = manager.IsLifetime
                    ? UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPL)
                    : UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPV, LicenseDisplay.GetShownExpiration(manager.MaxDate).ToString(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JMI));
                switch (expiryHint.Kind)
                {
                    case LicenseExpiryHintKind.Upcoming:
                        // 0 and 1 days left get their own texts; any other count shows the date
                        // and the days.
                        LicenseExpiryUpcomingText = expiryHint.DaysLeft switch
                        {
                            0 => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPZ),
                            1 => UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQ7),
                            _ => UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JQB, expiration, expiryHint.DaysLeft)
                        };
                        ShowLicenseExpiryUpcoming = true;
                        break;
                    // The grace period warning leads to the order page.
                    case LicenseExpiryHintKind.GracePeriod:
                        LicenseWarningText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPM, expiration);
                        _licenseWarningOpensOrderPage = true;
                        ShowLicenseWarning = true;
                        break;
                }
            }
            else
            {
                // Days left in the demo at the current time; zero or less counts as expired.
                var demoDays = manager.DemoDaysRemaining(DateTime.Now);
                details = demoDays > 0
                    ? UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPQ, demoDays)
                    : UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPG);
                // The last rejection reason and date from the manager are appended to the details.
                details = RegistrationMessages.AppendShortReason(details, manager.LastRejectReason, manager.LastRejectDate);

                // An expired demo warning leads to the registration dialog instead.
                if (demoDays <= 0)
                {
                    LicenseWarningText = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPH);
                    _licenseWarningOpensOrderPage = false;
                    ShowLicenseWarning = true;
                }
            }
            // The details follow the app name after a fixed separator.
            Title = AppData.AppNamePlusVersion + Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JRI + details;
        }
        catch
        {
            // Never block the UI here.
        }
    }

    [RelayCommand]
    private void OpenAppDataFolder() => AppData.OpenPath(AppData.Root);

    [RelayCommand]
    private async Task BackupNow()
    {
        if (BackupNowDialog != null) await BackupNowDialog();
    }

    [RelayCommand]
    private async Task RestoreBackup()
    {
        if (RestoreBackupDialog != null) await RestoreBackupDialog();
    }

    [RelayCommand]
    private async Task SupportBackup()
    {
        if (SupportBackupDialog != null) await SupportBackupDialog();
    }

    [RelayCommand]
    private async Task PrepareSupportArchive()
    {
        // A general problem request without a log entry; the setup request below uses the Setup
        // concern.
        if (SupportRequestDialog != null) await SupportRequestDialog(SupportConcern.Problem, null);
    }

    [RelayCommand]
    private async Task RequestSetupBySupport()
    {
        if (SupportRequestDialog != null) await SupportRequestDialog(SupportConcern.Setup, null);
    }

    [RelayCommand]
    private async Task SupportArchiveForLogEntry(LogEntryViewModel? e)
    {
        if (e == null || SupportRequestDialog == null) return;
        await SupportRequestDialog(SupportConcern.Problem, e);
    }

    [RelayCommand]
    private async Task ShowRejectionHelp(LogEntryViewModel? e)
    {
        // Only entries with CanShowHelp open the dialog; a forced reload follows it.
        if (e == null || !e.CanShowHelp || RejectionHelpDialog == null) return;
        await RejectionHelpDialog(e);
        Reload(force: true);
    }

    [RelayCommand]
    private async Task ClearErrorLogs()
    {
        if (ConfirmDialog == null) return;
        if (!await ConfirmDialog(UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXU), UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVS))) return;
        // Only the error log is cleared; the processing log stays.
        ErrorLog.Clear();
    }

    [RelayCommand]
    private void Exit() => ExitApp?.Invoke();

    [RelayCommand]
    private async Task ValidateInvoiceFile()
    {
        if (ValidateInvoiceDialog != null) await ValidateInvoiceDialog();
    }

    [RelayCommand]
    private async Task OpenReview()
    {
        if (OpenReviewDialog != null) await OpenReviewDialog();
        // A forced reload after the dialog updates the review count and the other stamped parts;
        // OpenDrafts does the same for drafts.
        Reload(true);
    }

    [RelayCommand]
    private async Task OpenDrafts()
    {
        if (OpenDraftsDialog != null) await OpenDraftsDialog();
        Reload(true);
    }

    [RelayCommand]
    private void StatusBarAction()
    {
        // Asks the processor to check now; the status text changes back on the next reload that
        // detects a change.
        ProcessorService.RequestCheckNow(AppData.Root);
        StatusBarText = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JR_);
    }

    [RelayCommand]
    private async Task OpenLogFilter()
    {
        if (OpenLogFilterDialog != null) await OpenLogFilterDialog();
        // Reapplies the filter the dialog may have changed without reloading the log.
        ApplyLogFilter();
    }

    [RelayCommand]
    private async Task CreateReport()
    {
        if (CreateExcelDialog != null) await CreateExcelDialog();
    }

    [RelayCommand]
    private async Task ExportLogAsCsv()
    {
        if (ExportCsvDialog != null) await ExportCsvDialog();
    }

    /// <summary>Clears the quick search.</summary>
    [RelayCommand]
    private void ClearLogSearch() => LogQuickSearch = string.Empty;

    [RelayCommand]
    private async Task ClearLog()
    {
        if (ConfirmDialog == null) return;
        if (!await ConfirmDialog(UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JXU), UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JVO))) return;
        // Clearing changes the log file sizes; the forced reload rebuilds the tabs at once.
        AppData.Log.Clear();
        Reload(true);
    }

    [RelayCommand]
    private async Task ReprocessLogFile(LogEntryViewModel? e)
    {
        if (e == null) return;
        // Looks up the profile by exact, case-sensitive name; a renamed or deleted profile ends
        // with a message.
        var profile = _allProfiles.FirstOrDefault(x => x.Name == e.ProfileName);
        if (profile == null)
        {
            if (InfoDialog != null) await InfoDialog(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNK, UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLK, e.ProfileName));
            return;
        }
        // On failure, error holds the text shown in the dialog.
        if (!LogEntryActions.Requeue(profile.Profile, e.Entry, out var error, AppData.Root))
        {
            if (InfoDialog != null) await InfoDialog(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNK, error);
            return;
        }
        // Picked up by the processor on its next run.
        ProcessorService.RequestCheckNow(AppData.Root);
        StatusBarText = UIStrings.Get(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JP2);
    }

    [RelayCommand]
    private async Task AddLogFileToSamples(LogEntryViewModel? e)
    {
        if (e == null) return;
        var profile = _allProfiles.FirstOrDefault(x => x.Name == e.ProfileName);
        if (profile == null)
        {
            if (InfoDialog != null) await InfoDialog(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNK, UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JLK, e.ProfileName));
            return;
        }
        // Adds the entry's file to the profile's samples; a false result shows the returned error.
        if (!LogEntryActions.AddToSamples(profile.Profile, e.Entry, out var error))
        {
            if (InfoDialog != null) await InfoDialog(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JNK, error);
            return;
        }
        StatusBarText = UIStrings.Format(Dje.zLLAJEMRS9T_59YNTQT_7TGK_3NX3YEAYHTS58DZ7D4_JP9MAPCA2_ZZA_JPW, error);
    }

    [RelayCommand]
    private void OpenLogFile(LogEntryViewModel? e)
    {
        // Opens only an existing file; ShowLogFileInExplorer below passes the path without
        // checking it.
        if (e?.FilePath != null && File.Exists(e.FilePath)) AppData.OpenPath(e.FilePath);
    }

    [RelayCommand]
    private void ShowLogFileInExplorer(LogEntryViewModel? e)
    {
        if (e?.FilePath != null) AppData.ShowInExplorer(e.FilePath);
    }

    [RelayCommand]
    private async Task CopyLogEntry(LogEntryViewModel? e)
    {
        if (e != null && CopyToClipboard != null) await CopyToClipboard(e.ToClipboardText());
    }

    [RelayCommand]
    private void ShowValidationReport(LogEntryViewModel? e)
    {
        if (e?.ReportPath != null) AppData.OpenPath(e.ReportPath);
    }

    [RelayCommand]
    private async Task ShowLogVisualization(LogEntryViewModel? e)
    {
        // Uses the entry's output path; entries without one show nothing.
        var pdfPath = e?.Entry.OutputPath;
        if (pdfPath == null || ShowVisualReceiptDialog == null) return;
        var sellerName = string.Empty;
        // e is not null here, because pdfPath came from it.
        var profile = _allProfiles.FirstOrDefault(x => x.Name == e!.ProfileName);
        if (profile != null)
        {
            // If loading the extraction rules fails, the seller name stays empty and the dialog
            // still opens.
            try { sellerName = profile.Profile.LoadExtractionRules().Seller.Name; } catch { }
        }
        await ShowVisualReceiptDialog(pdfPath, sellerName);
    }

    /// <summary>Opens the profile that handled the log entry for editing.</summary>
    [RelayCommand]
    private async Task OpenLogEntryProfile(LogEntryViewModel? e)
    {
        // Selects the profile and runs EditProfile, which reloads afterwards and selects it again
        // by Id.
        if (e == null) return;
        var profile = _allProfiles.FirstOrDefault(x => x.Name == e.ProfileName);
        if (profile == null) return;
        SelectedProfile = profile;
        await EditProfile();
    }
}
