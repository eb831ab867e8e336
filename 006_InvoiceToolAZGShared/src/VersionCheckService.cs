using System.Net.Http;

namespace PrisaRel;

/// <summary>Prüft beim Start, ob für dieses Release eine neuere Programmversion vorliegt.</summary>
public static class UpdateCheck
{
    private static readonly HttpClient http =
        new() { Timeout = TimeSpan.FromSeconds(10) };

    private static bool warned;

    public const string CsvUrl = "https://updates.example/downloads/updates.csv";

    /// <summary>Die laufende Version, auf drei Stellen gebracht; ohne lesbare Version gilt 1.0.0.</summary>
    public static Version CurrentVersion()
        => Version.TryParse(AppInfo.Version, out var v) ? Normalize(v) : new Version(1, 0, 0);

    private static Version Normalize(Version v)
        => v.Build >= 0 ? new Version(v.Major, v.Minor, v.Build) : new Version(v.Major, v.Minor, 0);

    /// <summary>Sucht in der CSV die Zeile des Programms. Format: Programm;Version;Zusatz.</summary>
    public static bool TryGetAvailableVersion(string? csv, string programName, out Version? available)
    {
        available = null;
        if (string.IsNullOrEmpty(csv) || string.IsNullOrEmpty(programName)) return false;

        // Empty entries are dropped, so CRLF, LF and blank lines all work.
        foreach (var raw in csv.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = raw.Split(';');
            if (parts.Length < 2) continue;
            if (!parts[0].Trim().Equals(programName, StringComparison.OrdinalIgnoreCase)) continue;

            // The first line naming the program decides. If its version is unreadable, the search
            // stops instead of trying later lines.
            if (!Version.TryParse(parts[1].Trim(), out var v)) return false;
            available = Normalize(v);
            return true;
        }
        return false;
    }

    /// <summary>Liefert die angebotene Version, wenn sie neuer als die laufende ist, sonst null.</summary>
    public static async Task<Version?> CheckAsync()
    {
        try
        {
            // A network error or the 10-second timeout lands in the catch below. The caller then
            // gets null, the same as when no newer version exists.
            var csv = await http.GetStringAsync(CsvUrl).ConfigureAwait(false);
            return TryGetAvailableVersion(csv, AppInfo.ProgramName, out var available)
                   && available > CurrentVersion()
                    ? available
                    : null;
        }
        catch (Exception ex)
        {
            // Nur der erste Fehler wird protokolliert.
            if (!warned)
            {
                warned = true;
                ErrorLog.Write(nameof(UpdateCheck), ex);
            }
            return null;
        }
    }
}
