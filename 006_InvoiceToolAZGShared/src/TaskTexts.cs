namespace PrisaRel;

/// <summary>Result texts of <see cref="TaskRunner"/> (German product texts).</summary>
internal static class LangCs
{
    public const string Dn = "N";
    public const string ExtTif = ".tif";
    public const string MailTempDir = TempFolderNameCore.AppRoot;
    public const string WorkerProfile = "Mail-";
    public const string TaskAttachLocked = "Anhang gesperrt oder nicht lesbar: ";
    public const string TaskAttachMissing = "Anhang nicht gefunden: ";
    public const string TaskAttachMissingSuffix = " – keine E-Mail erstellt.";
    public const string TaskCopySame = "Ziel ist die Datei selbst – nichts kopiert.";
    public const string TaskDraftSaved = "Als Entwurf gespeichert für ";
    /// <summary>Closes a draft message; also sits between number and extension of a renumbered target.</summary>
    public const string TaskDraftSavedSuffix = "";
    public const string TaskInvalidCsvRecipient = "Ungültige Empfängeradresse aus der CSV-Liste";
    public const string TaskInvalidCsvRecipientSep = ": ";
    public const string TaskInvalidRecipient = "Ungültige Empfängeradresse: ";
    public const string TaskNoRecipient = "Kein Empfänger angegeben.";
    public const string TaskNoSmtpSettings = "Kein Postausgang eingerichtet – als Entwurf gespeichert für ";
    public const string TaskNotOverwrote = "Ziel existiert bereits, nicht überschrieben: ";
    public const string TaskReceiptFailed = " – Sichtbeleg nicht erstellt: ";
    public const string TaskRecipientNote = "Empfänger: ";
    public const string TaskRecipientNoteSep = " – als Entwurf gespeichert.";
    public const string TaskSent = "gesendet an ";
    public const string TaskSmtpError = "Versand fehlgeschlagen: ";
    public const string TaskSmtpErrorMid = " – als Entwurf gespeichert für ";
    public const string TaskSourceMissing = "Datei nicht gefunden: ";
}

/// <summary>Numbered texts of <see cref="TaskRunner"/>. Stand-in: the build's hidden texts are not in the repository
/// and are not decoded; every id gives the same fixed placeholder.</summary>
internal static class Loc
{
    public static string Tr(int id) => "hidden_text";
}

/// <summary>Joiners of a task's log line (see <see cref="TaskResult.ToString"/>).</summary>
internal static class TL2
{
    public const string chainEnd = TaskResult.ChainEndMark + " ";
    public const string sentMailSeparator = " ";
    public const string resultSeparator = ": ";
    /// <summary>A draft sent later reads like a sent mail.</summary>
    public const string draftSentPrefix = "E-Mail " + LangCs.TaskSent;
}
