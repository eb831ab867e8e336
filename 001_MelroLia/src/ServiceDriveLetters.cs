using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;

namespace MelroLia
{
    /// <summary>
    /// Ermittelt Laufwerkbuchstaben in überwachten Ordnern und aktiven Aufgabenpfaden eines Profils, die sich unter dem
    /// Dienstkonto des Processing‑Service nicht auflösen lassen (z. B. subst‑ oder Netzlaufwerkzuweisungen, die an die
    /// Anmeldesitzung gebunden sind). Pfade ohne Laufwerkbuchstaben werden nicht gemeldet.
    /// Laufwerkstyp, Pfadauflösung und Dienstprüfung sind über Seams austauschbar.
    /// </summary>
    public static partial class ServiceDriveLetters
   {
        private const string LocalDrive = @"^([A-Za-z]:)(?:[\\/]|$)";
        private const string LocalDiskExpl = @"\";
        private const string Backslash = @"\";
        private static readonly Regex DriveLetterRegex = new Regex(LocalDrive, RegexOptions.CultureInvariant);

        /// <summary>Einzelner Treffer für die Anzeige.</summary>
        public sealed class Finding
        {
            public string Drive { get; init; }
            public string Path { get; init; }
            public bool IsMonitoredFolder { get; init; }
            public TaskSettings Task { get; init; }
            /// <summary>Aufgelöster Pfad, sofern er vom ursprünglichen Pfad abweicht, sonst null.</summary>
            public string Suggestion { get; init; }
        }

        /// <summary>Seams: austauschbare Teile (Laufwerk-Typ, Pfadauflösung, Processing-Service-Verhalten).</summary>
        public sealed class Seams
        {
            public Func<bool> GetIsProcessingByService { get; init; } // Processing‑Service aktiv und gefunden
            public Func<string, DriveType> GetDriveType { get; init; }
            public Func<bool> GetServiceRunsUnderCurrentAccount { get; init; }
            public Func<string, string> Resolve { get; init; }         // Full-path resolution (default: DriveMappingResolver)
        }

        /// <summary>Erster nicht auflösbarer Pfad des Profils, oder null.</summary>
        public static Finding FindFirstUnresolvable(Profile profile)
        {
            return FindUnresolvable(GetPaths(profile), CreateDefaultSeams()).FirstOrDefault();
        }

        /// <summary>Alle nicht auflösbaren Pfade des Profils.</summary>
        public static List<Finding> FindAllUnresolvable(Profile profile)
        {
            return FindUnresolvable(GetPaths(profile), CreateDefaultSeams()).ToList();
        }

        /// <summary>Alle überwachten Ordner und festen Speicherpfade aktiver Aufgaben.</summary>
        public static IEnumerable<(string Path, bool IsMonitoredFolder, TaskSettings Task)> GetPaths(Profile profile)
        {
            if (profile == null)
            {
                yield break;
            }

            if (profile.MonitoredFolders?.Folders is { } foldersList)
            {
                foreach (var folder in foldersList)
                {
                    if (!string.IsNullOrWhiteSpace(folder?.Path))
                    {
                        yield return (folder.Path, true, null);
                    }
                }
            }

            if (profile.Tasks?.List is { } tasksList)
            {
                foreach (var task in tasksList)
                {
                    if (task is not { Active: true })
                    {
                        continue;
                    }
                    var sm = GetStorageManager(task);
                    string path = sm?.FixedPath;
                    if (string.IsNullOrWhiteSpace(path))
                    {
                        continue;
                    }
                    yield return (path, false, task);
                }
            }
        }

        /// <summary>StorageManager by task type (exhaustive over the Storage-using TaskSettings subclasses), else null.</summary>
        public static StorageManager GetStorageManager(TaskSettings task)
            => (task as TaskSettingsCopy)?.StorageManager
            ?? (task as TaskSettingsMove)?.StorageManager
            ?? (task as TaskSettingsRename)?.StorageManager
            ?? (task as TaskSettingsSaveAsPDFFile)?.StorageManager
            ?? (task as TaskSettingsSaveAttachments)?.StorageManager
            ?? (task as TaskSettingsSaveExtract)?.StorageManager
            ?? (task as TaskSettingsSaveFile)?.StorageManager
            ?? (task as TaskSettingsSaveValidationReport)?.StorageManager;

        /// <summary>Seams bound to the runtime: real drive type, live service check, DriveMappingResolver.</summary>
        public static Seams CreateDefaultSeams() => new Seams
        {
            GetIsProcessingByService = () => GetIsProcessingByService(
                Options.Instance.Processing.ExternalProcessorMode,
                FindProcessorService),
            GetDriveType = drive =>
            {
                try
                {
                    return new DriveInfo(drive).DriveType;
                }
                catch
                {
                    return DriveType.Unknown;
                }
            },
            GetServiceRunsUnderCurrentAccount = GetServiceRunsUnderCurrentAccount,
            Resolve = path => DriveMappingResolver.Instance.Resolve(path)
        };

