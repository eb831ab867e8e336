/*
 * Turns one invoice file record and its validation result into three outputs: a standalone HTML
 * page with embedded CSS, a plain-text report, and an XML document in the XmlNamespace namespace.
 * Each public builder first replaces a null result with a not-checked result, so the sections and
 * loops that follow run on empty collections instead of null. Labels come from the localized
 * string table through T, which falls back to the key itself. HTML and text format dates and
 * amounts with the current culture, while XML uses the invariant culture. File name and folder
 * come from the same two guarded lookups in all three builders, and the PDF envelope section is
 * written by a per-format helper only when HasPdf holds.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace MelroLia;

/// <summary>
/// Renders an <see cref="InvoiceFileInfo"/> plus its <see cref="ValidationResult"/> into a
/// self-contained HTML report, a plain-text report and a machine-readable XML sidecar.
/// All of them are created from the very same <see cref="ValidationResult"/> instance and use
/// the <see cref="ValidationTexts"/> texts (severity, check, localized message, rule identifier).
/// A <c>pdf</c> envelope block is only added when a PDF envelope was checked.
/// </summary>
public static class ValidationReportWriter
{
    /// <summary>Target namespace of the machine-readable sidecar.</summary>
    public const string XmlNamespace = "urn:ixvidex-software:axp:validation-report:1";

    /// <summary>Product name.</summary>
    public const string ProgramName = "Automatic X-Invoice Processor";

    /// <summary>Localized file name suffix of the report.</summary>
    public static string FileNameSuffix => T("txt-suffix");

    /// <summary>Product name and version without the build revision, e.g. "... 2.6.0".</summary>
    public static string ProgramVersion {
        // Version.ToString(3) keeps Major.Minor.Build, so 2.6.0.1234 becomes "2.6.0"; without an
        // assembly version the result is the product name followed by a single space.
        get {
            Version? v = typeof(ValidationReportWriter).Assembly.GetName().Version;
            return ProgramName + " " + (v == null ? string.Empty : v.ToString(3));
        }
    }

    /// <summary>Localized report text.</summary>
    private static string T(string key) => SharedGlobalStrings.GetInstance().GetString(key, SharedGlobalStrings.MessagesLanguage()) ?? key;

    /// <summary>
    /// The ampersand is replaced first so the entities added by the later replacements are not
    /// escaped again; "&lt;a&amp;b&gt;" becomes "&amp;lt;a&amp;amp;b&amp;gt;". Single quotes are
    /// left alone, and every attribute this class writes is double-quoted.
    /// </summary>
    private static string Encode(string? s)
        => (s ?? string.Empty)
            .Replace("&", "&amp;")
            .Replace("<", "&lt;")
            .Replace(">", "&gt;")
            .Replace("\"", "&quot;");

    // ------------------------------------------------------------------
    // HTML
    // ------------------------------------------------------------------

    /// <summary>Builds the complete, self-contained HTML report for <paramref name="info"/>.</summary>
    public static string BuildHtml(InvoiceFileInfo? info, ValidationResult? v, DateTime? generatedLocal = null)
    {
        // A null result becomes a not-checked one with reason None and an empty message, so every
        // later read of Status, Findings and RuleSets has an object behind it.
        if (v == null)
        {
            v = ValidationResult.NotChecked(ValidationNotCheckedReason.None, string.Empty);
        }
        // The current culture sets the html lang attribute and the date and number formats, so the
        // same result renders differently under another UI culture.
        CultureInfo ci = CultureInfo.CurrentCulture;
        // A caller can pin the generation time; it is only formatted, never converted between time
        // zones.
        DateTime generated = generatedLocal ?? DateTime.Now;
        string summary = ValidationTexts.GetSummary(v);
        // Maps the status to one of the four CSS classes in the style block. Invalid and
        // SchemaError share "invalid", and every other value, including NotChecked, falls through
        // to "notchk".
        string statusClass = v.Status switch
        {
            ValidationStatus.Valid => "valid",
            ValidationStatus.ValidWithWarnings => "withwarn",
            ValidationStatus.Invalid => "invalid",
            ValidationStatus.SchemaError => "invalid",
            _ => "notchk",
        };

        var sb = new StringBuilder("<!DOCTYPE html>\n<html lang=\"");
        sb.Append(Encode(ci.TwoLetterISOLanguageName)).Append("\">\n<head>\n<meta charset=\"utf-8\">\n<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\n");
        // The page title joins the localized report title and the resolved file name, and both are
        // encoded.
        sb.Append("<title>").Append(Encode(T("validation-report-title"))).Append(" - ").Append(Encode(GetReportFileName(info))).Append("</title>\n<style>\n");
        // All styling is inlined here so the saved report renders without any external files.
        sb.Append("body { margin: 0; padding: 24px; font-family: \"Segoe UI\", Tahoma, Arial, sans-serif; font-size: 14px; color: #1d2939; background-color: #f5f7fa; }\n");
        sb.Append(".report { max-width: 1100px; margin: 0 auto; background-color: #ffffff; border: 1px solid #dde3ea; border-radius: 6px; padding: 24px 28px 28px 28px; }\n");
        sb.Append("h1 { margin: 0 0 4px 0; font-size: 22px; font-weight: 600; }\n");
        sb.Append("h2 { margin: 22px 0 10px 0; font-size: 16px; font-weight: 600; }\n");
        sb.Append(".generated { margin: 0 0 20px 0; font-size: 12px; color: #667085; }\n");
        sb.Append(".status { margin: 0 0 20px 0; padding: 12px 14px; border-radius: 4px; font-weight: 600; border: 1px solid transparent; }\n");
        sb.Append(".status.valid { background-color: #eefbf1; border-color: #b6e3c2; color: #067647; }\n.status.withwarn { background-color: #fff8e6; border-color: #f4dca2; color: #93560f; }\n.status.invalid { background-color: #fdecec; border-color: #f5c2c2; color: #b42318; }\n.status.notchk { background-color: #f2f4f7; border-color: #d0d5dd; color: #475467; }\n");
        sb.Append("table.meta { border-collapse: collapse; font-size: 13px; }\ntable.meta td { padding: 4px 14px 4px 0; vertical-align: top; word-break: break-all; }\ntable.meta td:first-child { color: #475467; font-weight: 600; white-space: nowrap; word-break: normal; }\ntable.meta code { font-family: Consolas, \"Courier New\", monospace; }\n");
        sb.Append("table.issues { border-collapse: collapse; width: 100%; table-layout: fixed; font-size: 13px; }\ntable.issues th { text-align: left; padding: 8px 10px; background-color: #f2f4f7; color: #344054; font-weight: 600; border-bottom: 1px solid #dde3ea; }\ntable.issues td { padding: 8px 10px; border-bottom: 1px solid #eef1f5; vertical-align: top; word-break: break-word; }\n");
        sb.Append(".sev { font-weight: 600; }\n.sev.error { color: #b42318; }\n.sev.warning { color: #b54708; }\n.sev.info { color: #175cd3; }\n");
        sb.Append(".muted { color: #667085; }\n");
        sb.Append(".original { margin-top: 6px; font-size: 12px; color: #667085; font-style: italic; border-top: 1px dashed #dde3ea; padding-top: 6px; word-break: break-word; }\n");
        sb.Append(".footnote { margin: 26px 0 0 0; padding-top: 14px; border-top: 1px solid #dde3ea; font-size: 12px; color: #667085; }\n");
        sb.Append("</style>\n</head>\n<body>\n<div class=\"report\">\n<h1>").Append(Encode(T("validation-report-title"))).Append("</h1>\n");
        sb.Append("<p class=\"generated\">").Append(Encode(ProgramVersion)).Append(" - ").Append(Encode(T("validation-report-generated"))).Append(": ").Append(Encode(generated.ToString("yyyy-MM-dd HH:mm:ss", ci))).Append("</p>\n");
        // The status class is appended without encoding because it can only be one of the fixed
        // switch values above.
        sb.Append("<p class=\"status ").Append(statusClass).Append("\">").Append(Encode(T("validation-report-overall-status"))).Append(": ").Append(Encode(summary)).Append("</p>\n");

        // In the general table the file name and folder rows are always written, even when empty;
        // the other rows appear only when their data is present.
        sb.Append("<h2>").Append(Encode(T("validation-report-general"))).Append("</h2>\n<table class=\"meta\">\n");
        AppendHtml(sb, T("validation-report-original-filename"), GetReportFileName(info), false);
        AppendHtml(sb, T("validation-report-folder-path"), GetFolderPath(info), false);
        // The checksum goes in a code element so the hash shows in a monospace font.
        if (!string.IsNullOrEmpty(v.XmlSha256))
        {
            AppendHtml(sb, T("validation-report-embedded-xml-checksum"), v.XmlSha256, true);
        }
        if (info != null && !string.IsNullOrWhiteSpace(info.InvoiceId))
        {
            AppendHtml(sb, T("validation-report-invoice-id"), info.InvoiceId, false);
        }
        // DateTime.MinValue stands for no invoice date, so that row is left out.
        if (info != null && info.InvoiceDate != DateTime.MinValue)
        {
            AppendHtml(sb, T("validation-report-invoice-date"), info.InvoiceDate.ToString("yyyy-MM-dd", ci), false);
        }
        if (info != null && !string.IsNullOrWhiteSpace(info.InvoiceSellerName))
        {
            AppendHtml(sb, T("validation-report-invoice-seller-name"), info.InvoiceSellerName, false);
        }
        // A zero amount is left out. N2 uses the current culture, so 1234.5 with currency "EUR"
        // under en-US gives "1,234.50 EUR". With no currency, Trim removes the trailing space.
        if (info != null && info.InvoiceAmount != 0)
        {
            AppendHtml(sb, T("validation-report-invoice-amount"), (info.InvoiceAmount.ToString("N2", ci) + " " + info.InvoiceCurrency).Trim(), false);
        }
        sb.Append("</table>\n");

        sb.Append("<h2>").Append(Encode(T("validation-report-validation"))).Append("</h2>\n<table class=\"meta\">\n");
        AppendHtml(sb, T("validation-report-overall-status"), summary, false);
        // The reason text gets the message in parentheses when one is present, so reason "R" with
        // message "locked" reads "R (locked)".
        if (v.Status == ValidationStatus.NotChecked)
        {
            AppendHtml(sb, T("validation-report-not-checked-reason"), ValidationTexts.GetReasonText(v.NotCheckedReason) + (string.IsNullOrWhiteSpace(v.Message) ? string.Empty : " (" + v.Message + ")"), false);
        }
        if (!string.IsNullOrWhiteSpace(v.Customization))
        {
            AppendHtml(sb, T("validation-report-customization"), v.Customization, true);
        }
        if (!string.IsNullOrWhiteSpace(v.Scenario))
        {
            AppendHtml(sb, T("validation-report-scenario"), v.Scenario, false);
        }
        if (v.RuleSets.Count > 0)
        {
            AppendHtml(sb, T("validation-report-rule-sets"), string.Join(", ", v.RuleSets), false);
        }
        if (!string.IsNullOrWhiteSpace(v.PackageVersion))
        {
            AppendHtml(sb, T("validation-report-rule-package-version"), v.PackageVersion, false);
        }
        if (!string.IsNullOrWhiteSpace(v.Engine))
        {
            AppendHtml(sb, T("validation-report-validation-engine"), v.Engine, false);
        }
        // The stored UTC finish time is shown in local time here, while the XML sidecar keeps it
        // in UTC.
        if (v.TimestampUtc != DateTime.MinValue)
        {
            AppendHtml(sb, T("validation-report-validation-finished"), v.TimestampUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", ci), false);
        }
        // Finding counts are only meaningful after a real check, so they are skipped for a
        // not-checked result.
        if (v.IsChecked)
        {
            AppendHtml(sb, T("validation-report-counts"), ValidationTexts.GetCountsFull(v), false);
        }
        sb.Append("</table>\n");
        // The envelope section, when present, sits between the validation table and the issues
        // list.
        AppendHtmlEnvelope(sb, v);

        sb.Append("<h2>").Append(Encode(T("validation-report-issues"))).Append("</h2>\n");
        // With no findings, a checked result shows the localized no-issues text; otherwise a fixed
        // text is shown.
        if (v.Findings.Count == 0)
        {
            sb.Append("<p class=\"muted\">").Append(Encode(v.IsChecked ? T("validation-report-no-issues") : "Not checked")).Append("</p>\n");
        }
        else
        {
            // The five column widths add up to 100 percent and, with table-layout fixed, keep
            // their share whatever the content. Their order matches the header cells: number,
            // severity, check, message, location.
            sb.Append("<table class=\"issues\">\n");
            sb.Append("<colgroup>\n");
            sb.Append("<col style=\"width: 5%;\">\n");
            sb.Append("<col style=\"width: 8%;\">\n");
            sb.Append("<col style=\"width: 25%;\">\n");
            sb.Append("<col style=\"width: 50%;\">\n");
            sb.Append("<col style=\"width: 12%;\">\n");
            sb.Append("</colgroup>\n");
            sb.Append("<tr>");
            sb.Append("<th>#</th>");
            sb.Append("<th>").Append(Encode(T("validation-report-severity"))).Append("</th>");
            sb.Append("<th>").Append(Encode(T("validation-report-check"))).Append("</th>");
            sb.Append("<th>").Append(Encode(T("validation-report-message"))).Append("</th>");
            sb.Append("<th>").Append(Encode(T("validation-report-location"))).Append("</th>");
            sb.Append("</tr>\n");
            // One-based running number shown in the first column.
            int nr = 0;
            foreach (ValidationFinding f in v.Findings)
            {
                nr++;
                // Prefers the rule text and falls back to the rule id, appending the id in
                // parentheses only when it differs. Rule "Seller name" with id "R1" gives "Seller
                // name (R1)", while a blank rule gives just "R1".
                string ruleLabel = string.IsNullOrWhiteSpace(f.Rule) ? f.RuleId : f.Rule;
                if (!string.IsNullOrWhiteSpace(f.RuleId) && f.RuleId != ruleLabel)
                {
                    ruleLabel += " (" + f.RuleId + ")";
                }
                string? original = ValidationTexts.GetFindingOriginalText(f);
                string loc = ValidationTexts.ShortenLocation(f.Location);
                sb.Append("<tr>");
                sb.Append("<td>").Append(nr).Append("</td>");
                // The severity's ToString value becomes a second class next to sev, while the
                // visible cell text is the localized severity name.
                sb.Append("<td class=\"sev ").Append(f.Severity).Append("\">")
                  .Append(Encode(ValidationTexts.GetSeverityText(f.Severity)))
                  .Append("</td>");
                sb.Append("<td>").Append(Encode(ruleLabel)).Append("</td>");
                sb.Append("<td>");
                sb.Append(Encode(ValidationTexts.GetFindingText(f)));
                // When ValidationTexts supplies an original text, it is shown in smaller italic
                // type under the displayed message.
                if (original != null)
                {
                    sb.Append("<div class=\"original\">").Append(Encode(T("validation-report-source"))).Append(": ").Append(Encode(original)).Append("</div>");
                }
                sb.Append("</td>");
                // A shortened location keeps the full one as tooltip.
                sb.Append("<td");
                // An ordinal comparison against the location, with null treated as empty, adds the
                // title only when ShortenLocation actually changed the text.
                if (!string.Equals(loc, f.Location ?? string.Empty, StringComparison.Ordinal))
                {
                    sb.Append(" title=\"").Append(Encode(f.Location)).Append('"');
                }
                sb.Append('>');
                sb.Append(Encode(loc));
                sb.Append("</td>");
                sb.Append("</tr>\n");
            }
            sb.Append("</table>\n");
            // FindingsTruncated counts findings that are not in the list; the localized text
            // receives it as format argument {0}.
            if (v.FindingsTruncated > 0)
            {
                sb.Append("<p class=\"muted\">").Append(Encode(string.Format(T("validation-report-more-issues"), v.FindingsTruncated))).Append("</p>\n");
            }
        }

        // The footnote closes the report div opened before the heading.
        sb.Append("<p class=\"footnote\">").Append(Encode(T("validation-report-footnote"))).Append("</p>\n</div>\n");

        sb.Append("</body>\n");
        sb.Append("</html>\n");

        return sb.ToString();
    }

    /// <summary>
    /// Writes one two-cell row of a meta table and encodes both the label and the value. Monospace
    /// wraps the value in code, which the table.meta code rule styles.
    /// </summary>
    private static void AppendHtml(StringBuilder sb, string key, string? value, bool monospace)
    {
        sb.Append("<tr><td>").Append(Encode(key)).Append("</td><td>");
        if (monospace)
        {
            sb.Append("<code>");
        }
        sb.Append(Encode(value ?? string.Empty));
        if (monospace)
        {
            sb.Append("</code>");
        }
        sb.Append("</td></tr>\n");
    }

    // Resolves the source file's name/folder from the original file's path entry.
    private static string GetReportFileName(InvoiceFileInfo? info)
    {
        // Looks up the path entry for the original file type. A null at any step, or any exception
        // from the indexer, falls back to GetOriginalFileName, and then to an empty string.
        try
        {
            return info?.CurrentPath?[info.OriginalFileType]?.FileName ?? info?.GetOriginalFileName() ?? string.Empty;
        }
        catch
        {
            return info?.GetOriginalFileName() ?? string.Empty;
        }
    }

    /// <summary>
    /// Same lookup as GetReportFileName, but it has no second source, so a missing entry or any
    /// exception yields an empty string.
    /// </summary>
    private static string GetFolderPath(InvoiceFileInfo? info)
    {
        try
        {
            return info?.CurrentPath?[info.OriginalFileType]?.FolderPath ?? string.Empty;
        }
        catch
        {
            return string.Empty;
        }
    }

    // ------------------------------------------------------------------
    // HTML PDF block
    // ------------------------------------------------------------------

    private static bool HasPdf(ValidationResult? v)
        => v?.PdfEnvelope != null && v.PdfEnvelope.Status != PdfEnvelopeStatus.NotChecked;

    /// <summary>Appends the PDF envelope section to the HTML report, using the
    /// <see cref="ValidationTexts.GetEnvelopeRows"/> texts.</summary>
    private static void AppendHtmlEnvelope(StringBuilder sb, ValidationResult? v)
    {
        // Nothing is written when the result has no envelope or the envelope status is NotChecked.
        if (!HasPdf(v))
        {
            return;
        }
        sb.Append("<h2>").Append(Encode(T("validation-report-invoice-file"))).Append("</h2>\n<table class=\"meta\">\n");
        // v is non-null here because HasPdf only returns true for a non-null result. Each
        // key/value row from ValidationTexts becomes one plain table row.
        foreach (var row in ValidationTexts.GetEnvelopeRows(v!.PdfEnvelope))
        {
            AppendHtml(sb, row.Key, row.Value, false);
        }
        sb.Append("</table>\n");
    }

    // ------------------------------------------------------------------
    // Plain-text report
    // ------------------------------------------------------------------

    /// <summary>Builds the human-readable plain-text report for <paramref name="info"/>.</summary>
    public static string BuildPlainText(InvoiceFileInfo? info, ValidationResult? v)
    {
        // Same null replacement as in BuildHtml, so the text report also works without a result.
        if (v == null)
        {
            v = ValidationResult.NotChecked(ValidationNotCheckedReason.None, string.Empty);
        }
        // Uses the platform's line ending throughout the report.
        string crlf = Environment.NewLine;
        CultureInfo ci = CultureInfo.CurrentCulture;
        var sb = new StringBuilder();

        sb.Append(T("validation-report-title")).Append(crlf);
        sb.Append(ProgramVersion).Append(crlf).Append(crlf);
        // AppendTxt drops blank values, so unlike the HTML table, the file name and folder lines
        // disappear when they are empty.
        AppendTxt(T("validation-report-original-filename"), GetReportFileName(info), sb, crlf);
        AppendTxt(T("validation-report-folder-path"), GetFolderPath(info), sb, crlf);
        // The checksum line is written only when the value is non-blank.
        AppendTxt(T("validation-report-embedded-xml-checksum"), v!.XmlSha256, sb, crlf);
        // Id and seller name rely on AppendTxt's blank check, while date and amount need their own
        // sentinel checks for MinValue and zero.
        if (info != null)
        {
            AppendTxt(T("validation-report-invoice-id"), info.InvoiceId, sb, crlf);
            if (info.InvoiceDate != DateTime.MinValue)
            {
                AppendTxt(T("validation-report-invoice-date"), info.InvoiceDate.ToString("yyyy-MM-dd", ci), sb, crlf);
            }
            AppendTxt(T("validation-report-invoice-seller-name"), info.InvoiceSellerName, sb, crlf);
            if (info.InvoiceAmount != 0)
            {
                AppendTxt(T("validation-report-invoice-amount"), (info.InvoiceAmount.ToString("N2", ci) + " " + info.InvoiceCurrency).Trim(), sb, crlf);
            }
        }
        sb.Append(crlf);

        // Overall status opens the validation block, after the blank line that ends the file
        // details.
        AppendTxt(T("validation-report-overall-status"), ValidationTexts.GetSummary(v), sb, crlf);
        if (v!.Status == ValidationStatus.NotChecked)
        {
            AppendTxt(T("validation-report-not-checked-reason"), ValidationTexts.GetReasonText(v.NotCheckedReason) + (string.IsNullOrWhiteSpace(v.Message) ? string.Empty : " (" + v.Message + ")"), sb, crlf);
        }
        AppendTxt(T("validation-report-customization"), v.Customization, sb, crlf);
        AppendTxt(T("validation-report-scenario"), v.Scenario, sb, crlf);
        if (v.RuleSets.Count > 0)
        {
            AppendTxt(T("validation-report-rule-sets"), string.Join(", ", v.RuleSets), sb, crlf);
        }
        AppendTxt(T("validation-report-rule-package-version"), v.PackageVersion, sb, crlf);
        AppendTxt(T("validation-report-validation-engine"), v.Engine, sb, crlf);
        if (v.TimestampUtc != DateTime.MinValue)
        {
            AppendTxt(T("validation-report-validation-finished"), v.TimestampUtc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss", ci), sb, crlf);
        }
        if (v.IsChecked)
        {
            AppendTxt(T("validation-report-counts"), ValidationTexts.GetCountsFull(v), sb, crlf);
        }
        // The envelope block, when present, follows the validation lines and comes before the
        // issues heading.
        AppendTxtEnvelope(sb, v, crlf);

        sb.Append(crlf).Append(T("validation-report-issues")).Append(':').Append(crlf);

        // An empty findings list prints one line under the heading, worded by whether a check ran.
        if (v.Findings.Count == 0)
        {
            sb.Append(v.IsChecked ? T("validation-report-no-issues") : "Not checked").Append(crlf);
        }
        // Each finding gets one "- " line with severity, label and text; unlike HTML, the rule id
        // is not added beside a rule text. Source and location follow on lines indented by four
        // spaces, and the location is shown only in its shortened form.
        foreach (ValidationFinding f in v.Findings)
        {
            sb.Append("- ").Append(ValidationTexts.GetSeverityText(f.Severity)).Append(' ').Append(string.IsNullOrWhiteSpace(f.Rule) ? f.RuleId : f.Rule).Append(": ").Append(ValidationTexts.GetFindingText(f)).Append(crlf);
            string? original = ValidationTexts.GetFindingOriginalText(f);
            if (original != null)
            {
                sb.Append("    ").Append(T("validation-report-source")).Append(": ").Append(original).Append(crlf);
            }
            if (!string.IsNullOrWhiteSpace(f.Location))
            {
                sb.Append("    ").Append(T("validation-report-location")).Append(": ").Append(ValidationTexts.ShortenLocation(f.Location)).Append(crlf);
            }
        }
        // The truncation note is written even when the printed list above is empty.
        if (v.FindingsTruncated > 0)
        {
            sb.Append(string.Format(T("validation-report-more-issues"), v.FindingsTruncated)).Append(crlf);
        }
        sb.Append(crlf).Append(T("validation-report-footnote")).Append(crlf);

        return sb.ToString();
    }

    /// <summary>Appends the "Invoice file" envelope block to the plain-text report, using the
    /// <see cref="ValidationTexts.GetEnvelopeRows"/> texts.</summary>
    private static void AppendTxtEnvelope(StringBuilder sb, ValidationResult? v, string crlf)
    {
        if (!HasPdf(v))
        {
            return;
        }
        // The block heading ends with a colon, and its rows follow as unindented "key: value"
        // lines.
        sb.Append(crlf).Append(T("validation-report-invoice-file")).Append(':').Append(crlf);
        foreach (var row in ValidationTexts.GetEnvelopeRows(v!.PdfEnvelope))
        {
            sb.Append(row.Key).Append(": ").Append(row.Value).Append(crlf);
        }
    }

    /// <summary>Appends a plain-text "key: value" line, skipping empty values.</summary>
    private static void AppendTxt(string key, string? value, StringBuilder sb, string crlf)
    {
        // Null, empty and whitespace-only values all count as blank and produce no line.
        if (!string.IsNullOrWhiteSpace(value))
        {
            sb.Append(key).Append(": ").Append(value).Append(crlf);
        }
    }

    // ------------------------------------------------------------------
    // XML sidecar
    // ------------------------------------------------------------------

    /// <summary>Builds the machine-readable XML sidecar for <paramref name="info"/>.</summary>
    public static string BuildXml(InvoiceFileInfo? info, ValidationResult? v, DateTime? generatedUtc = null)
    {
        // Same null replacement, so the sidecar always has a validation element.
        if (v == null)
        {
            v = ValidationResult.NotChecked(ValidationNotCheckedReason.None, string.Empty);
        }
        // Invariant culture keeps the machine-readable values stable across cultures; an amount of
        // 1234.5 is always written as "1234.50".
        CultureInfo ci = CultureInfo.InvariantCulture;
        // Indented output in UTF-8 without a byte order mark, with an XML declaration.
        var settings = new XmlWriterSettings
        {
            Indent = true,
            Encoding = new UTF8Encoding(false),
            OmitXmlDeclaration = false,
        };

        var sb = new StringBuilder();
        // A plain StringWriter reports UTF-16, which would then appear in the declaration;
        // Utf8StringWriter reports UTF-8 instead. The using block must end before sb is read,
        // because disposing the writer flushes its remaining output.
        using (XmlWriter writer = XmlWriter.Create(new Utf8StringWriter(sb), settings))
        {
            writer.WriteStartDocument();

            // The version attribute on the root is a fixed "1" for the report format, separate
            // from the program version.
            writer.WriteStartElement("validationReport", XmlNamespace);
            writer.WriteAttributeString("version", "1");

            writer.WriteStartElement("generator", XmlNamespace);
            writer.WriteAttributeString("name", ProgramName);
            // Same three-part assembly version as ProgramVersion but without the product name, and
            // empty when there is none.
            writer.WriteAttributeString("version", typeof(ValidationReportWriter).Assembly.GetName().Version?.ToString(3) ?? string.Empty);
            writer.WriteEndElement();

            // Z is a literal in the format string and no conversion happens, so a caller-supplied
            // value is written exactly as given.
            writer.WriteElementString("generatedUtc", XmlNamespace, (generatedUtc ?? DateTime.UtcNow).ToString("yyyy-MM-ddTHH:mm:ssZ", ci));

            // The file element is always written, with empty attributes for a missing name, folder
            // or checksum.
            writer.WriteStartElement("file", XmlNamespace);
            writer.WriteAttributeString("name", GetReportFileName(info));
            writer.WriteAttributeString("folder", GetFolderPath(info));
            writer.WriteAttributeString("embeddedXmlSha256", v.XmlSha256 ?? string.Empty);
            writer.WriteEndElement();

            // The invoice element exists only when info is given. The amount is always written,
            // even when zero, unlike in the two text reports, while the date is left out when
            // unset.
            if (info != null)
            {
                writer.WriteStartElement("invoice", XmlNamespace);
                writer.WriteAttributeString("id", info.InvoiceId ?? string.Empty);
                if (info.InvoiceDate != DateTime.MinValue)
                {
                    writer.WriteAttributeString("issueDate", info.InvoiceDate.ToString("yyyy-MM-dd", ci));
                }
                writer.WriteAttributeString("sellerName", info.InvoiceSellerName ?? string.Empty);
                writer.WriteAttributeString("amount", info.InvoiceAmount.ToString("F2", ci));
                writer.WriteAttributeString("currency", info.InvoiceCurrency ?? string.Empty);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("validation", XmlNamespace);
            // Statuses are written as enum names, not localized texts.
            writer.WriteAttributeString("status", v.Status.ToString());
            if (v.Status == ValidationStatus.NotChecked)
            {
                writer.WriteAttributeString("notCheckedReason", v.NotCheckedReason.ToString());
            }
            // Counts are written unconditionally, so a not-checked result carries zeros.
            writer.WriteAttributeString("errorCount", v.ErrorCount.ToString(ci));
            writer.WriteAttributeString("warningCount", v.WarningCount.ToString(ci));
            writer.WriteAttributeString("informationCount", v.InformationCount.ToString(ci));
            writer.WriteAttributeString("findingsTruncated", v.FindingsTruncated.ToString(ci));
            writer.WriteAttributeString("syntax", v.Syntax ?? string.Empty);
            writer.WriteAttributeString("documentType", v.DocumentType ?? string.Empty);
            writer.WriteAttributeString("customization", v.Customization ?? string.Empty);
            writer.WriteAttributeString("scenario", v.Scenario ?? string.Empty);
            writer.WriteAttributeString("packageVersion", v.PackageVersion ?? string.Empty);
            writer.WriteAttributeString("engine", v.Engine ?? string.Empty);
            // Math.Round uses round-half-to-even by default, so 12.5 becomes "12" and 13.5 becomes
            // "14".
            writer.WriteAttributeString("durationMs", Math.Round(v.DurationMs).ToString(ci));
            if (v.TimestampUtc != DateTime.MinValue)
            {
                // The timestamp is written as stored, with a literal Z and no conversion.
                writer.WriteAttributeString("timestampUtc", v.TimestampUtc.ToString("yyyy-MM-ddTHH:mm:ssZ", ci));
            }
            if (!string.IsNullOrWhiteSpace(v.Message))
            {
                writer.WriteAttributeString("message", v.Message);
            }
            writer.WriteEndElement();

            // The ruleSets element is always written and stays empty when no rule sets were used.
            writer.WriteStartElement("ruleSets", XmlNamespace);
            foreach (string rs in v.RuleSets)
            {
                writer.WriteElementString("ruleSet", XmlNamespace, rs);
            }
            writer.WriteEndElement();

            // The pdf element, when present, sits between ruleSets and issues.
            AppendXmlEnvelope(writer, v);

            // Every listed finding becomes an issue in list order; the count of omitted findings
            // is only in the findingsTruncated attribute.
            writer.WriteStartElement("issues", XmlNamespace);
            foreach (ValidationFinding f in v.Findings)
            {
                writer.WriteStartElement("issue", XmlNamespace);
                writer.WriteAttributeString("severity", f.Severity.ToString());
                // The rule attribute uses the same rule-or-id fallback as the text reports, and
                // the id attribute always carries the rule id on its own.
                writer.WriteAttributeString("rule", string.IsNullOrWhiteSpace(f.Rule) ? f.RuleId : f.Rule);
                writer.WriteAttributeString("id", f.RuleId ?? string.Empty);
                writer.WriteAttributeString("source", f.Source ?? string.Empty);
                // The raw finding text is always written; a translation is added only when
                // ValidationTexts returns one.
                writer.WriteElementString("text", XmlNamespace, ValidationTexts.GetFindingRawText(f));
                string? translation = ValidationTexts.GetFindingTranslation(f);
                if (translation != null)
                {
                    // xml:lang carries the language of the rule texts.
                    writer.WriteStartElement("translatedText", XmlNamespace);
                    // Writing the attribute in the reserved XML namespace URI makes the writer
                    // emit it as xml:lang.
                    writer.WriteAttributeString("xml", "lang", "http://www.w3.org/XML/1998/namespace", ValidationRuleTexts.Instance.Language);
                    writer.WriteString(translation);
                    writer.WriteEndElement();
                }
                // Unlike both text reports, the sidecar keeps the full, unshortened location.
                writer.WriteElementString("where", XmlNamespace, f.Location ?? string.Empty);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            // Closes the root element; WriteEndDocument then finishes the document.
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        return sb.ToString();
    }

    /// <summary>String writer that reports UTF-8 so the XML declaration matches the saved file.</summary>
    private sealed class Utf8StringWriter : StringWriter
    {
        /// <summary>
        /// Writes go straight into the caller's builder, with invariant formatting.
        /// </summary>
        public Utf8StringWriter(StringBuilder sb) : base(sb, CultureInfo.InvariantCulture) { }

        /// <summary>
        /// This Encoding value sets the encoding named in the XML declaration; it is UTF-8 without
        /// a byte order mark.
        /// </summary>
        public override Encoding Encoding => new UTF8Encoding(false);
    }

    /// <summary>Appends the <c>pdf</c> envelope element; skipped entirely when no PDF was checked.</summary>
    private static void AppendXmlEnvelope(XmlWriter writer, ValidationResult? v)
    {
        // Same gate as the HTML and text helpers, so a missing or unchecked envelope writes no pdf
        // element at all.
        if (!HasPdf(v))
        {
            return;
        }
        // Both are non-null here because HasPdf returned true.
        PdfEnvelopeInfo env = v!.PdfEnvelope!;
        CultureInfo ci = CultureInfo.InvariantCulture;
        writer.WriteStartElement("pdf", XmlNamespace);
        writer.WriteAttributeString("status", env.Status.ToString());
        // The message attribute is written only when non-empty and can appear without the details
        // below.
        if (!string.IsNullOrEmpty(env.Message))
        {
            writer.WriteAttributeString("message", env.Message);
        }
        // Detail attributes are written only for a checked envelope; otherwise the element holds
        // just status and perhaps message.
        if (env.IsChecked)
        {
            writer.WriteAttributeString("pdfVersion", env.PdfVersion ?? string.Empty);
            // Booleans are spelled lowercase "true" and "false", the XML Schema form, instead of
            // bool.ToString's "True" and "False".
            writer.WriteAttributeString("encrypted", env.Encrypted ? "true" : "false");
            writer.WriteAttributeString("xml", env.HasXmp ? "true" : "false");
            writer.WriteAttributeString("part", env.PdfAPart ?? string.Empty);
            writer.WriteAttributeString("conformance", env.PdfAConformance ?? string.Empty);
            writer.WriteAttributeString("extensionSchema", env.HasExtensionSchema ? "true" : "false");
            writer.WriteAttributeString("extensionSchemaUri", env.ExtensionSchemaUri ?? string.Empty);
            writer.WriteAttributeString("extensionSchemaPrefix", env.ExtensionSchemaPrefix ?? string.Empty);
            writer.WriteAttributeString("fxDocumentType", env.FxDocumentType ?? string.Empty);
            writer.WriteAttributeString("fxConformanceLevel", env.FxConformanceLevel ?? string.Empty);
            writer.WriteAttributeString("fxDocumentFileName", env.FxDocumentFileName ?? string.Empty);
            writer.WriteAttributeString("fxVersion", env.FxVersion ?? string.Empty);
            writer.WriteAttributeString("attachment", env.EmbeddedFileName ?? string.Empty);
            writer.WriteAttributeString("attachmentRelationship", env.EmbeddedRelationship ?? string.Empty);
            writer.WriteAttributeString("attachmentMimeType", env.EmbeddedMimeType ?? string.Empty);
            writer.WriteAttributeString("fileSpecInCatalogAf", env.EmbeddedInCatalogAf ? "true" : "false");
            writer.WriteAttributeString("attachmentCount", env.EmbeddedFileCount.ToString(ci));
            writer.WriteAttributeString("outputIntent", env.HasOutputIntent ? "true" : "false");
            writer.WriteAttributeString("fonts", env.FontCount.ToString(ci));
            writer.WriteAttributeString("embeddedFonts", env.EmbeddedFontCount.ToString(ci));
            writer.WriteAttributeString("annotationFontsNotEmbedded", env.AnnotationFontsNotEmbedded.ToString(ci));
            writer.WriteAttributeString("annotationAttachments", env.AnnotationFileCount.ToString(ci));
            writer.WriteAttributeString("annotationAttachmentPages", env.AnnotationFilePages ?? string.Empty);
            writer.WriteAttributeString("pages", env.PageCount.ToString(ci));
            writer.WriteAttributeString("pagesScanned", env.PagesScanned.ToString(ci));
            writer.WriteAttributeString("javaScript", env.HasJavaScript ? "true" : "false");
            writer.WriteAttributeString("launchAction", env.HasLaunchAction ? "true" : "false");
            writer.WriteAttributeString("xfa", env.HasXfa ? "true" : "false");
            writer.WriteAttributeString("infoXmpMismatch", env.InfoXmpMismatch ?? string.Empty);
            writer.WriteAttributeString("errorCount", env.ErrorCount.ToString(ci));
            writer.WriteAttributeString("warningCount", env.WarningCount.ToString(ci));
            writer.WriteAttributeString("informationCount", env.InformationCount.ToString(ci));
        }
        writer.WriteEndElement();
    }
}
