using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace MelroLia
	{
	// Vollstaendiges Pruefergebnis einer Datei (Mapping-Feld + Detailansicht + Log)
	public class ValidationResult
		{
		#region Properties

		// Ergebnisstatus
		public ValidationStatus Status { get; set; }

		// Grund, warum nicht geprueft wurde
		public ValidationNotCheckedReason NotCheckedReason { get; set; }

		// Amtlicher Prueflauf: "2025-02-20" | "2024-02-15" | "CII-2022" | "PDF-2024-11" | "roh"
		public string Syntax { get; set; } = string.Empty;

		// WR-UBL | WR-CII
		public string DocumentType { get; set; } = string.Empty;

		// Regelsaetze: "XRECHNUNG" | "XRECHNUNG 3.0.x" | "EN16931" | "XRECHNUNG_and_ZUGFeRD_CrossIndustryInvoice"
		public string Customization { get; set; } = string.Empty;

		// CII-Bundles nur: "Basic" | "BasicWL" | "EN16931" | "Extended" | "XRechnung"
		public string Scenario { get; set; } = string.Empty;

		// Exakt die ausgewerteten Dateien unter "<engine>/...": ["xrechnung_cii.sch","xrechnung_UNCEFACT.xsl"]
		public List<string> RuleSets { get; set; } = new List<string> ();

		// Versionsstring der Pruefregel-Bundles
		public string PackageVersion { get; set; } = string.Empty;

		// Name+Version der Laufzeit
		public string Engine { get; set; } = string.Empty;

		public List<ValidationFinding> Findings { get; set; } = new List<ValidationFinding> ();

		// Anzeigetext zum Pruefvorgang
		public string Message { get; set; } = string.Empty;

		public int ErrorCount { get; set; }

		public int WarningCount { get; set; }

		public int InformationCount { get; set; }

		public DateTime TimestampUtc { get; set; } = DateTime.MinValue;

		// Pruefdauer in Millisekunden
		public double DurationMs { get; set; }

		// SHA-256 des an den Prueflauf uebergebenen XML
		public string XmlSha256 { get; set; } = string.Empty;

		// Anzahl abgeschnittener Findings (0, wenn alles gezeigt wird)
		public int FindingsTruncated { get; set; }

		public PdfEnvelopeInfo PdfEnvelope { get; set; }

		#endregion

		#region Computed Properties

		[JsonIgnore]
		public bool IsChecked => Status != ValidationStatus.NotChecked;

		[JsonIgnore]
		public bool HasErrors => Status == ValidationStatus.Invalid || Status == ValidationStatus.SchemaError;

		[JsonIgnore]
		public bool HasWarnings => WarningCount > 0;

		public IEnumerable<ValidationFinding> GetFindings (ValidationSeverity severity)
			{
			return Findings.Where (finding => finding.Severity == severity);
			}

		#endregion

		#region Static Methodes

		public static ValidationResult NotChecked (ValidationNotCheckedReason reason, string message = "")
			{
			return new ValidationResult { Status = ValidationStatus.NotChecked, NotCheckedReason = reason, Message = message ?? string.Empty, TimestampUtc = DateTime.UtcNow };
			}

		#endregion

		#region Methods

		// Ergebnisstatus aus Schemafehler und Fehler-/Warnungsanzahl ableiten
		public void Finalize (bool schemaFailed)
			{
			Status = schemaFailed ? ValidationStatus.SchemaError : ErrorCount > 0 ? ValidationStatus.Invalid : WarningCount > 0 ? ValidationStatus.ValidWithWarnings : ValidationStatus.Valid;
			NotCheckedReason = ValidationNotCheckedReason.None;
			}

		public override string ToString ()
			{
			return ValidationTexts.GetSummary (this);
			}

		#endregion
		}
	}
