using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Globalization;
using System.Runtime.Versioning;

namespace MelroLia;

/// <summary>Ergebnis einer V1-→-V2-Migration. Gibt an, welche Artefakte uebernommen wurden.</summary>
#region V1MigrationResult
public class V1MigrationResult
#endregion V1MigrationResult
{
    /// <summary>Dateinamen, die in den V2-AppData-Ordner uebernommen wurden (z. B. Profiles.json, log.csv).</summary>
    public List<string> CopiedFiles { get; } = new();

    /// <summary>Fehler, die bei einzelnen Schritten aufgetreten sind. Sollte alles ok gewesen sein: leer.</summary>
    public List<string> Errors { get; } = new();

    /// <summary>True wenn die Registry-Einstellungen in den V2-Registry-Schluessel uebernommen wurden.</summary>
    public bool RegistryMigrated { get; set; }

    /// <summary>True wenn Profiles.json vom V1-Schema auf V2 konvertiert wurde.</summary>
    public bool ProfilesConverted { get; set; }

    /// <summary>Anzahl der konvertierten Profiles.</summary>
    public int ConvertedProfileCount { get; set; }

    /// <summary>Anzahl der Profile, die bei der Konvertierung aufgeteilt wurden.</summary>
    public int SplitProfileCount { get; set; }

    /// <summary>Nicht-fatale Hinweise aus der Konvertierung.</summary>
    public List<string> Warnings { get; } = new();
}

