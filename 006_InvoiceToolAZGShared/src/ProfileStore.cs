namespace PrisaRel;

/// <summary>
/// Speichert Processing Profiles als eigene JSON-Dateien im Unterordner "profiles".
/// </summary>
public sealed class ProfileStore
{
    /// <summary>
    /// Speichert Profile als JSON-Dateien im Datenordner der Anwendung.
    /// null → Standardordner; Root exponiert den tatsächlichen Standort.
    /// </summary>
    public ProfileStore(string? root = null)
    {
        Root = root ?? DefaultRoot;
        Directory.CreateDirectory(ProfilesFolder);
    }

    public string Root { get; }
    public string ProfilesFolder => Path.Combine(Root, "profiles");

    /// <summary>Unterordner des Beispielordners mit den bestätigten Ergebnissen (siehe <see cref="RegressionCheck.ConfirmedPathFor"/>).</summary>
    public const string SampleResultFolderName = "Confirmed";

    public static string DefaultRoot =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppInfo.DataFolderName);

    public string PathOf(ProcessingProfile p) => Path.Combine(ProfilesFolder, p.Id + ".json");

    /// <summary>
    /// Wird nach jedem Speichern oder Löschen eines Profils durch einen Speicher ausgelöst.
    /// </summary>
    public static event Action? Changed;

    /// <summary>
    /// Profile auf Platte (je *.json im Datenordner), nach Name sortiert. Fehlerhafte
    /// Dateien brechen das Laden mit aussagekräftiger Meldung ab (kein stiller
    /// Verlust).
    /// </summary>
    public List<ProcessingProfile> Load()
    {
        var profiles = new List<ProcessingProfile>();
        foreach (var file in Directory.GetFiles(ProfilesFolder, "*.json").OrderBy(x => x, StringComparer.OrdinalIgnoreCase))
        {
            try
            {
                profiles.Add(ProcessingProfile.FromJson(File.ReadAllText(file)));
            }
            catch (Exception ex)
            {
                throw new InvalidDataException($"Profil {file} fehlerhaft: {ex.Message}", ex);
            }
        }
        return profiles.OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase).ToList();
    }

    public void Save(ProcessingProfile p)
    {
        var path = PathOf(p);
        var tmp = path + ".tmp";
        File.WriteAllText(tmp, p.ToJson(), new System.Text.UTF8Encoding(false));
        File.Move(tmp, path, overwrite: true);
        Changed?.Invoke();
    }

    /// <summary>
    /// Jüngste Änderungszeit des Profilordners und aller Profildateien.
    /// Reine Dateisystem-Abfrage, ohne Speichern oder Benachrichtigung.
    /// </summary>
    public DateTime LastWriteUtc
    {
        get
        {
            var latest = Directory.GetLastWriteTimeUtc(ProfilesFolder);
            foreach (var f in Directory.GetFiles(ProfilesFolder, "*.json"))
            {
                var t = File.GetLastWriteTimeUtc(f);
                if (t > latest) { latest = t; }
            }
            return latest;
        }
    }

    public void Delete(ProcessingProfile p)
    {
        var path = PathOf(p);
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        Changed?.Invoke();
    }
}
