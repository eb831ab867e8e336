/*
 * Holds one reported validation issue and classifies rule ids. ValidationFinding carries an
 * issue's id, rule, severity, message, location and source. ValidationFindingIds decides by
 * ordinal, case-sensitive prefix whether an id came from the validator itself or concerns the
 * hybrid or PDF container, and never classifies a null id.
 */
using System;
using Newtonsoft.Json;

namespace MelroLia;

public class ValidationFinding
{
    public string RuleId { get; set; } = string.Empty;
    public string Rule { get; set; } = string.Empty;
    public ValidationSeverity Severity { get; set; }
    public string Text { get; set; } = string.Empty;
    public string Location { get; set; } = string.Empty;
    public string Source { get; set; } = string.Empty;

    /// <summary>
    /// Prints severity, then the rule in parentheses, then the message, so Rule "R1" and Text
    /// "missing" give "&lt;severity&gt;: (R1) missing"; RuleId, Location and Source are left out.
    /// </summary>
    public override string ToString() => $"{Severity}: ({Rule}) {Text}";
}

/// <summary>Canonical rule id values for validation findings.</summary>
public static class ValidationFindingIds
{
    public const string Xsd = "XSD";
    public const string VersionMismatch = "ELRENEX-VERSION";
    public const string UnknownCustomization = "ELRENEX-CUSTOMIZATION";
    public const string Truncated = "ELRENEX-TRUNCATED";
    public const string SourceHybrid = "Hybrid";
    public const string SourcePdfA = "PDF/A";
    /// <summary>
    /// A prefix, not a full id: any id starting with it, such as BR-HYBRID-01, counts as hybrid and
    /// therefore as both a program and an envelope finding.
    /// </summary>
    public const string HybridPrefix = "BR-HYBRID-";
    public const string PdfAEncrypted = "ELRENEX-PDFA-ENCRYPTED";
    public const string PdfAFonts = "ELRENEX-PDFA-FONTS";
    public const string PdfAActions = "ELRENEX-PDFA-ACTIONS";
    public const string PdfAXfa = "ELRENEX-PDFA-XFA";
    public const string PdfAInfo = "ELRENEX-PDFA-INFO";
    public const string PdfAOutputIntent = "ELRENEX-PDFA-OUTPUTINTENT";
    public const string PdfAAnnotationFiles = "ELRENEX-PDFA-ANNOTFILES";

    /// <summary>True for findings the validator itself produced.</summary>
    public static bool IsProgramFinding(string ruleId) =>
        ruleId != null && (ruleId.StartsWith("ELRENEX-", StringComparison.Ordinal) || IsHybridFinding(ruleId));

    /// <summary>True for envelope/PDF container checks.</summary>
    public static bool IsEnvelopeFinding(string ruleId) =>
        IsHybridFinding(ruleId)
        || (ruleId != null && ruleId.StartsWith("XRECHNUNG-PDF/", StringComparison.Ordinal));

    /// <summary>
    /// Null gives false, and "br-hybrid-01" does not match because the comparison is ordinal.
    /// </summary>
    public static bool IsHybridFinding(string ruleId) =>
        ruleId != null && ruleId.StartsWith(HybridPrefix, StringComparison.Ordinal);
}
