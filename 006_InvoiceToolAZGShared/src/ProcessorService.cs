using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrisaRel
{
    /// <summary>
    /// Der Hintergrund-Prozessor: prüft in festem Intervall die Hotfolder-Profile, ohne GUI.
    ///
    /// Steuerung über Dateien im Daten-Ordner, da der Dienst in Session 0 läuft und die GUI-Aktionen
    /// sonst keinen Zugriff auf ihn hätten:
    /// - Schreibt die GUI die Trigger-Datei, startet der Dienst sofort eine Prüfung.
    /// - Schreibt die GUI die Stop-Datei, endet der Dienst geordnet.
    /// - Der Herzschlag ist die Datei-Änderungszeit; die GUI prüft, ob der Dienst lebt.
    /// </summary>
    public sealed class ProcessorService
    {
        private readonly ProfileStore _store;
        private readonly ProcessingLog _log;
        private readonly string _workRoot;
        private readonly ProcessingNotifier _notifier;
        private System.Func<bool> _licenseCheck;
        private bool _waitingForLicense;
        private DateTime _startedUtc;
        private DateTime _nextMalfunctionCheckUtc;
        private volatile AppOptions _options;
        private bool _isService;
        private int _parentProcessId;
        private readonly Dictionary<string, string> _regressionStamps = new Dictionary<string, string>();
        private readonly Dictionary<string, FolderProcessor> _processors = new Dictionary<string, FolderProcessor>();

        public ProcessorService(ProfileStore store, ProcessingLog log, string workRoot)
        {
            _store = store;
            _log = log;
            _workRoot = workRoot;
            Directory.CreateDirectory(workRoot);
            _notifier = new ProcessingNotifier(store.Root);
        }

        /// <summary>Versand-Benachrichtigungen nach raten-Einstellungen.</summary>
        public ProcessingNotifier Notifier => _notifier;

        public event Action<string> Message;

        /// <summary>Liefert den aktuellen Lizenzstand. Ohne gültige Lizenz kommt false.</summary>
        public Func<bool> LicenseCheck
        {
            get => _licenseCheck;
            set => _licenseCheck = value;
        }

        /// <summary>True, solange ohne gültige Lizenz kein Anlagenstapel verarbeitet wird.</summary>
        public bool WaitingForLicense => _waitingForLicense;

        /// <summary>Setzt den Wartezustand auf eine gültige Lizenz.</summary>
        private void SetWaitingForLicense(bool waiting) => _waitingForLicense = waiting;

        /// <summary>True, wenn der Prozess als Windows-Dienst läuft; wird im Herzschlag vermerkt.</summary>
        public bool IsService
        {
            get => _isService;
            set => _isService = value;
        }

        /// <summary>PID des startenden Programms (0 = unbekannt). Endet dieses, beendet sich die Laufschleife.</summary>
        public int ParentProcessId
        {
            get => _parentProcessId;
            set => _parentProcessId = value;
        }

        /// <summary>Prüft jedes aktive Profil einmal auf neue Dateien. Liefert die Zahl gesendeter Dateien zurück.</summary>
        public int RunOnce(CancellationToken ct = default)
        {
            TaskEnvironment environment = TaskEnvironment.Load(_store.Root);
            List<NotificationItem> notifications = [];
            int sent = 0;
            var profiles = _store.Load();

            foreach (var profile in profiles)
            {
                if (ct.IsCancellationRequested) break;
                if (!profile.Enabled) continue;

                var issues = profile.Validate()
                    .Concat(profile.ReadinessWarnings()).ToList();
                if (issues.Count > 0)
                {
                    Message?.Invoke($"{profile.Name}: " + string.Join("; ", issues));
                    AddErrorNotification(notifications, environment.Options, profile,
                        "Profil gesperrt: " + string.Join("; ", issues),
                        CountInputFiles(profile),
                        "Profil ist gesperrt: " + string.Join("; ", issues));
                    continue;
                }

                try
                {
                    EnsureRegression(profile);

                    if (!_processors.TryGetValue(profile.Id, out var fp))
                        _processors[profile.Id] = fp = new FolderProcessor(profile, _log, _workRoot);
                    else fp.Profile = profile; // Einstellungen können sich geändert haben
                    fp.Environment = environment;

                    // Gesperrte Profile werden nicht verarbeitet; die Eingangsdateien bleiben liegen.
                    if (profile.Locked)
                    {
                        int pending = fp.PendingFiles().Count;
                        if (pending > 0)
                        {
                            Message?.Invoke($"{profile.Name}: gesperrt – {profile.LockReason}");
                            AddErrorNotification(notifications, environment.Options, profile,
                                "Profil gesperrt: " + profile.LockReason, pending,
                                "Eingangsdateien bleiben unverändert liegen: " + profile.LockReason);
                        }
                        continue;
                    }

                    // Ergebnisse des Laufs sammeln, um daraus Benachrichtigungen abzuleiten.
                    var results = new List<FileResult>();
                    sent += fp.ProcessPending(ct, results);
                    foreach (var result in results)
                        notifications.AddRange(ProcessingNotifications.FromResult(profile.Name, result));
                }
                catch (Exception ex)
                {
                    Message?.Invoke($"{profile.Name}: {ex.Message}");
                    AddErrorNotification(notifications, environment.Options, profile,
                        "Lauf fehlgeschlagen: " + ex.Message, CountInputFiles(profile),
                        "Profil-Lauf fehlgeschlagen: " + ex.Message);
                }
            }

            // Inaktivitäts-Hinweise höchstens einmal pro Stunde auswerten.
            if (ProcessingNotifications.IsActive(environment.Options, NotificationKind.Inactive)
                && DateTime.UtcNow >= _nextInactivityCheckUtc)
            {
                _nextInactivityCheckUtc = DateTime.UtcNow.AddHours(1);
                notifications.AddRange(BuildInactivityNotifications(profiles, environment.Options, DateTime.Now));
            }

            try { Notifier.Deliver(environment.Options, notifications, DateTime.Now); }
            catch (Exception ex) { ErrorLog.Write("Benachrichtigung", ex); }

            return sent;
        }

        /// <summary>Legt für ein gesperrtes Profil eine Störungs-Benachrichtigung an. Die Raten-Gruppe ist das
        /// Profil und der Grund, damit mehrere Blätter unter einem Grund einen Hinweis ergeben statt dreißig.</summary>
        private void AddErrorNotification(List<NotificationItem> notifications, AppOptions options, ProcessingProfile profile,
                                          string reason, int fileCount, string detail)
        {
            if (fileCount <= 0 || !ProcessingNotifications.IsActive(options, NotificationKind.Error)) return;
            // Raten-Gruppe nach der Ursache, nicht nach dem Profil allein: ein Grund, der sich ändert, ist eine neue Mitteilung.
            if (!Notifier.Due(profile.Id + "|" + reason, DateTime.UtcNow)) return;
            string countText = fileCount == 1 ? "Das unveränderte Eingangsblatt bleibt liegen." : fileCount + " Eingangsblätter bleiben liegen.";
            notifications.Add(new NotificationItem(NotificationKind.Error, profile.Name,
                countText, detail, profile.InputFolder, string.Empty, null));
        }

        /// <summary>Zahl der Eingangsdateien eines Profils.</summary>
        private static int CountInputFiles(ProcessingProfile profile)
        {
            try { return Directory.Exists(profile.InputFolder)
                    ? Directory.EnumerateFiles(profile.InputFolder, "*.pdf").Count() : 0; }
            catch { return 0; }
        }

        /// <summary>Baut die Inaktivitäts-Hinweise für aktive, nicht gesperrte Profile anhand des
        /// Verarbeitungsprotokolls.</summary>
        private List<NotificationItem> BuildInactivityNotifications(List<ProcessingProfile> profiles,
                                                            AppOptions options, DateTime now)
        {
            var items = new List<NotificationItem>();
            var entries = _log.Read(int.MaxValue);
            foreach (var profile in profiles.Where(p => p.Enabled && !p.Locked))
            {
                var lastEntry = entries.LastOrDefault(l => l.Profile == profile.Name && l.Outcome != FileOutcome.Sent);
                var time = lastEntry?.Time;
                var inactiveSince = ProcessingNotifications.InactiveSince(
                    profile.CreationTime, time, now, options.InactivityDays);
                if (inactiveSince is null) continue;
                // Hinweis für eine langzeitstille Einrichtung nur einmal je Zeitpunkt, nicht je Auswertung.
                if (!Notifier.FirstTime("inactive|" + profile.Id, inactiveSince.Value)) continue;
                string text = time is null
                    ? "seit der Einrichtung am " + profile.CreationTime.ToString("d") + " noch kein Beleg verarbeitet"
                    : "der letzte Beleg ist vom " + time.Value.ToString("d") + ", seit " + (int)(now - time.Value).TotalDays + " Tagen kein neuer";
                items.Add(new NotificationItem(NotificationKind.Inactive, profile.Name,
                    string.Empty, text, profile.InputFolder, string.Empty, null));
            }

            return items;
        }

        /// <summary>Führt die Regression für «p» aus, sobald sich sein Stand geändert hat, und sperrt oder
        /// entsperrt das Profil nach dem Ergebnis.</summary>
        public void EnsureRegression(ProcessingProfile p)
        {
            var stamp = ProfileRegression.Stamp(p);
            if (_regressionStamps.TryGetValue(p.Id, out var prev) && prev == stamp) return;
            var result = ProfileRegression.Run(p, _workRoot);
            _regressionStamps[p.Id] = stamp;

            bool wasLocked = p.Locked;
            p.Locked = !result.Passed;
            p.LockReason = result.Passed ? string.Empty
                : "Regression fehlgeschlagen: " + string.Join("; ", result.Deviations.Take(3));
            // Speichern bei einem Zustandswechsel oder solange das Profil gesperrt ist.
            if (p.Locked != wasLocked || p.Locked) _store.Save(p);
            Message?.Invoke($"{p.Name}: {result.Summary}{(p.Locked ? " – gesperrt; Eingangsdateien bleiben liegen" : string.Empty)}");
            foreach (var d in result.Deviations)
                Message?.Invoke($"{p.Name}: Regression: {d}");
        }

        /// <summary>Folder (below the data root) and name of the processor's diagnostics file.</summary>
        public const string DiagnoseDirName = AppInfo.OutFolderName;
        public const string DiagnoseFileName = DiagnosticsLog.FileName;

        public static string TriggerFile(string root) => Path.Combine(root, "service", "trigger");
        public static string StopFile(string root) => Path.Combine(root, "service", "stop");
        public static string HeartbeatFile(string root) => Path.Combine(root, "service", "heartbeat");
        public static string LastRunFile(string root) => Path.Combine(root, "service", "lastrun");

        private static DateTime FileTimeUtc(string path) =>
            File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;

        /// <summary>Zeitpunkt des letzten Prüflaufs (Änderungszeit der Lastrun-Datei); MinValue ohne Datei.</summary>
        public static DateTime LastRunUtc(string root)
            => FileTimeUtc(ProcessorService.LastRunFile(root));

        /// <summary>Zeitpunkt des letzten Lebenszeichens des Dienstes (Änderungszeit der Herzschlag-Datei);
        /// MinValue ohne Datei.</summary>
        public static DateTime LastHeartbeatUtc(string root)
            => FileTimeUtc(ProcessorService.HeartbeatFile(root));

        /// <summary>Vermerkt eine gewuenschte Pruefung; der Dienst antwortet in seinem naechsten Zug.</summary>
        public static void RequestCheckNow(string root)
        {
            Directory.CreateDirectory(Path.Combine(root, "service"));
            File.WriteAllText(ProcessorService.TriggerFile(root), DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public static void RequestStop(string root)
        {
            Directory.CreateDirectory(Path.Combine(root, "service"));
            File.WriteAllText(ProcessorService.StopFile(root), DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        /// <summary>True, wenn der Dienst einen frischen Herzschlag geschrieben hat.</summary>
        public static bool IsAlive(string root, TimeSpan maxAge)
        {
            var path = ProcessorService.HeartbeatFile(root);
            return File.Exists(path) && (DateTime.UtcNow - File.GetLastWriteTimeUtc(path)) < maxAge;
        }

        public static void WriteHeartbeat(string root, bool isService, int parentPid)
        {
            using var process = Process.GetCurrentProcess();
            Directory.CreateDirectory(Path.Combine(root, "service"));
            File.WriteAllText(ProcessorService.HeartbeatFile(root),
                $"{DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}\nPid={process.Id}\nMode={(isService ? "service" : "inproc")}\nParent={parentPid}\nSession={process.SessionId}\nMachine={Environment.MachineName}\n");
        }

        /// <summary>Liest den Herzschlag-Inhalt (Pid, Parent, Session, Mode, Machine) samt Änderungszeit der Datei.
        /// Null bei fehlender Datei oder Lesefehler.</summary>
        public static HeartbeatInfo ReadHeartbeat(string root)
        {
            var path = ProcessorService.HeartbeatFile(root);
            try
            {
                if (!File.Exists(path)) return null;
                int pid = 0, parentPid = 0, session = -1;
                bool isService = false;
                string machine = string.Empty;
                string line = null;
                using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                using var reader = new StreamReader(stream);
                while ((line = reader.ReadLine()) is not null)
                {
                    int separator = line.IndexOf('=');
                    if (separator <= 0) continue;
                    var key = line[..separator].Trim(); var value = line[(separator + 1)..].Trim();
                    switch (key)
                    {
                        case "Pid": int.TryParse(value, out pid); break;
                        case "Parent": int.TryParse(value, out parentPid); break;
                        case "Session": int.TryParse(value, out session); break;
                        case "Mode": isService = value == "service"; break;
                        case "Machine": machine = value; break;
                    }
                }
                return new HeartbeatInfo(File.GetLastWriteTimeUtc(path), pid, isService, parentPid, session, machine);
            }
            catch { return null; }
        }

        /// <summary>True, wenn der Dienst gerade auf eine neue Lizenz wartet (State-Datei). Der GUI-Lauf
        /// prueft die Lizenz nicht in der Session des Benutzers, kennt den Stillstand aber trotzdem.</summary>
        public static bool IsWaitingForLicense(string root)
        {
            try
            {
                var path = StateFile(root);
                return File.Exists(path) && File.ReadAllText(path).Trim() == "needsLicense";
            }
            catch { return false; }
        }

        public static string StateFile(string root) => Path.Combine(root, "service", "state");

        /// <summary>Laufschleife. Prueft jede Sekunde die Steuerdateien, laedt die Optionen, prueft die Lizenz
        /// und startet im Intervall oder auf Anforderung einen Prueflauf. Der Herzschlag wird unabhaengig davon
        /// in einem eigenen Zeitgeber jede Sekunde geschrieben.</summary>
        public async Task RunLoopAsync(TimeSpan interval, CancellationToken ct)
        {
            var root = _store.Root;
            Directory.CreateDirectory(Path.Combine(root, "service"));
            // Gesetzte Sonderzustaende aus einem früheren Start zurücknehmen, bevor der Herzschlag neu beginnt.
            DeleteQuietly(StopFile(root)); DeleteQuietly(StateFile(root));
            Message?.Invoke($"Hintergrund-Prüfung gestartet (Intervall {interval.TotalSeconds:0} s, Profile: {_store.ProfilesFolder})");

            bool running = true;
            _startedUtc = DateTime.UtcNow;
            var parentWatch = new ParentWatch(ParentProcessId);
            if (ParentProcessId > 0 && !parentWatch.Active)
                DiagnosticsLog.Write(root, "Service", $"Score-Antwort: Prozess {ParentProcessId} nicht abfragbar — Herzschlag-Ausstieg aktiv");
            // Der Herzschlag läuft in einem eigenen Zeitgeber jede Sekunde, unabhängig von der Dauer eines Prüflaufs.
            var now = DateTime.UtcNow;
            var nextParentCheck = now.AddSeconds(3);
            using var heartbeatTimer = new System.Threading.Timer(_ =>
            {
                if (!Volatile.Read(ref running)) return;
                try
                {
                    ProcessorService.WriteHeartbeat(root, IsService, ParentProcessId);
                }
                catch { /* Herzschlag ist Nebenbuchhaltung; ein Fehlversuch soll den Dienst nicht beenden */ }
                try
                {
                    CheckMalfunction(root);
                }
                catch (Exception ex) { ErrorLog.Write("Betriebsunterbrechung", ex); }
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));

            DateTime nextRun = DateTime.UtcNow;
            DateTime nextLicenseCheck = DateTime.MinValue, nextPrune = DateTime.MinValue, nextOptionsLoad = DateTime.MinValue;
            bool licensed = true;
            while (!ct.IsCancellationRequested)
            {
                _loopTickUtc = DateTime.UtcNow;

                // Optionen im eigenen Takt holen, einmal je Minute statt in jedem Zug.
                if (DateTime.UtcNow >= nextOptionsLoad)
                {
                    try { _options = AppOptions.Load(root); }
                    catch (Exception ex) { ErrorLog.Write("Protokoll-Optionen lesen", ex); }
                    nextOptionsLoad = DateTime.UtcNow.AddMinutes(1);
                }

                // Stopp-Datei ist gewollter Beendigungs-Befehl, kein Fehler.
                if (System.IO.File.Exists(ProcessorService.StopFile(root)))
                {
                    ProcessorService.DeleteQuietly(ProcessorService.StopFile(root));
                    Message?.Invoke("Hintergrund-Prüfung beendet (Stop angefordert)");
                    DiagnosticsLog.Write(root, "Service", "Shutdown: user-requested stop");
                    break;
                }

                // Der Dienst endet, sobald das startende Programm nicht mehr lebt; geprüft alle drei Sekunden.
                if (DateTime.UtcNow >= nextParentCheck)
                {
                nextParentCheck = DateTime.UtcNow.AddSeconds(3);
                if (parentWatch.IsGone()) { Message?.Invoke("Hintergrund-Prüfung beendet (startender Prozess beendet)"); DiagnosticsLog.Write(root, "Service", "Shutdown: starter-process-gone score — PID " + ParentProcessId); break; }
                }

                // Updater-Abschaltung über die IPC-Brücke.
                if (IPCData.ShutDownProcessesForUpdate) {
                    Message?.Invoke("Hintergrund-Prüfung beendet (Update-Abschaltung)");
                    DiagnosticsLog.Write(root, "Service", "Shutdown: updater-requested (IPCData-Bridge)"); break;
                }

                // Protokoll einmal täglich auf die konfigurierte Aufbewahrung kürzen.
                if (DateTime.UtcNow >= nextPrune)
                {
                    try { _log.Prune(AppOptions.Load(root).LogRetentionDays); }
                    catch (Exception ex) { ErrorLog.Write("Protokoll kürzen", ex); }
                    nextPrune = DateTime.UtcNow.AddHours(24);
                }

                // Lizenz: ohne gültige Lizenz wird nichts verarbeitet. Der Ordnerstapel bleibt liegen.
                if (_licenseCheck != null && DateTime.UtcNow >= nextLicenseCheck)
                {
                    bool valid;
                    try { valid = _licenseCheck(); }
                    catch (Exception ex) { valid = false; ErrorLog.Write("Lizenzpruefung", ex); }
                    if (valid != licensed || (!valid && !WaitingForLicense))
                    {
                        if (valid) Message?.Invoke("Lizenz gültig - Stapelbetrieb wieder freigegeben");
                        else { Message?.Invoke("Keine gültige Lizenz - der Hotfolder-Dienst wartet bis das neue Rechtsmodell installiert ist. Belege im Eingangsordner bleiben liegen."); ErrorLog.Write("Hotfolder: Stapelbetrieb gestoppt", null); }
                    }
                    licensed = valid;
                    SetWaitingForLicense(!valid);
                    // Wartemarke für GUI und Einrichtungsassistent; der Text muss zu IsWaitingForLicense passen.
                    try { System.IO.File.WriteAllText(ProcessorService.StateFile(root), valid ? string.Empty : "needsLicense"); } catch { }
                    nextLicenseCheck = DateTime.UtcNow + (valid ? TimeSpan.FromHours(1) : TimeSpan.FromMinutes(1));
                }

                bool triggered = System.IO.File.Exists(ProcessorService.TriggerFile(root));
                if (triggered) ProcessorService.DeleteQuietly(ProcessorService.TriggerFile(root));

                if (licensed && (triggered || DateTime.UtcNow >= nextRun))
                {
                    try
                    {
                        RunOnce(ct);
                        _lastRunUtc = DateTime.UtcNow;
                        try { System.IO.File.WriteAllText(ProcessorService.LastRunFile(root), _lastRunUtc.ToString("yyyy-MM-dd HH:mm:ss")); } catch { }
                    }
                    catch (Exception ex) { Message?.Invoke("Fehler: " + ex.Message); }
                    nextRun = DateTime.UtcNow + interval;
                }

                try
                {
                    await Task.Delay(1000, ct);
                }
                catch (OperationCanceledException) { break; }
            }

            // Beim Beenden weder Herzschlag noch Wartezustand zurücklassen.
            Volatile.Write(ref running, false);
            using (var done = new System.Threading.ManualResetEvent(false))
                if (heartbeatTimer.Dispose(done)) done.WaitOne(TimeSpan.FromSeconds(5));
            ProcessorService.DeleteQuietly(ProcessorService.HeartbeatFile(root));
            ProcessorService.DeleteQuietly(ProcessorService.StateFile(root));
            Message?.Invoke("Hintergrund-Prüfung beendet");
        }

        private static void DeleteQuietly(string path)
        {
            try { if (System.IO.File.Exists(path)) System.IO.File.Delete(path); }
            catch { }
        }

        private DateTime _loopTickUtc = DateTime.MinValue; // letzter Zug der Laufschleife
        private DateTime _lastRunUtc = DateTime.MinValue; // letzter Verarbeitungslauf (Lastrun-Datei)
        private readonly MalfunctionAlarmTracker _malfunctionTracker = new MalfunctionAlarmTracker();
        private DateTime _nextInactivityCheckUtc = DateTime.MinValue; // Inaktivitäts-Hinweise

        /// <summary>Prüft höchstens alle zehn Sekunden auf eine Betriebsstörung (Stillstand) und meldet deren
        /// Beginn und Ende.</summary>
        private void CheckMalfunction(string root)
        {
            var now = DateTime.UtcNow;
            if (now < _nextMalfunctionCheckUtc) return; // hoechstens alle zehn Sekunden pruefen
            _nextMalfunctionCheckUtc = now.AddSeconds(10);
            var options = _options;
            if (options == null) return;
            int minutes = Math.Max(5, options.MalfunctionMinutes);
            var evaluation = MalfunctionDetector.Evaluate(now, _loopTickUtc,
                _lastRunUtc, minutes, _startedUtc);
            var transition = _malfunctionTracker.Update(evaluation.AnyStillstand && !WaitingForLicense, now, minutes);
            switch (transition)
            {
                case MalfunctionAlarmTracker.Transition.Notify:
                {
                    var text = MalfunctionNotifier.Message(evaluation.ReportSinceUtc.ToLocalTime());
                    Message?.Invoke("Betriebsstörung: " + text);
                    MalfunctionNotifier.Report(root, options, text, out _);
                    break;
                }
                case MalfunctionAlarmTracker.Transition.Recovered:
                    Message?.Invoke(MalfunctionNotifier.RecoveredMessage);
                    ErrorLog.Write(MalfunctionNotifier.RecoveredMessage, null);
                    break;
            }
        }

        /// <summary>Inhalt der Herzschlag-Datei samt ihrer Änderungszeit.</summary>
        public sealed record HeartbeatInfo(DateTime FileUtc, int Pid, bool IsService, int ParentPid, int Session, string Machine = "")
        {
            /// <summary>Menschenlesbare Angabe des letzten Herzschlags.</summary>
            public string Describe()
            {
                if (Pid > 0)
                    return $"PID {Pid}, {(IsService ? "Dienst" : "im Programm")}, {(ParentPid <= 0 ? "ohne Elternprozess" : "Eltern-PID " + ParentPid.ToString())}, Sitzung {Session}{(Machine.Length > 0 ? " auf " + Machine : string.Empty)}, vor {(DateTime.UtcNow - FileUtc).TotalSeconds:0} s";
                return $"Herzschlag ohne Prozessangabe, vor {(DateTime.UtcNow - FileUtc).TotalSeconds:0} s";
            }
        }
    }
}
