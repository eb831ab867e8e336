namespace PrisaRel;

/// <summary>Result of one invoice run: converted, reviewed or rejected (§4.4).</summary>
public sealed class ConversionResult
{
    public required string PdfPath { get; init; }
    public required string BaseName { get; init; }
    public required InvoiceRecognition.PdfDocument Document { get; init; }
    public required InvoiceCore.InvoiceModel Model { get; init; }
    public required string NormalizedText { get; init; }
    public required s2industries.ZUGFeRD.InvoiceDescriptor Descriptor { get; init; }
    /// <summary>The profile's XML, kept for correction and the head-requirement checks.</summary>
    public required byte[] Xml { get; init; }
    public required string XmlPath { get; init; }
    public string? OutputPdfPath { get; init; }
    public required string FieldsPath { get; init; }
    public required string ReportPath { get; init; }
    public required List<string> TextCheckFailures { get; init; }
    public required InvoiceCore.ValidationOutcome Validation { get; init; }
    /// <summary>The stamped copy could not be written (a §6.3.12 rejection); set when so.</summary>
    public string? EmbedFailure { get; init; }
    /// <summary>The digital signature could not be taken into the output (§4.7.2 step 15).</summary>
    public string? SignatureRejection { get; init; }

    public long MsAnalyze { get; init; }
    public long MsRead { get; init; }
    public long MsXml { get; init; }
    public long MsValidate { get; init; }

    /// <summary>The text that names why a digitally signed input is rejected.</summary>
    public const string SignedPdfReason =
        "Die Rechnung ist digital signiert, und die Signatur gilt für die erzeugte " +
        "ZUGFeRD-Datei nicht (Option 'Digital signierte Rechnungen verarbeiten' auf der " +
        "Seite Ausgabe der Profileinstellungen).";

    /// <summary>
    /// True if the invoice goes to rejected/ (§4.4.4): warnings §4.3.11–19 carried, a failed
    /// text cross-check, a failed XSD (§4.7.2 step 7, rule G09), an output that could not be
    /// written (§6.3.12), or a digital signature the output could not keep (§4.7.2 step 15).
    /// </summary>
    public bool Rejected =>
        Model.Warnings.Count > 0 || TextCheckFailures.Count > 0 || !Validation.Passed
        || EmbedFailure != null || SignatureRejection != null;

    /// <summary>Every finding of the run: §4.3.11–19 warnings, text checks, XSD, §6.3.12, the signature.</summary>
    public IEnumerable<string> RejectionReasons =>
        Model.Warnings
            .Select(w => $"{RejectionStage.Interpretation}: {w}")
            .Concat(TextCheckFailures.Select(t => $"{RejectionStage.TextCheck}: {t}"))
            .Concat(Validation.Errors.Select(e => $"{RejectionStage.Validation}: {e}"))
            .Concat(EmbedFailure is null ? Array.Empty<string>()
                : [$"{RejectionStage.Validation}: " +
                   (EmbedFailure.StartsWith("G09: ", StringComparison.Ordinal) ? EmbedFailure[5..] : EmbedFailure)])
            .Concat(SignatureRejection is null ? Array.Empty<string>()
                : [$"{RejectionStage.Validation}: {SignatureRejection}"]);
}
