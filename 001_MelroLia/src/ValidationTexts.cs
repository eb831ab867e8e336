using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace MelroLia
{
	/// <summary>
	/// All user-facing texts of the validation - as plain strings that callers assign to label properties:
	/// status, counts, findings, the PDF envelope check and the findings list.
	/// </summary>
	public static class ValidationTexts
	{
		/// <summary>
		/// The usual number of finding lines for <see cref="FormatFindingsList"/> before the "...and N more..." line.
		/// </summary>
		public const int PlaceholderMaxFindings = 50;

		private static string Translate(string key)
		{
			return SharedGlobalStrings.GetResourceManager().GetString(key, SharedGlobalStrings.GetCulture()) ?? key;
		}


		/// <summary>The localized name of the result Status.</summary>
		public static string GetStatusText(ValidationStatus status)
		{
			switch (status)
			{
				case ValidationStatus.Valid:              return Translate("Valid");
				case ValidationStatus.ValidWithWarnings:   return Translate("Valid with warnings");
				case ValidationStatus.Invalid:             return Translate("Invalid");
				case ValidationStatus.SchemaError:         return Translate("Schema error");
				default:                                   return Translate("Not checked");
			}
		}


		/// <summary>The localized name of a finding Severity (the "Severity" column of the findings table).</summary>
		public static string GetSeverityText(ValidationSeverity severity)
		{
			switch (severity)
			{
				case ValidationSeverity.Error:   return Translate("Error");
				case ValidationSeverity.Warning: return Translate("Warning");
				default:                          return Translate("Information");
			}
		}


		/// <summary>The localized reason the result is "Not checked" (empty for any other reason value).</summary>
		public static string GetReasonText(ValidationNotCheckedReason reason)
		{
			switch (reason)
			{
				case ValidationNotCheckedReason.Disabled:          return Translate("validation is disabled in the settings");
				case ValidationNotCheckedReason.NoXml:             return Translate("the invoice contains no structured XML data");
				case ValidationNotCheckedReason.UnsupportedFormat:  return Translate("the document format is not supported by validation");
				case ValidationNotCheckedReason.Zugferd10:         return Translate("ZUGFeRD 1.0 is not supported by the validator");
				case ValidationNotCheckedReason.Timeout:           return Translate("validation did not finish in time");
				case ValidationNotCheckedReason.EngineError:       return Translate("validation could not be performed");
				case ValidationNotCheckedReason.RuleSetMissing:    return Translate("validation rules are not installed");
				default:                                           return string.Empty;
			}
		}


		/// <summary>One-line status of the result - "Not checked: ..." or "Valid"/"Invalid" with error and warning counts.</summary>
		public static string GetSummary(ValidationResult result)
		{
			if (result == null)
			{
				return Translate("Not checked");
			}

			string status = GetStatusText(result.Status);
			if (result.Status == ValidationStatus.NotChecked)
			{
				string reason = GetReasonText(result.NotCheckedReason);
				return reason.Length > 0 ? status + ": " + reason : status;
			}

			if (result.Status == ValidationStatus.Valid)
			{
				return status;
			}

			return status + " (" + GetCounts(result) + ")";
		}


		/// <summary>The errors and warnings counts - "1 error, 2 warnings".</summary>
		public static string GetCounts(ValidationResult result)
		{
			string errors = string.Format(CultureInfo.CurrentCulture, result.ErrorCount == 1 ? Translate("{0} error") : Translate("{0} errors"), result.ErrorCount);
			string warnings = string.Format(CultureInfo.CurrentCulture, result.WarningCount == 1 ? Translate("{0} warning") : Translate("{0} warnings"), result.WarningCount);

			if (result.ErrorCount > 0 && result.WarningCount > 0)
			{
				return errors + ", " + warnings;
			}

			return result.ErrorCount > 0 ? errors : warnings;
		}


		/// <summary>The errors, warnings and information counts - "1 error, 3 warnings, 2 information".</summary>
		public static string GetCountsFull(ValidationResult result)
		{
			string errors = string.Format(CultureInfo.CurrentCulture, result.ErrorCount == 1 ? Translate("{0} error") : Translate("{0} errors"), result.ErrorCount);
			string warnings = string.Format(CultureInfo.CurrentCulture, result.WarningCount == 1 ? Translate("{0} warning") : Translate("{0} warnings"), result.WarningCount);
			string information = string.Format(CultureInfo.CurrentCulture, result.InformationCount == 1 ? Translate("{0} information") : Translate("{0} informations"), result.InformationCount);

			return errors + ", " + warnings + ", " + information;
		}


		/// <summary>The errors, warnings and information counts from plain totals - used for the PDF envelope.</summary>
		public static string GetCountsFull(int errorCount, int warningCount, int informationCount)
		{
			string errors = string.Format(CultureInfo.CurrentCulture, errorCount == 1 ? Translate("{0} error") : Translate("{0} errors"), errorCount);
			string warnings = string.Format(CultureInfo.CurrentCulture, warningCount == 1 ? Translate("{0} warning") : Translate("{0} warnings"), warningCount);
			string information = string.Format(CultureInfo.CurrentCulture, informationCount == 1 ? Translate("{0} information") : Translate("{0} informations"), informationCount);

			return errors + ", " + warnings + ", " + information;
		}


		/// <summary>Text of one finding - in one place, so every caller shows the same.</summary>
		public static string GetFindingText(ValidationFinding finding)
		{
			if (finding == null)
			{
				return string.Empty;
			}
			// A program finding carries packed arguments - composed for the current language
			if (ValidationFindingIds.IsProgramFinding(finding.RuleId))
			{
				return GetProgramFindingText(finding);
			}

			// A translated finding - when translation display is on; otherwise the original rule text
			string schemaRow = StripRulePrefix(finding.Text);
			if (ShowTranslations && ValidationRuleTexts.Instance.TryTranslate(finding.RuleId, schemaRow, out string translatedRule))
			{
				return translatedRule;
			}

			return schemaRow;
		}


		/// <summary>The original rule text of the finding - when translation display is on AND the rule is translated for the current language; otherwise <c>null</c> (nothing to show underneath).</summary>
		public static string GetFindingOriginalText(ValidationFinding finding)
		{
			if (finding == null || ValidationFindingIds.IsProgramFinding(finding.RuleId))
			{
				return null;
			}

			string schemaRow = StripRulePrefix(finding.Text);
			return ShowTranslations
				&& ValidationRuleTexts.Instance.TryTranslate(finding.RuleId, schemaRow, out string translated)
				&& !string.Equals(translated, schemaRow, StringComparison.Ordinal)
				? schemaRow
				: null;
		}


		/// <summary>The TRANSLATED rule text of the finding, where available, REGARDLESS of whether translation display is on or off; otherwise <c>null</c>.</summary>
		public static string GetFindingTranslation(ValidationFinding finding)
		{
			if (finding == null || ValidationFindingIds.IsProgramFinding(finding.RuleId))
			{
				return null;
			}

			ValidationRuleTexts texts = ValidationRuleTexts.Instance;
			string schemaRow = StripRulePrefix(finding.Text);
			return texts.AppliesToCurrentLanguage
				&& texts.TryTranslate(finding.RuleId, schemaRow, out string translated)
				&& !string.Equals(translated, schemaRow, StringComparison.Ordinal)
				? translated
				: null;
		}


		/// <summary>The full text of the finding - for copy/export. A program finding's composed string, otherwise <c>finding.Text</c> as-is.</summary>
		public static string GetFindingRawText(ValidationFinding finding)
		{
			if (finding == null)
			{
				return string.Empty;
			}

			return ValidationFindingIds.IsProgramFinding(finding.RuleId) ? GetProgramFindingText(finding) : finding.Text ?? string.Empty;
		}


		/// <summary>Whether the display should show translations - the Options switch <c>ShowOriginalRuleTexts</c> is OFF (default) AND the rule translation applies to the current language.</summary>
		public static bool ShowTranslations
		{
			get
			{
				bool showOriginal;
				try
				{
					showOriginal = Options.Instance?.Validation?.ShowOriginalRuleTexts ?? false;
				}
				catch
				{
					showOriginal = false;
				}

				return !showOriginal && ValidationRuleTexts.Instance.AppliesToCurrentLanguage;
			}
		}


		/// <summary>Deletes the machine rule prefix from the finding and keeps the text. When nothing is left, the whole finding text.</summary>
		public static string StripRulePrefix(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}

			string stripped = RULE_PREFIX_RE.Replace(text, string.Empty, 1).Trim();

			return stripped.Length > 0 ? stripped : text.Trim();
		}


		private static readonly Regex RULE_PREFIX_RE = new Regex(@"^.*?/[A-Za-z]+::[^:]+::\s*", RegexOptions.CultureInvariant);
		private static readonly Regex GUID_LOCATION_RE = new Regex(@"^\(\d+,\d+\)\s*\{?[0-9A-Fa-f\-]{32,}\}?::", RegexOptions.CultureInvariant);
		private static readonly Regex XSD_PATH_LINE_COLUMN_RE = new Regex(@":line (\d+), col (\d+)$", RegexOptions.CultureInvariant);


		/// <summary>Text of a program (non-rule) finding from its <c>RuleId</c>; envelope findings go to <see cref="GetEnvelopeFindingText"/>.</summary>
		private static string GetProgramFindingText(ValidationFinding finding)
		{
			if (ValidationFindingIds.IsEnvelopeFinding(finding.RuleId))
			{
				return GetEnvelopeFindingText(finding);
			}

			string[] parts = (finding.Text ?? string.Empty).Split('|');
			string first = parts.Length > 0 ? parts[0] : string.Empty;
			string second = parts.Length > 1 ? parts[1] : string.Empty;

			switch (finding.RuleId)
			{
				case "FILE_UNREADABLE":   return string.Format(Translate("The PDF has {0} on {1} that could not be read for checking."), first, second);
				case "FILE_TRUNCATED":    return first.Length > 0
												? string.Format(Translate("Only the first {0} of {1} attachments were checked."), first, second)
												: string.Format(Translate("Only the first {0} attachments were checked."), second);
				case "SOURCE_FORMAT":     return string.Format(Translate("The source format could not be determined: {0}"), finding.Text);
			}

			return finding.Text ?? string.Empty;
		}


		/// <summary>A localized schema location - line and column.</summary>
		public static string GetSchemaLocation(int line, int column)
		{
			return string.Format(Translate("Line {0}, column {1}"), line, column);
		}


		/// <summary>Shortens a finding location - removes the leading position/identifier prefix and compacts the line/column suffix.</summary>
		public static string ShortenLocation(string location)
		{
			if (string.IsNullOrEmpty(location))
			{
				return string.Empty;
			}

			string shortened = GUID_LOCATION_RE.Replace(location, string.Empty);
			return XSD_PATH_LINE_COLUMN_RE.Replace(shortened, ":$1:$2");
		}


		/// <summary>The shortened location prepared for display.</summary>
		public static string GetDisplayLocation(string location)
		{
			return ShortenLocation(location).Replace("/", " / ");
		}


		private static string GetMissingValueText()
		{
			return Translate("not specified");
		}


		private static string ValueOrMissing(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				return value;
			}

			return GetMissingValueText();
		}


		/// <summary>
		/// The message of one PDF envelope finding. <c>RuleId</c> carries the check; <c>Text</c> the packed values, <c>'|'</c>-separated.
		/// </summary>
		public static string GetEnvelopeFindingText(ValidationFinding finding)
		{
			if (finding == null)
			{
				return string.Empty;
			}

			string[] parts = (finding.Text ?? string.Empty).Split('|');

			switch (finding.RuleId)
			{
				case "ENVELOPE-002":
					return string.Format(Translate("Embedded file: {0}"), FormatEnvelopeToken(Part(parts, 0), Part(parts, 1), Part(parts, 2), Part(parts, 3)));
				case "ENVELOPE-003":
					if (Part(parts, 0) == "MISSING")
					{
						return Translate("The PDF contains no XMP metadata.");
					}

					if (Part(parts, 0) == "UNREADABLE")
					{
						return Translate("The XMP metadata could not be read.");
					}

					return Translate("The XMP metadata is incomplete.");
				case "ENVELOPE-004":
					return string.Format(Translate("The extension schema is missing or incomplete: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-005":
					return string.Format(Translate("The document type in the XMP metadata is invalid: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-006":
					return string.Format(Translate("The conformance level in the XMP metadata is invalid: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-007":
					return string.Format(Translate("The file name in the XMP metadata does not match the embedded file: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-008":
					return string.Format(Translate("The version in the XMP metadata is invalid: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-009":
					return string.Format(Translate("The embedded file has no AF relationship: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-010":
					return string.Format(Translate("The AF relationship of the embedded file is not allowed: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-001":
					return string.Format(Translate("The MIME type of {0} is not allowed: {1}"), Part(parts, 0).Length == 0 ? Translate("embedded") : Part(parts, 0), Part(parts, 1));
				case "ENVELOPE-012":
					return string.Format(Translate("The embedded file is not listed in the catalog AF array: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-013":
					if (Part(parts, 1) != "MISSING")
					{
						return string.Format(Translate("The output intent is invalid: {0}"), ValueOrMissing(Part(parts, 0)));
					}

					return string.Format(Translate("The output intent is missing: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-014":
					return string.Format(Translate("The document information entry {0} does not match the XMP metadata ({1})."), ValueOrMissing(Part(parts, 0)), ValueOrMissing(Part(parts, 1)));
				case "ENVELOPE-015":
					return string.Format(Translate("The font {0} is not embedded ({1})."), ValueOrMissing(Part(parts, 0)), ValueOrMissing(Part(parts, 1)));
				case "ENVELOPE-ENCRYPTED":
					return Translate("The PDF is encrypted.");
				case "ENVELOPE-FONTS":
					{
						string extra = string.Empty;
						if (int.TryParse(Part(parts, 2), out int scanned) && int.TryParse(Part(parts, 3), out int total) && scanned < total)
						{
							extra = string.Format(Translate(" ({0} of {1} pages)"), scanned, total);
						}

						if (int.TryParse(Part(parts, 4), out int annotationFonts) && annotationFonts > 0)
						{
							extra = string.Format(Translate(" (+{0})"), annotationFonts) + extra;
						}

						return string.Format(Translate("Only {0} of {1} fonts are embedded{2}."), Part(parts, 0), Part(parts, 1), extra);
					}
				case "ENVELOPE-ACTIONS":
					{
						List<string> found = new List<string>();
						if (Part(parts, 0) == "JS")
						{
							found.Add(Translate("JavaScript"));
						}

						if (Part(parts, 1) == "LAUNCH" || Part(parts, 0) == "LAUNCH")
						{
							found.Add(Translate("Launch action"));
						}

						return string.Format(Translate("The PDF contains forbidden content: {0}."), string.Join(" " + Translate("and") + " ", found));
					}
				case "ENVELOPE-01A":
					return Translate("The PDF contains an XFA form.");
				case "ENVELOPE-PDFA":
					return string.Format(Translate("The PDF/A identification is missing: {0}"), ValueOrMissing(Part(parts, 0)));
				case "ENVELOPE-MISSING-FILE":
					return Translate("The embedded file was not found in the attachment list.");
				case "ENVELOPE-ATTACHMENT":
					return string.Format(Translate("The attachment {0} ({1}) could not be checked: {2}"), Part(parts, 0), Part(parts, 1), ValueOrMissing(Part(parts, 2)));
			}

			return finding.Text ?? string.Empty;
		}


		/// <summary>One packed token of an envelope finding: the check, its detail, a value and the kind of check.</summary>
		private static string FormatEnvelopeToken(string check, string detail, string value, string kind)
		{
			string shownValue = string.IsNullOrEmpty(value) ? "" : value;
			if (string.IsNullOrEmpty(check))
			{
				return string.Format(Translate(kind == "MODIFIED_VERSIONS" ? "Modified embedded file version check not performed: {0}" : "{0}"), shownValue);
			}

			if (check == "INVALID" && detail != "CORRUPT" && detail != "UNDERCLAIMED" && detail != "BAD_HEADER")
			{
				return string.Format(Translate("Malformed embedded file: {0}"), ValueOrMissing(detail));
			}

			if (check == "MATCHES" && detail != "IDENTICAL")
			{
				return string.Format(Translate("The files match: {0}"), ValueOrMissing(detail));
			}

			return "Envelope finding: " + check + detail;
		}


		/// <summary>The validation status of a <c>PdfEnvelopeInfo</c>: not checked → with its reason; otherwise "Valid/Valid with warnings/Invalid".</summary>
		public static string GetEnvelopeStatusText(PdfEnvelopeInfo envelope)
		{
			if (envelope == null)
			{
				return string.Empty;
			}

			switch (envelope.Status)
			{
				case PdfEnvelopeStatus.Ok:        return Translate("Valid");
				case PdfEnvelopeStatus.Warnings:  return Translate("Valid with warnings");
				case PdfEnvelopeStatus.Invalid:   return Translate("Invalid");
				case PdfEnvelopeStatus.NotChecked:
					{
						string reason = GetEnvelopeReasonText(envelope.Message);
						return Translate("Not checked") + (reason.Length == 0 ? string.Empty : " (" + reason + ")");
					}

				default:
					return Translate("Not checked");
			}
		}


		/// <summary>The localized reason the envelope is not checked; an unknown message is returned as-is.</summary>
		public static string GetEnvelopeReasonText(string message)
		{
			if (message == null)
			{
				message = string.Empty;
			}

			if (message == "NO_INVOICE")
			{
				return Translate("No embedded invoice file found");
			}

			if (message == "NOT_A_PDF")
			{
				return Translate("The embedded file is not a valid PDF");
			}

			if (message.StartsWith("PDF_ERROR:", StringComparison.Ordinal))
			{
				string detail = message.Substring(10).TrimStart(':', ' ');
				return Translate("The embedded file is not a valid PDF") + (detail.Length == 0 ? string.Empty : ": " + detail);
			}

			return message;
		}


		/// <summary>One-line text of a <c>PdfEnvelopeInfo</c>: PDF/A label or version, Factur-X values, embedded file and the status with counts.</summary>
		public static string GetEnvelopeSummary(PdfEnvelopeInfo envelope)
		{
			if (envelope == null)
			{
				return string.Empty;
			}

			if (!envelope.IsChecked)
			{
				return GetEnvelopeStatusText(envelope);
			}

			List<string> parts = new List<string>();

			parts.Add(envelope.PdfALabel.Length > 0 ? envelope.PdfALabel : string.Format(Translate("PDF {0}"), ValueOrMissing(envelope.PdfVersion)));

			if (envelope.HasFxValues)
			{
				parts.Add("Factur-X (" + ValueOrMissing(envelope.FxConformanceLevel) + " " + ValueOrMissing(envelope.FxVersion) + ")");
			}
			else
			{
				parts.Add(Translate("no Factur-X metadata"));
			}

			// The embedded file: its AF relationship, or "embedded"
			if (envelope.EmbeddedFileName.Length > 0)
			{
				parts.Add(envelope.EmbeddedFileName + " (" + (envelope.EmbeddedRelationship.Length > 0 ? envelope.EmbeddedRelationship : Translate("embedded")) + ")");
			}

			string statusText = GetEnvelopeStatusText(envelope);
			if (envelope.ErrorCount + envelope.WarningCount + envelope.InformationCount > 0)
			{
				statusText = statusText + " (" + GetCountsFull(envelope.ErrorCount, envelope.WarningCount, envelope.InformationCount) + ")";
			}

			return string.Join(", ", parts) + " - " + statusText;
		}


		/// <summary>The envelope detail of a validation result - (key, value) rows. A not-checked envelope gives the status row only.</summary>
		public static List<KeyValuePair<string, string>> GetEnvelopeRows(PdfEnvelopeInfo e)
		{
			List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
			if (e == null)
			{
				return list;
			}

			string status = GetEnvelopeStatusText(e);
			if (e.IsChecked && e.ErrorCount + e.WarningCount + e.InformationCount > 0)
			{
				status = status + " (" + GetCountsFull(e.ErrorCount, e.WarningCount, e.InformationCount) + ")";
			}

			AddRow("Valid in", status, list);

			if (!e.IsChecked)
			{
				return list;
			}

			AddRow("PDF version", ValueOrMissing(e.PdfVersion), list);

			// The PDF/A identification; a file without an XMP metadata stream is marked
			string pdfA = e.PdfALabel.Length > 0 ? e.PdfALabel : Translate("not found");
			if (!e.HasXmp)
			{
				pdfA = pdfA + " (" + Translate("no XMP metadata found") + ")";
			}

			AddRow("PDF/A", pdfA, list);

			// The extension schema (its URI; the namespace prefix in parentheses)
			AddRow("Extension schema", e.HasExtensionSchema ? string.Format(Translate("{0} ({1})"), e.ExtensionSchemaUri, ValueOrMissing(e.ExtensionSchemaPrefix)) : Translate("not found"), list);

			// The Factur-X values: document type, conformance level, document file name, version
			AddRow("Version", e.HasFxValues ? ValueOrMissing(e.FxDocumentType) + ", " + ValueOrMissing(e.FxConformanceLevel) + ", " + ValueOrMissing(e.FxDocumentFileName) + ", " + ValueOrMissing(e.FxVersion) : Translate("not found"), list);

			// The embedded file - its AF relationship, MIME type and whether it is listed in the catalog AF array
			if (e.EmbeddedFileName.Length > 0)
			{
				string value = e.EmbeddedFileName + " (" + (e.EmbeddedRelationship.Length > 0 ? "AF relationship: " + e.EmbeddedRelationship : Translate("embedded")) + (e.EmbeddedMimeType.Length > 0 ? ", " + e.EmbeddedMimeType : string.Empty) + ", " + Translate(e.EmbeddedInCatalogAf ? "catalog AF" : "no catalog AF") + ")";
				AddRow("Embedded file", value, list);
			}

			// Embedded files, plus the files attached to annotations and their pages
			string fileCount = e.EmbeddedFileCount.ToString(CultureInfo.CurrentCulture);
			if (e.AnnotationFileCount > 0)
			{
				fileCount += string.Format(Translate(" (+{0} in {1})"), e.AnnotationFileCount, e.AnnotationFilePages);
			}

			AddRow("Embedded files", fileCount, list);

			// Embedded fonts of all fonts, not embedded annotation fonts and the scanned pages
			if (e.FontCount > 0 || e.PagesScanned > 0)
			{
				string s = string.Format(Translate("{0} of {1}"), e.EmbeddedFontCount, e.FontCount);
				if (e.AnnotationFontsNotEmbedded > 0)
				{
					s += string.Format(Translate(" (+{0})"), e.AnnotationFontsNotEmbedded);
				}

				if (e.PagesScanned < e.PageCount)
				{
					s += string.Format(Translate(" ({0} of {1} pages)"), e.PagesScanned, e.PageCount);
				}

				AddRow("Embedded fonts", s, list);
			}

			List<string> forbiddenContent = new List<string>();
			if (e.HasJavaScript)
			{
				forbiddenContent.Add(Translate("JavaScript"));
			}

			if (e.HasLaunchAction)
			{
				forbiddenContent.Add(Translate("Launch action"));
			}

			if (e.HasXfa)
			{
				forbiddenContent.Add("XFA");
			}

			// Forbidden content
			AddRow("Forbidden content", forbiddenContent.Count == 0 ? Translate("none found") : string.Join(", ", forbiddenContent), list);

			AddRow("Output intent", Translate(e.HasOutputIntent ? "found" : "not found"), list);

			AddRow("Encrypted", Translate(e.Encrypted ? "yes" : "no"), list);

			// The document information dictionary vs the XMP metadata; only for a file with XMP metadata
			AddRow("Metadata", !e.HasXmp ? "-" : e.InfoXmpMismatch.Length == 0 ? Translate("consistent") : string.Format(Translate("inconsistent: {0}"), e.InfoXmpMismatch), list);

			return list;
		}


		/// <summary>
		/// Renders validation findings as a bare list - one per line, "{Severity} {Rule}: {Text}" - errors first, then warnings, at most <paramref name="maxFindings"/> lines
		/// and a "...and N more..." line; as plain text or HTML-encoded lines joined with <c>&lt;br&gt;</c>. Empty when there is no error or warning.
		/// </summary>
		public static string FormatFindingsList(ValidationResult v, int maxFindings, bool html)
		{
			if (v == null || v.Findings == null || v.Findings.Count == 0)
			{
				return string.Empty;
			}

			// The errors first, then the warnings (stable) - at most N lines
			List<ValidationFinding> findings = v.Findings.Where(f => f.Severity == ValidationSeverity.Error).Concat(v.Findings.Where(f => f.Severity == ValidationSeverity.Warning)).ToList();
			if (findings.Count == 0)
			{
				return string.Empty; // information only - the block is not shown
			}

			if (maxFindings < 1)
			{
				maxFindings = 1;
			}

			List<string> list = new List<string>();
			foreach (ValidationFinding finding in findings.Take(maxFindings))
			{
				list.Add(GetSeverityText(finding.Severity) + " " + (string.IsNullOrWhiteSpace(finding.Rule) ? finding.RuleId : finding.Rule) + ": " + GetFindingText(finding));
			}

			int hidden = findings.Count - Math.Min(maxFindings, findings.Count) + v.FindingsTruncated;
			if (hidden > 0)
			{
				list.Add(string.Format(Translate("...and {0} more..."), hidden));
			}

			if (!html)
			{
				return string.Join(Environment.NewLine, list);
			}

			return string.Join("<br>" + Environment.NewLine, list.Select(WebUtility.HtmlEncode));
		}


		/// <summary>
		/// The summary placeholder of a validation result - <see cref="GetSummary"/>, or "Not checked" without a result.
		/// </summary>
		public static string GetPlaceholderSummary(ValidationResult v)
		{
			return v != null ? GetSummary(v) : GetStatusText(ValidationStatus.NotChecked);
		}

		private static string Part(string[] parts, int index)
		{
			if (index >= parts.Length)
			{
				return string.Empty;
			}
			return parts[index];
		}

		private static void AddRow(string key, string value, List<KeyValuePair<string, string>> rows)
		{
			rows.Add(new KeyValuePair<string, string>(Translate(key), value ?? string.Empty));
		}
	}
}
