/*
 * Holds the log filter and tests entries: an entry passes when its outcome is selected, its
 * profile matches ignoring case if one is set, and its time falls in the optional range.
 */
using PrisaRel;

namespace AutomaticZugferdGenerator.ViewModels;

/// <summary>Filter state for the log; <c>IsActive</c> tells whether anything is filtered.</summary>
public sealed class LogFilter
{
    public HashSet<FileOutcome> Outcomes { get; } = [.. Enum.GetValues<FileOutcome>()];

    public string Profile { get; set; } = string.Empty;
    public DateTime? From { get; set; }
    public DateTime? To { get; set; }

    public bool IsActive => Outcomes.Count < Enum.GetValues<FileOutcome>().Length || Profile.Length > 0 || From is not null || To is not null;

    /// <summary>
    /// To includes its whole day: To of 5 March admits entries before 6 March 00:00.
    /// </summary>
    public bool Passes(LogEntry e) => Outcomes.Contains(e.Outcome)
        && (Profile.Length == 0 || string.Equals(e.Profile, Profile, StringComparison.OrdinalIgnoreCase))
        && (From is null || e.Time >= From.Value)
        && (To is null || e.Time < To.Value.AddDays(1));
}
