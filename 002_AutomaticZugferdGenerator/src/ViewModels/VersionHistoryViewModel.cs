/*
 * Builds the version history rows and clipboard text from a VersionHistory. The parameterless
 * constructor loads the history from the app data root and takes the running version from AppData.
 * The other constructor takes both, so any history can be shown. At most three rows are shown,
 * newest first.
 */
using AutomaticZugferdGenerator.Localization;
using AutomaticZugferdGenerator.Services;
using PrisaRel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>
/// Version history window: the three most recently used program versions, newest first,
/// plus a text version for the clipboard.
/// </summary>
public partial class VersionHistoryViewModel : ObservableObject
{
    public VersionHistoryViewModel() : this(VersionHistory.Load(AppData.Root), AppData.Version) { }

    public VersionHistoryViewModel(VersionHistory history, string current)
    {
        // Timestamps are stored in UTC and shown in local time with the short general date
        // pattern.
        string F(DateTime utc) => utc.ToLocalTime().ToString("g");
        var noted = UIStrings.Get("Justo.Versions.Current");

        var entries = history.Entries;
        // The last entry counts as the installed one, and reversing the list puts it first in
        // Rows.
        var installed = entries.LastOrDefault();
        Rows = entries.AsEnumerable().Reverse().Take(3).Select(e => new VersionRow
        {
            Version = e.Version,
            Period = UIStrings.Format("Justo.Versions.Period", F(e.FirstSeenUtc), F(e.LastSeenUtc)),
            IsCurrent = ReferenceEquals(e, installed) && e.Version == current,
            CurrentLabel = "  " + noted,
        }).ToList();

        // Uses the same formatter and limit of three, so the clipboard text matches the rows
        // shown.
        ClipboardText = "Automatic ZUGFeRD Generator" + Environment.NewLine + history.ToText(current, noted, F, 3);
    }

    public string WindowTitle => UIStrings.Get("Justo.Toolbar.VersionHistory");

    public IReadOnlyList<VersionRow> Rows { get; }

    public bool HasRows => Rows.Count > 0;

    public string ClipboardText { get; }

    [RelayCommand] private void OpenSupportPage() => AppData.OpenUrl(AppData.SupportUrl);
}

/// <summary>One line of the version history: a version and the period it was in use.</summary>
public sealed class VersionRow
{
    public string Version { get; init; } = string.Empty;
    public string Period { get; init; } = string.Empty;
    public string CurrentLabel { get; init; } = string.Empty;
    public bool IsCurrent { get; init; }
}