/// <summary>
/// Einmalige Migration der Settings aus V1 (AppData-Ordner + Registry) in den V2-Pfad.
/// </summary>
#region V1AppDataMigrator
public static class V1AppDataMigrator
#endregion V1AppDataMigrator
{
    private const string ProcessorExpirationRegistryValueName = "ProcessorExpiration";
    private const string ProcessorExpirationDateFormat = "yyyy-MM-dd HH:mm:ss";
    /// <summary>V1-AppData-Unterordner.</summary>
    public const string V1AppDataSubFolder = "Automatic X-Invoice Processor 1";

    /// <summary>
    /// Exakter V1-Registry-Pfad.
    /// </summary>
    public const string V1RegistryKey = @"HKEY_CURRENT_USER\SOFTWARE\Ixvidex Software\Automatic X-Invoice Processor 1";

    /// <summary>Profiles-Dateiname unter V1 (muss mit V2 übereinstimmen).</summary>
    public const string ProfilesFileName = "Profiles.json";

    /// <summary>Local copy dateiname (unveraendert in V2).</summary>
    public const string LocalCopyOfCentralProfilesFileName = "LocalCopyOfCentrallyManagedProfiles.json";

    /// <summary>Alle AppData-Dateien, die nach V2 uebernommen werden.</summary>
    private static readonly string[] _copyFileNames = new[] {
        ProfilesFileName,
        LocalCopyOfCentralProfilesFileName,
        "log.csv",
        "Freigegeben.key",
        "Header.txt"
    };

    /// <summary>Liefert den V1-AppData-Pfad (ohne prüfen zu ob er wirklich existiert).</summary>
    public static string GetV1AppDataDirectory() =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), V1AppDataSubFolder);

    /// <summary>Liefert den V1-Profiles.json-Pfad.</summary>
    public static string GetV1ProfilesPath() =>
        Path.Combine(GetV1AppDataDirectory(), Norvero.Smk.Senf("%ppDʶՊۢژعþݾԿࠨ"));

    /// <summary>True wenn V1-Profile existieren und V2 noch keine Profiles.json hat.</summary>
    public static bool ShouldPrompt() =>
        ShouldPrompt(GetV1ProfilesPath(), AppData.GetAppDataPath(Norvero.Smk.Senf("%ppDʶՊۢژعþݾԿࠨ")));

    /// <summary>Pfad-parametrisierte Variante für Tests.</summary>
    public static bool ShouldPrompt(string v1ProfilesPath, string v2ProfilesPath)
    {
        if (string.IsNullOrEmpty(v1ProfilesPath) || !File.Exists(v1ProfilesPath))
            return false;
        return !File.Exists(v2ProfilesPath);
    }

    /// <summary>Zählt die Profiles in der V1-Profiles.json. Rückgabe 0 wenn nicht lesbar.</summary>
    public static int CountSourceProfiles()
    {
        return CountSourceProfiles(GetV1ProfilesPath());
    }

    /// <summary>Pfad-parametrisierte Variante für Tests.</summary>
    public static int CountSourceProfiles(string profilesPath)
    {
        try
        {
            if (string.IsNullOrEmpty(profilesPath) || !File.Exists(profilesPath))
                return 0;
            var ser = new Serializer(profilesPath);
            if (ser.Load(out Profiles? p) && p?.List != null)
                return p.List.Count;
        }
        catch
        {
            // ignore
        }
        return 0;
    }

    /// <summary>
    /// Führt die volle Migration aus: AppData-Kopie + Registry-Übernahme.
    /// Non-destructive: bestehende V2-Dateien werden NIE überschrieben.
    /// </summary>
    public static V1MigrationResult MigrateFromStandardPath()
    {
        return Migrate(
            GetV1AppDataDirectory(),
            AppData.GetAppDataDirectory(),
            copyRegistry: true);
    }

    /// <summary>
    /// Pfad- und Registry-parametrisierte Variante für Tests. Parameter copyRegistry=false führt nur das File-Kopieren durch.
    /// </summary>
    public static V1MigrationResult Migrate(string v1Dir, string v2Dir, bool copyRegistry, string? v1RegistryKeyOverride = null, string? v2RegistryKeyOverride = null)
    {
        var result = new V1MigrationResult();
        if (string.IsNullOrEmpty(v1Dir) || !Directory.Exists(v1Dir))
            return result;

        // AppData-Dateien kopieren (sofern V2-Ziel noch nicht existiert).
        try { Directory.CreateDirectory(v2Dir); } catch (Exception ex) { result.Errors.Add("AppData-Zielordner: " + ex.Message); return result; }

        foreach (var fileName in _copyFileNames)
        {
            try
            {
                var src = Path.Combine(v1Dir, fileName);
                var dst = Path.Combine(v2Dir, fileName);
                if (File.Exists(src) && !File.Exists(dst))
                {
                    // Profiles.json (und local copy) sind im V1-Schema; falls sie auf V2 konvertiert werden können, dann konvertieren statt 1:1 zu kopieren.
                    var converted = false;
                    if (fileName is ProfilesFileName or LocalCopyOfCentralProfilesFileName)
                        converted = TryConvertProfilesFile(src, dst, convertedCountSink: fileName == ProfilesFileName, result: result);
                    if (!converted)
                        File.Copy(src, dst, overwrite: false);
                    result.CopiedFiles.Add(fileName);
                }
            }
            catch (Exception ex) { result.Errors.Add(fileName + ": " + ex.Message); }
        }

        // Registry 1:1 kopieren (V1-Schlüssel → V2-Schlüssel).
        if (copyRegistry && OperatingSystem.IsWindows())
        {
            var v1Key = v1RegistryKeyOverride ?? V1RegistryKey;
            var v2Key = v2RegistryKeyOverride ?? AppData.RegistryKeyName;

            try
            {
                if (RegistryCopier.TryGetDestinationExists(v2Key, out var v2Exists, out _) && !v2Exists)
                {
                    RegistryCopier.CopyKeyByPath(v1Key, v2Key, sourceMustExist: false);
                    result.RegistryMigrated = true;
                }
            }
            catch (Exception ex) { result.Errors.Add("Registry (erster Schritt): " + ex.Message); }

            // V1 and V2 share the expiry window: we copy the earlier expiry value.
            try
            {
                var v1Expiration = GetProcessorExpirationUtc(v1Key);
                var v2Expiration = GetProcessorExpirationUtc(v2Key);
                if (v1Expiration != null)
                {
                    // Pick the earlier absolute time so the user cannot reset by migrating backwards.
                    var patched = v2Expiration != null && v2Expiration < v1Expiration ? v2Expiration.Value : v1Expiration.Value;
                    if (v2Expiration == null || patched < v2Expiration)
                        SetProcessorExpirationUtc(v2Key, patched);
                }
            }
            catch (Exception ex) { result.Errors.Add("Registry (IQFrInvNX-Fenster): " + ex.Message); }
        }

        return result;
    }

    /// <summary>True wenn die Datei ins V2-Schema konvertiert und gespeichert wurde, false wenn die Datei 1:1 kopiert werden soll.</summary>
    private static bool TryConvertProfilesFile(string sourcePath, string destPath, bool convertedCountSink, V1MigrationResult result)
    {
        // Erst prüfen ob es sich überhaupt um eine V1-Datei handelt.
        JObject raw;
        try
        {
            var text = File.ReadAllText(sourcePath, System.Text.Encoding.UTF8);
            raw = JObject.Parse(text);
        }
        catch
        {
            return false;
        }
        if (!V1ProfileConverter.ContainsV1Profiles(raw))
            return false;

        var warnings = new List<string>();
        int splitCount;
        int converted;
        Profiles? conv = V1ProfileConverter.ConvertProfilesFile(raw, out converted, out splitCount, warnings);
        // Schreiben in V2-Schema.
        var ser = new Serializer(destPath);
        if (!ser.TrySave(conv, out var errMsg))
            throw new IOException(errMsg);
        if (convertedCountSink)
        {
            result.ProfilesConverted = true;
            result.ConvertedProfileCount = conv.List.Count;
            result.SplitProfileCount = splitCount;
        }
        result.Warnings.AddRange(warnings);
        return true;
    }

    [SupportedOSPlatform("windows")]
    private static DateTime? GetProcessorExpirationUtc(string registryKeyUid)
    {
        try
        {
            var encoded = Registry.GetValue(registryKeyUid, ProcessorExpirationRegistryValueName, null) as string;
            if (string.IsNullOrEmpty(encoded))
                return null;
            var bytes = Convert.FromBase64String(encoded);
            var text = System.Text.Encoding.UTF8.GetString(bytes);
            return DateTime.TryParseExact(text, ProcessorExpirationDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed) ? parsed : null;
        }
        catch { return null; }
    }

    [SupportedOSPlatform("windows")]
    private static void SetProcessorExpirationUtc(string registryKeyUid, DateTime value)
    {
        var raw = value.ToString(ProcessorExpirationDateFormat, CultureInfo.InvariantCulture);
        var encoded = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(raw));
        Registry.SetValue(registryKeyUid, ProcessorExpirationRegistryValueName, encoded, RegistryValueKind.String);
    }
}