        /// <summary>
        /// Kernlogik: liefert nichts, solange nicht über den Processing‑Service verarbeitet wird. Sonst sind Treffer Pfade mit
        /// Laufwerkbuchstaben, die kein festes, Wechsel-, CD- oder RAM-Laufwerk sind und sich für das Dienstkonto nicht auflösen lassen.
        /// Dedupliziert pro vollständigem Pfad; das Dienstkonto wird höchstens einmal ermittelt.
        /// </summary>
        public static IEnumerable<Finding> FindUnresolvable(
            IEnumerable<(string Path, bool IsMonitoredFolder, TaskSettings Task)> paths,
            Seams seams)
        {
            bool? serviceRunsUnder = null; // computed once, lazily, on first subst suspect
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            bool isProcessingByService = false;
            try { isProcessingByService = seams.GetIsProcessingByService(); }
            catch { /* fail open */ }
            if (!isProcessingByService)
            {
                yield break;
            }

            foreach (var (path, isMonitoredFolder, task) in paths ?? Enumerable.Empty<(string, bool, TaskSettings)>())
            {
                string letter = GetDriveLetter(path);
                if (letter == null)
                {
                    continue;
                }
                // Dedupe the FULL normalized path (identical to resolution input), not the drive
                // letter: dedupe by letter would drop a distinct unresolvable path that shares the
                // first resolvable path's drive (false negative).
                if (!seen.Add(path.Trim()))
                {
                    continue;
                }
                DriveType driveType;
                try { driveType = seams.GetDriveType(letter); }
                catch { driveType = DriveType.Unknown; }
                switch (driveType) // only SUBST-/network-style system letters are a session artifact
                {
                    case DriveType.Fixed:
                    case DriveType.Removable:
                    case DriveType.CDRom:
                    case DriveType.Ram:
                        continue;
                }

                if (serviceRunsUnder == null)
                {
                    try { serviceRunsUnder = seams.GetServiceRunsUnderCurrentAccount(); }
                    catch { serviceRunsUnder = false; }
                }

                string suggestion;
                try { suggestion = seams.Resolve(path); }
                catch { suggestion = path; }
                bool suggestionResolved = !string.IsNullOrEmpty(suggestion)
                    && !string.Equals(suggestion.Trim(), path.Trim(), StringComparison.OrdinalIgnoreCase);

                if (serviceRunsUnder.Value && suggestionResolved)
                {
                    continue; // the mapping resolves for the service account – the path is fine
                }

                yield return new Finding
                {
                    Drive = letter,
                    Path = path.Trim(),
                    IsMonitoredFolder = isMonitoredFolder,
                    Task = task,
                    Suggestion = suggestionResolved ? suggestion.Trim() : null
                };
            }
        }

        /// <summary>Drive letter of the path, else null.</summary>
        public static string GetDriveLetter(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            Match match = DriveLetterRegex.Match(path);
            return match.Success
                ? match.Groups[1].Value.ToUpperInvariant() + LocalDiskExpl
                : null;
        }

        /// <summary>Processing‑Service aktiv = Modus „externer Prozessor“ EIN und der konfigurierte Dienst gefunden. Fehler → false.</summary>
        public static bool GetIsProcessingByService(bool externalProcessorMode, Func<ProcessorServiceInfo> findService)
        {
            if (!externalProcessorMode)
            {
                return false;
            }
            try
           {
                return (findService?.Invoke()) != null;
            }
            catch
            {
                return false; // fail open: no dialog, no spam
            }
        }

        /// <summary>Processing‑Service zum erwarteten Programmpfad. Geworfen → null.</summary>
        public static ProcessorServiceInfo FindProcessorService()
        {
            try
           {
                return ProcessorServiceLocator.Find(GetProcessorExePath());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>true, wenn der Processing‑Service unter dem aktuellen Konto läuft; false, wenn kein Dienst gefunden wird.</summary>
        public static bool GetServiceRunsUnderCurrentAccount()
        {
            var currentAccount = FindProcessorService();
            return currentAccount != null && AccountsEqual(currentAccount.Account, GetCurrentAccountName(), Environment.MachineName);
        }

        /// <summary>Vollständiger Pfad der AXPProcessor.exe im Anwendungsverzeichnis. Geworfen → nur der Dateiname.</summary>
        public static string GetProcessorExePath()
        {
            try
            {
                return Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "AXPProcessor.exe"));
            }
            catch
            {
                return "AXPProcessor.exe";
            }
        }

        /// <summary>Aktuelles Konto: bei lokalem Konto mit lokalem Präfix, sonst DOMAIN\user.</summary>
        public static string GetCurrentAccountName()
        {
            string domain = Environment.UserDomainName;
            string user = Environment.UserName;
            if (string.IsNullOrEmpty(domain) || string.Equals(domain, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                return "." + LocalDiskExpl + user;
            }
            return domain + Backslash + user; // Domänenkonto: DOMAIN\user.
        }

        /// <summary>Vergleicht zwei Kontonamen ohne Groß-/Kleinschreibung, nachdem ein lokales Präfix auf den Maschinennamen normalisiert wurde.
        /// Leere Kontonamen sind nie gleich.</summary>
        public static bool AccountsEqual(string serviceAccount, string currentUserAccount, string machineName)
        {
            if (string.IsNullOrWhiteSpace(serviceAccount) || string.IsNullOrWhiteSpace(currentUserAccount))
            {
                return false;
            }
            return string.Equals(
                NormalizeLocalAccountName(serviceAccount, machineName),
                NormalizeLocalAccountName(currentUserAccount, machineName),
                StringComparison.OrdinalIgnoreCase);
        }

        private static string NormalizeLocalAccountName(string account, string machineName)
        {
            // lokales Präfix → MachineName\user
             string trimmed = account.Trim();
            return trimmed.StartsWith("." + LocalDiskExpl, StringComparison.Ordinal)
                ? (machineName ?? "MACHINE") + trimmed[1..]
                : trimmed;
        }
    }
}
