/*
 * Validates an invoice file by path and reshapes the validation result for the host. Validate
 * reads the file, validates it, renders an HTML report, keeps a capped list of error texts,
 * decides pass or fail and summarises any PDF envelope. DescribeFindings runs the same validation
 * but returns plain text lines for every finding. Both methods hold MelroLiaGate.Lock for their
 * whole body, so no two calls through this lock overlap.
 */
#nullable enable
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MelroLia;

namespace InvoiceCore;

/// <summary>
/// Bridge between the host and MelroLia validation.
/// </summary>
public static class ValidationBridge
{
    public static ValidationOutcome Validate(string path, bool rejectWarnings = false, int maxErrors = 10)
    {
        // Serialised against the other MelroLia call sites.
        lock (MelroLiaGate.Lock)
        {
            var sw = Stopwatch.StartNew();
            // Any read failure comes back in readError and is handed to ValidateFile rather than
            // thrown, so a broken file still yields a result.
            var file = new InvoiceFileInfo(path, 0, out var readError);
            var result = ValidationService.ValidateFile(file, readError, new OptionsValidation());

            string html = ValidationReportWriter.BuildHtml(file, result);

            // Only Error-severity findings are kept, capped by maxErrors: with 25 errors and the
            // default of 10, the first 10 remain; warnings never appear here.
            var findings = result.Findings
                .Where(f => f.Severity == ValidationSeverity.Error)
                .Take(maxErrors)
                .Select(f => f.Rule + " — " + ValidationTexts.GetFindingText(f))
                .ToList();

            // Warnings still pass unless rejectWarnings is set.
            bool passed = result.Status == ValidationStatus.Valid ||
                          (!rejectWarnings && result.Status == ValidationStatus.ValidWithWarnings);

            // Stays empty when there is no envelope or its status is NotApplicable, so callers
            // test for an empty string, not null.
            string envelope = string.Empty;
            if (result.PdfEnvelope is { Status: not PdfEnvelopeStatus.NotApplicable } env)
                envelope = $"{env.Status} — {env.PdfALabel} · file: {env.EmbeddedFileName} · " +
                           $"AFRelationship: {env.EmbeddedRelationship} · MIME: {env.EmbeddedMimeType} · " +
                           $"FX: {env.FxConformanceLevel} {env.FxVersion} · fonts: {env.EmbeddedFontCount}/{env.FontCount} · " +
                           $"OutputIntent: {(env.HasOutputIntent ? "yes" : "no")} · PDF: {env.PdfVersion}";

            // An empty read error is passed on as null.
            return new ValidationOutcome(result.Status, result.ToString(), findings, html, sw.ElapsedMilliseconds,
                string.IsNullOrEmpty(readError) ? null : readError, passed) { Envelope = envelope };
        }
    }

    public static List<string> DescribeFindings(string path)
    {
        lock (MelroLiaGate.Lock)
        {
            var result = ValidationService.ValidateFile(new InvoiceFileInfo(path, 0, out var readError), readError, new OptionsValidation());

            var lines = new List<string>
            {
                $"{result} ({result.Scenario}: {string.Join(", ", result.RuleSets)}, {result.PackageVersion})"
            };

            // The first line is always the summary, and the read error, if any, follows it.
            if (!string.IsNullOrEmpty(readError))
                lines.Add("Read error: " + readError);

            // The -8 and -16 widths left-align severity and rule into columns.
            lines.AddRange(result.Findings.Select(f =>
                $"{f.Severity,-8} {f.Rule,-16} {ValidationTexts.GetFindingText(f)} at {f.Location}"));

            return lines;
        }
    }
}
