/*
 * Assembles a plain-text support report by writing a header and then a fixed sequence of titled
 * sections into one StringBuilder. Each section is a lambda handed to Section, which writes the
 * heading and runs the lambda inside a try/catch, so an exception ends only that section and later
 * sections still run. The sections read process and OS facts, options under the data root, the
 * heartbeat file, registered services, profiles and folder sizes. DescribeFolder is the shared
 * helper that turns a profile folder into a file count or a status word, and Describe returns the
 * finished text as a string.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace PrisaRel;

/// <summary>
/// Builds the support snapshot. Each section is read defensively, so a failed section never
/// aborts the whole report. It contains no file contents, only paths and structural facts.
/// </summary>
public static class SupportDiagnostics
{
    public const string FileName = "Diagnose.txt";

    /// <summary>
    /// root is the data folder every section reads from; a null processorExePath falls back to the
    /// application directory, and licenseSummary only adds a line when it is not blank.
    /// </summary>
    public static string Describe(string root, string? processorExePath = null, string? licenseSummary = null)
    {
        var report = new StringBuilder();
        report.AppendLine($"{AppInfo.AppNamePlusVersion}  -  Diagnose");
        report.AppendLine($"Erstellt am: {DateTime.Now:dd.MM.yyyy HH:mm:ss}");

        Section(report, "Installation", report =>
        {
            report.AppendLine("AppContext.BaseDirectory      : " + AppContext.BaseDirectory);
            report.AppendLine("Prozess                       : " + ProcessDiagnostics.DescribeCurrent());
            report.AppendLine("Betriebssystem                : " +
                              $"{RuntimeInformation.OSDescription} ({RuntimeInformation.OSArchitecture}) / " +
                              $"{Environment.MachineName}");
            report.AppendLine("Laufzeit                      : " +
                              $"{RuntimeInformation.FrameworkDescription} / Kultur " +
                              $"{System.Globalization.CultureInfo.CurrentUICulture.Name} / {TimeZoneInfo.Local.Id}");
            report.AppendLine("Benutzerprofil                : " + Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            if (!string.IsNullOrWhiteSpace(licenseSummary))
            {
                report.AppendLine("Testzeitraum                  : " + licenseSummary);
            }
        });

        Section(report, "Daten", report =>
        {
            report.AppendLine("Datenordner                   : " + root + (Directory.Exists(root) ? string.Empty : "  (fehlt)"));
            report.AppendLine("AZG_DATA                      : " + (Environment.GetEnvironmentVariable("AZG_DATA") ?? "(nicht gesetzt)"));
            // Loading options inside the section means a failed load keeps the two lines already
            // appended and only adds the error note after them; the same partial-output rule holds
            // for every section.
            var options = AppOptions.Load(root);
            report.AppendLine($"UI startet ersten Prozess    : {(options.ExternalProcessor ? "Ja" : "Nein")}, Intervall {options.CheckIntervalSeconds}s, " +
                              $"Autostart {(options.StartWithWindows ? "Ja" : "Nein")}");
            report.AppendLine($"Backup                       : {(options.Backup.Enabled ? "Ja" : "Nein")}  /  Fehlerbericht: {(options.ReportMalfunction ? "Ja" : "Nein")}  / " +
                              $"Mail konfiguriert: {(options.Mail.IsConfigured ? "Ja (" + options.Mail.AccountTypeName + ")" : "Nein")}");
        });

        Section(report, "Prozesse", report =>
        {
            List<string> processes = ProcessDiagnostics.DescribeProgramProcesses();
            // An empty list prints the note and the loop below then writes nothing, so the section
            // is never left without content.
            if (processes.Count == 0)
            {
                report.AppendLine("Keine Programmprozesse gefunden.");
            }

            foreach (string process in processes)
            {
                report.AppendLine(process);
            }
        });

        Section(report, "Verarbeitungsdienst", report =>
        {
            string heartbeatPath = ProcessorService.HeartbeatFile(root);
            if (!File.Exists(heartbeatPath))
            {
                report.AppendLine("Keine Laufzeitinformation vorhanden.");
                return;
            }

            // Both sides are UTC, so the age does not depend on the local time zone; a heartbeat
            // written 20 seconds ago yields "20.0s alt (veraltet)".
            double ageSeconds = (DateTime.UtcNow - File.GetLastWriteTimeUtc(heartbeatPath)).TotalSeconds;
            // The cut-off is strict: an age of exactly 15 seconds counts as stale, matching the
            // 15-second window passed to IsAlive below.
            report.AppendLine($"Laufzeitinformation          : {ageSeconds:F1}s alt ({(ageSeconds < 15 ? "frisch" : "veraltet")})");

            // The heartbeat can be present but unreadable, in which case info is null, the detail
            // line is skipped and Classify still runs with null.
            ProcessorService.HeartbeatInfo? info = ProcessorService.ReadHeartbeat(root);
            if (info is not null)
            {
                report.AppendLine("                              : " + info.Describe());
            }

            bool alive = ProcessorService.IsAlive(root, TimeSpan.FromSeconds(15));
            // Classify receives the current process id, the two liveness checks as delegates and
            // the machine name, and the resulting state is printed through its ToString.
            ExternalProcessorState state = ExternalProcessorPolicy.Classify(
                info,
                alive,
                Environment.ProcessId,
                ProcessDiagnostics.IsUiProcessAlive,
                ProcessDiagnostics.IsProcessorAlive,
                Environment.MachineName);
            report.AppendLine("Bewertung                     : " + state);
        });

        Section(report, "Windows-Dienste", report =>
        {
            string processorExe = processorExePath
                                  ?? Path.Combine(AppContext.BaseDirectory, AppInfo.ProcessorExeName);
            var services = ServiceLocator.FindAllForInstallation(processorExe);
            if (services.Count == 0)
            {
                report.AppendLine("Kein zugehoeriger Dienst eingetragen.");
            }

            foreach (ServiceInfo service in services)
            {
                // IsRunning is queried separately for each service, and the delayed-start suffix
                // only appears when DelayedAutoStart is set.
                report.AppendLine($"{service.ServiceName}: {(ServiceLocator.IsRunning(service.ServiceName) ? "laeuft" : "gestoppt")} / {service.StartMode}{(service.DelayedAutoStart ? ", verzoegert" : string.Empty)}  [{service.Account}] [{service.ConfigState}]  -> {service.ImagePath}");
            }
        });

        Section(report, "Profile", report =>
        {
            var profiles = new ProfileStore(root).Load();
            if (profiles.Count == 0)
            {
                report.AppendLine("Keine Profile vorhanden.");
            }

            foreach (var profile in profiles)
            {
                // The Training figure reads TrainingCount/active tasks/all tasks, so a profile
                // with 3 trainings and 4 tasks of which 2 are active shows "Training 3/2/4".
                report.AppendLine($"{profile.Name}: {(profile.Enabled ? "aktiv" : "pausiert")}{(profile.Locked ? ", Profil gesperrt" : string.Empty)}, Ausgabe {profile.OutputFormat}, Training {profile.TrainingCount}/{profile.Tasks.Count(task => task.Active)}/{profile.Tasks.Count}");
                report.AppendLine("    Eingang: " + DescribeFolder(profile.InputFolder));
                report.AppendLine("    Probe  : " + DescribeFolder(profile.SampleFolder));
                // A blank sample folder is passed as empty so DescribeFolder reports "(nicht
                // gesetzt)" instead of probing the result folder name as a relative path.
                report.AppendLine("    Probe-Ausgabe: " + DescribeFolder(string.IsNullOrWhiteSpace(profile.SampleFolder) ? string.Empty : Path.Combine(profile.SampleFolder, ProfileStore.SampleResultFolderName)));
                report.AppendLine("    Ausgabe: " + DescribeFolder(profile.OutputFolder));
            }
        });

        Section(report, "Speicherverbrauch", report =>
        {
            var folders = new[]
            {
                "Auftraege", "Archiv", "Protokolle", "Lernstand", "Logs"
            };
            foreach (string folder in folders)
            {
                string path = Path.Combine(root, folder);
                if (!Directory.Exists(path))
                {
                    report.AppendLine($"{folder}: fehlt");
                    continue;
                }

                // Enumeration errors here are not caught locally, so they end the whole section
                // through Section and the remaining folders in the list are not reported.
                string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                long bytes = files.Sum(file =>
                {
                    try
                    {
                        // A file that vanished or cannot be read after enumeration counts as 0
                        // bytes instead of failing the sum.
                        return new FileInfo(file).Length;
                    }
                    catch
                    {
                        return 0;
                    }
                });
                // Integer division truncates, so 1500 bytes shows as 1 KB and anything under 1024
                // bytes as 0 KB.
                report.AppendLine($"{folder}: {files.Length} Dateien, {bytes / 1024} KB");
            }
        });

        return report.ToString();
    }

    /// <summary>Counts the files matching the pattern inside the folder.</summary>
    private static string DescribeFolder(string folder, string filePattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        // Null, empty and whitespace-only paths all count as not configured.
        if (string.IsNullOrWhiteSpace(folder))
        {
            return "(nicht gesetzt)";
        }

        try
        {
            // With the default arguments only files directly in the folder are counted, not those
            // in subfolders.
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, filePattern, searchOption).Length + " Dateien"
                : "(fehlt)";
        }
        catch (Exception ex)
        {
            // Only the exception type name is reported here, unlike Section, which also includes
            // the message.
            return "nicht lesbar: " + ex.GetType().Name;
        }
    }

    /// <summary>
    /// Writes the bracketed heading first, so a section that throws still shows its title followed
    /// by the error note.
    /// </summary>
    private static void Section(StringBuilder report, string title, Action<StringBuilder> action)
    {
        report.AppendLine();
        report.AppendLine("[" + title + "]");
        try
        {
            action(report);
        }
        catch (Exception ex)
        {
            // Type name and message go on one line so the report keeps one line per fact.
            report.AppendLine("(nicht auslesbar: " + ex.GetType().Name + ": " + ex.Message + ")");
        }
    }
}
