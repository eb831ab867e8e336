/*
 * Holds the settings for one conversion run as init-only values, fixed once the object is created;
 * OutputDirectory must be set by every creator, and ReceiptLeftText defaults to ProfileIO.AppName.
 */
#nullable enable
using InvoiceCore;

namespace PrisaRel;

// Optionen für einen Konvertierungslauf.
public sealed class ConversionOptions
{
    public required string OutputDirectory { get; init; }
    public string? BaseName { get; init; }
    public bool Embed { get; init; }
    public bool XRechnung { get; init; }
    public bool VisualReceipt { get; init; }
    public bool RejectWarnings { get; init; }
    public string ReceiptLeftText { get; init; } = ProfileIO.AppName;
    public EmbedEngine EmbedEngine { get; init; }
    public bool RejectSignedPdf { get; init; }
}
