using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrisaRel;

/// <summary>
/// Per-installation application settings, stored in
/// <c>appsettings.json</c> inside the given root folder.
/// </summary>
public sealed class AppOptions
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
        Converters = { new JsonStringEnumConverter() },
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public string Language { get; set; } = string.Empty;
    public AppTheme Theme { get; set; }
    public bool StartWithWindows { get; set; } = AutostartPolicy.DefaultStartWithWindows(
        Environment.GetEnvironmentVariable(AutostartPolicy.TestModeEnvVar));
    public bool MinimizeToTray { get; set; } = true;
    public bool CloseToTray { get; set; } = true;
    public bool StartToTray { get; set; }

    public int CheckIntervalSeconds { get; set; } = 10;
    public int LogRetentionDays { get; set; } = 90;

    public bool ReportMalfunction { get; set; }
    public int MalfunctionMinutes { get; set; } = 60;
    public string MalfunctionRecipients { get; set; } = string.Empty;

    public bool NotifyOnRejected { get; set; }
    public string RecipientsOnRejected { get; set; } = string.Empty;

    public bool NotifyOnReview { get; set; }
    public string RecipientsOnReview { get; set; } = string.Empty;

    public bool NotifyOnTaskErrors { get; set; }
    public string RecipientsOnTaskErrors { get; set; } = string.Empty;

    public bool NotifyOnNoMatch { get; set; }
    public string RecipientsOnNoMatch { get; set; } = string.Empty;

    public bool NotifyOnErrors { get; set; }
    public string RecipientsOnErrors { get; set; } = string.Empty;

    public bool NotifyOnInactivity { get; set; }
    public int InactivityDays { get; set; } = 14;
    public string RecipientsOnInactivity { get; set; } = string.Empty;

    /// <summary>
    /// E-Mail-Empfang/-Versand.
    /// </summary>
    public MailSettings Mail { get; set; } = new();

    public BackupOptions Backup { get; set; } = new();

    /// <summary>
    /// Fensterzustände je Fenster-Schlüssel, automatisch gepflegt (Größe,
    /// Position, festgelegte Spalten, Spaltenbreiten). Wird vom Host
    /// geladen und gespeichert; nie von Hand gepflegt.
    /// </summary>
    public Dictionary<string, string> WindowStates { get; set; } = new();

    /// <summary>
    /// Weitere kleine UI-Stände je Schlüssel, automatisch gepflegt (zuletzt
    /// gewählte Spiegel, Vorgaben der Einmal-Abfragen). Nie von Hand gepflegt.
    /// </summary>
    public Dictionary<string, string> UiState { get; set; } = new();

    /// <summary>
    /// ZUGFeRD processing runs in a separate processor process instead of
    /// inside the UI process. Off by default.
    /// </summary>
    public bool ExternalProcessor { get; set; }

    public static string PathIn(string root) => Path.Combine(root, "appsettings.json");

    public static AppOptions Load(string root)
    {
        var file = PathIn(root);
        try
        {
            if (File.Exists(file))
                return JsonSerializer.Deserialize<AppOptions>(File.ReadAllText(file), JsonOptions)
                       ?? new AppOptions();
        }
        catch { /* Standardwerte */ }
        return new AppOptions();
    }

    /// <summary>
    /// Schreibt in eine temporäre Datei und ersetzt die Zieldatei im Ganzen,
    /// damit eine plötzlich beendete Schreibung nie Halb-JSON hinterlässt —
    /// das Einlesen fällt sonst still auf Standardwerte zurück.
    /// </summary>
    public void Save(string root)
    {
        Directory.CreateDirectory(root);
        var file = PathIn(root);
        var tmp = file + ".tmp";
        File.WriteAllText(tmp, JsonSerializer.Serialize(this, JsonOptions),
            new UTF8Encoding(false));
        File.Move(tmp, file, true);
    }

    /// <summary>
    /// Liefert "de" bei deutscher Oberflächensprache, sonst "en".
    /// </summary>
    public static string GetSystemLanguage()
    {
        var current = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        return current == "de" ? "de" : "en";
    }
}
