using PrisaRel;
using AutomaticZugferdGenerator.Localization;

namespace AutomaticZugferdGenerator.Services;

/// <summary>
/// GUI-seitige automatische Sicherung: prüft minütlich, ob laut Zeitplan ein
/// Backup fällig ist, merkt sich Profiländerungen und spielt Backups zurück.
/// </summary>
public sealed class BackupService
{
    public static readonly BackupService Instance = new();

    /// <summary>
    /// Solange ein Backup zurückgespielt wird, darf keine automatische
    /// Sicherung auf die Datenbank zugreifen.
    /// </summary>
    public static bool IsRestoring { get; private set; }

    private System.Timers.Timer? _timer;
    private bool _started;
    private int _busy;

    public void Start()
    {
        if (_started) return;
        _started = true;

        // remember profile edits for the backup schedule
        ProfileStore.Changed += OnProfilesChanged;

        _timer = new System.Timers.Timer { Interval = 60_000, Enabled = true };
        _timer.Elapsed += (_, _) => Tick();

        // run an overdue backup shortly after application start
        _ = Task.Run(async () =>
        {
            try
            {
                // Waits 10 s after startup, then runs the same schedule check as the one-minute
                // timer.
                await Task.Delay(10_000);
                Tick();
            }
            catch (Exception ex)
            {
                PrisaRel.ErrorLog.Write("BackupService.Start", ex);
            }
        });
    }

    private void OnProfilesChanged()
    {
        try
        {
            BackupOptions b = AppData.Options.Backup;
            if (!b.Enabled || !b.AfterProfileChanges) return;

            // The change time is saved in the state file, so the schedule still sees it after a
            // restart.
            BackupState state = BackupState.Load(AppData.Root);
            state.LastProfileChangeUtc = DateTime.UtcNow;
            state.Save(AppData.Root);
        }
        catch (Exception ex)
        {
            PrisaRel.ErrorLog.Write("BackupService.OnProfilesChanged", ex);
        }
    }

    private void Tick()
    {
        // Only one Tick runs at a time. A tick that overlaps the startup run or a slow backup just
        // returns.
        if (Interlocked.CompareExchange(ref _busy, 1, 0) != 0) return;
        try
        {
            // während eines Restores darf kein Backup die Datenbank lesen
            if (IsRestoring) return;

            BackupOptions opt = AppData.Options.Backup;
            if (!opt.Enabled) return;

            BackupState state = BackupState.Load(AppData.Root);
            if (!BackupScheduler.ShouldCreateBackup(opt, DateTime.UtcNow,
                    state.LastAutoBackupUtc, state.LastProfileChangeUtc))
                return;

            BackupManager.CreateBackup(AppData.Root, opt, updateStamp: true, out _);
        }
        catch (Exception ex)
        {
            PrisaRel.ErrorLog.Write("BackupService.Tick", ex);
        }
        finally
        {
            Interlocked.Exchange(ref _busy, 0);
        }
    }

    /// <summary>
    /// Called on application close: creates a backup when the schedule says
    /// pending changes must be secured on shutdown.
    /// </summary>
    public void FlushPendingBackup()
    {
        try
        {
            // Without Start no schedule was active, so there is nothing to flush.
            if (IsRestoring || !_started) return;

            BackupOptions opt = AppData.Options.Backup;
            BackupState state = BackupState.Load(AppData.Root);
            if (!BackupScheduler.ShouldFlushOnShutdown(opt, DateTime.UtcNow,
                    state.LastAutoBackupUtc, state.LastProfileChangeUtc))
                return;

            BackupManager.CreateBackup(AppData.Root, opt, updateStamp: true, out _);
        }
        catch (Exception ex)
        {
            PrisaRel.ErrorLog.Write("BackupService.FlushPendingBackup", ex);
        }
    }

    public bool CreateBackupNow(out string result) =>
        BackupManager.CreateBackup(AppData.Root, AppData.Options.Backup, updateStamp: true, out result);

    public bool Restore(string zipPath, out string error)
    {
        // ab hier darf keine automatische Sicherung mehr die Datenbank lesen
        IsRestoring = true;
        // Waits until a Tick already in progress releases _busy. Ticks that start later see
        // IsRestoring and return.
        while (Interlocked.CompareExchange(ref _busy, 0, 0) != 0)
            System.Threading.Thread.Sleep(100);

        // Läuft der Processor in diesem Prozess, wird er vor dem Restore gestoppt
        // und danach bei Misserfolg wieder gestartet.
        bool restartAfter = !AppData.Options.ExternalProcessor && !Program.NoProcessor;
        try { if (restartAfter) AppManager.Instance.Stop(); }
        catch (Exception ex) { PrisaRel.ErrorLog.Write("BackupService.Restore.StopProcessor", ex); }

        // Allows six seconds when this process stopped its own processor, and one second otherwise
        // for an external processor to go quiet.
        DateTime deadline = DateTime.UtcNow.AddSeconds(restartAfter ? 6 : 1);
        while (ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(3)) && DateTime.UtcNow < deadline)
            System.Threading.Thread.Sleep(300);
        // Checked once more after the loop, because the deadline may have ended it while the
        // processor was still alive.
        if (ProcessorService.IsAlive(AppData.Root, TimeSpan.FromSeconds(3)))
        {
            // Restore nicht ausführen, solange ein Processor die Datenbank nutzt
            IsRestoring = false;
            if (restartAfter) AppManager.Instance.Restart();
            error = UIStrings.Get("Backup.RestoreBlocked");
            return false;
        }

        bool ok = BackupManager.Restore(AppData.Root, AppData.Options.Backup, zipPath, out error);
        // On success IsRestoring stays set, so no automatic backup reads the restored database
        // afterwards.
        if (!ok)
        {
            IsRestoring = false;
            if (restartAfter) AppManager.Instance.Restart();
        }
        return ok;
    }
}
