using MelroLia;
using InvoiceCore;

namespace PrisaRel;

/// <summary>
/// One preview per input PDF; Destination decides whether Tasks run now or wait.
/// </summary>
public sealed class ResultPreview
{
    public required string PdfPath { get; init; }
    public ConversionResult? Conversion { get; init; }
    /// <summary>
    /// Null whenever Conversion is null.
    /// </summary>
    public InvoiceModel? Model => Conversion?.Model;

    /// <summary>
    /// Defaults to true, so a preview built without a filter evaluation counts as matching.
    /// </summary>
    public bool FilterMatched { get; init; } = true;
    public string FilterReason { get; init; } = string.Empty;
    public FilterEvaluationReport? FilterReport { get; init; }

    /// Wohin die Rechnung gelangt:
    ///   Output        - direkt in den Ausgabeordner (alle Aufgaben)
    ///   Review        - im Pruefordner geparkt, Aufgaben warten auf Freigabe
    ///   Rejected      - regulaerer Fehler (XRechnung, Warning im strengen Modus)
    ///   FilterMismatch - nur Filter passt nicht: eigener Ordner
    ///   Locked        - Profil gesperrt, Datei wartet im Eingabeordner
    ///   Duplicate     - wurde schon ausgegeben
    public PreviewDestination Destination { get; init; }
    /// <summary>
    /// Input folder when Locked; error folder for Rejected and Duplicate.
    /// </summary>
    public string DestinationPath { get; init; } = string.Empty;
    public string ProcessedFolder { get; init; } = string.Empty;

    public List<string> Reasons { get; init; } = new();
    public LogEntry? PreviousDelivery { get; init; }

    public List<TaskPreview> Tasks { get; init; } = new();

    /// Wird beim Ausgeben der Rechnung die Kundennummer als Leitweg-ID (BuyerReference) verwendet?
    /// Nur gesetzt, wenn die Rechnung ausgegeben oder zur Freigabe geparkt wird.
    public bool CustomerNoAsBuyerReference { get; init; }

    /// Laufen die Aufgaben sofort? Nur bei direkter Ausgabe.
    public bool TasksRunNow => Destination == PreviewDestination.Output;
}
