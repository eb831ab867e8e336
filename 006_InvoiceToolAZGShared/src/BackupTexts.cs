namespace PrisaRel;

/// <summary>Messages of <see cref="BackupManager"/> and <see cref="BackupRetention"/>.</summary>
internal static class Texts
{
    public const string BackupFilesMissing = "Sicherung: Dateien fehlen in der Sicherung: ";
    public const string BackupIncomplete = "Die Sicherung ist unvollständig, folgende Dateien konnten nicht gelesen werden: ";
    public const string BackupIncompleteRemoved = "Unvollständige Sicherung entfernt: ";
    public const string BackupNotForProductFmt = "Die Sicherung stammt von „{0}“ und kann in „{1}“ nicht wiederhergestellt werden.";
    public const string CouldNotCreateBackup = "Sicherung konnte nicht erstellt werden";
    public const string CouldNotCreateSupportBackup = "Sicherung für das Supportpaket konnte nicht erstellt werden";
    public const string CouldNotDeleteBackup = "Alte Sicherung konnte nicht gelöscht werden: ";
    public const string NoSafetyCopy = "Die Wiederherstellung wurde abgebrochen, weil keine Sicherheitskopie der aktuellen Daten angelegt werden konnte: ";
    public const string NotValidBackupManifest = "Die Datei ist keine gültige Sicherung (Inhaltsverzeichnis fehlt oder ist beschädigt).";
    public const string OldBackupsCheckFailed = "Prüfung alter Sicherungen fehlgeschlagen";
    public const string RestoreCanceledNoSafety = "Wiederherstellung abgebrochen, Sicherheitskopie unvollständig: ";
    public const string RestoreCanceledNoSafetyCopy = "Wiederherstellung abgebrochen, keine Sicherheitskopie";
    public const string RestoreFailedBackKept = "Die Wiederherstellung ist fehlgeschlagen; die bisherigen Daten wurden zurückgeholt: ";
    public const string RestoreFailedSafetyFailed = "Die Wiederherstellung ist fehlgeschlagen, und die Sicherheitskopie konnte nicht zurückgespielt werden. Sie liegt unter ";
    public const string RestoreFailedSafetyFailedMid = ". Fehler: ";
    public const string RestoreFailedSafetyRestore = "Wiederherstellung fehlgeschlagen";
    public const string SafetyBackupIncomplete = "Die Sicherheitskopie der aktuellen Daten ist unvollständig (";
    public const string SafetyBackupIncompleteSuffix = "); die Wiederherstellung wurde nicht begonnen.";
    public const string SafetyRestoreFailed = "Zurückspielen der Sicherheitskopie fehlgeschlagen";
    public const string SupportBackupNotRestorable = "Ein Supportpaket kann nicht als Sicherung wiederhergestellt werden.";
}
