using System.Text.Json.Serialization;

namespace PrisaRel;

/// <summary>
/// One step of a profile's task list, run on each output file in order (see <see cref="TaskRunner"/>).
/// Saved inside the profile JSON: the property names are the file format.
/// </summary>
public sealed class ProfileTask
{
    public TaskType Type { get; set; } = TaskType.Rename;
    public bool Active { get; set; } = true;
    /// <summary>Tells tasks apart in the GUI's page cache; not saved.</summary>
    [JsonIgnore] public Guid Id { get; } = Guid.NewGuid();

    // ─── File tasks (rename, move, copy) ────────────────────────────────
    /// <summary>Target folder (placeholders allowed); empty keeps the file's folder.</summary>
    public string FixedPath { get; set; } = string.Empty;
    /// <summary>Target file name (placeholders allowed); empty keeps the name.</summary>
    public string Filename { get; set; } = string.Empty;
    public FileExistsOption ExistsOption { get; set; } = FileExistsOption.AddNumbering;

    // ─── E-mail task ────────────────────────────────────────────────────
    public RecipientType RecipientType { get; set; } = RecipientType.Fixed;
    /// <summary>Fixed recipient address(es), placeholders allowed.</summary>
    public string Recipient { get; set; } = string.Empty;
    /// <summary>CSV list mapping a key of the invoice to an e-mail address.</summary>
    public string RecipientCsvFilePath { get; set; } = string.Empty;
    public string RecipientCsvDelimiter { get; set; } = ";";
    /// <summary>Value looked up in the key column (placeholders allowed).</summary>
    public string RecipientCsvKey { get; set; } = "$(BuyerId)";
    /// <summary>1-based column holding the key.</summary>
    public int RecipientCsvKeyColumn { get; set; } = 1;
    /// <summary>1-based column holding the e-mail address.</summary>
    public int RecipientCsvEmailColumn { get; set; } = 2;
    /// <summary>Without a matching row, use the buyer's address from the invoice.</summary>
    public bool RecipientCsvFallbackToInvoice { get; set; }
    /// <summary>Without a matching row (and no invoice address), send here.</summary>
    public string RecipientCsvFallbackAddress { get; set; } = string.Empty;
    public string CC { get; set; } = string.Empty;
    public string BCC { get; set; } = string.Empty;
    public string Subject { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public bool AttachVisualReceipt { get; set; }
    public bool AttachOriginalPdf { get; set; }
    public bool AttachValidationReport { get; set; }
    public bool SaveAsDraft { get; set; }

    public ProfileTask Clone() => (ProfileTask)MemberwiseClone();

    /// <summary>Configuration errors of this task (empty when it can run).</summary>
    public List<string> Validate()
    {
        var errors = new List<string>();
        switch (Type)
        {
            case TaskType.Move:
            case TaskType.Copy:
            case TaskType.NetDirectory:
                if (string.IsNullOrWhiteSpace(FixedPath))
                    errors.Add($"{TypeName(Type)}: Zielordner fehlt.");
                break;
            case TaskType.Rename:
                if (string.IsNullOrWhiteSpace(Filename))
                    errors.Add($"{TypeName(Type)}: Dateiname fehlt.");
                break;
            case TaskType.SendEmail:
                if (RecipientType == RecipientType.Fixed && string.IsNullOrWhiteSpace(Recipient))
                    errors.Add($"{TypeName(Type)}: Empfänger fehlt.");
                if (RecipientType == RecipientType.Csv && string.IsNullOrWhiteSpace(RecipientCsvFilePath))
                    errors.Add($"{TypeName(Type)}: CSV-Empfängerliste fehlt.");
                if (RecipientType == RecipientType.Csv && (RecipientCsvKeyColumn < 1 || RecipientCsvEmailColumn < 1))
                    errors.Add($"{TypeName(Type)}: Spalten der CSV-Empfängerliste beginnen bei 1.");
                break;
        }
        return errors;
    }

    /// <summary>Start of a log line of a task that was carried out (the log report counts by it).</summary>
    public static string DoneName(TaskType type) => type switch
    {
        TaskType.Rename => "Umbenannt",
        TaskType.Move => "Verschoben",
        TaskType.Copy => "Kopiert",
        TaskType.SendEmail => "E-Mail",
        TaskType.NetDirectory => "Abgelegt",
        _ => type.ToString(),
    };

    /// <summary>Name of the task type, as shown in the task list and in failed log lines.</summary>
    public static string TypeName(TaskType type) => type switch
    {
        TaskType.Rename => "Umbenennen",
        TaskType.Move => "Verschieben",
        TaskType.Copy => "Kopieren",
        TaskType.SendEmail => "E-Mail senden",
        TaskType.NetDirectory => "Im Netzwerkordner ablegen",
        _ => type.ToString(),
    };
}
