using System;
using System.Linq;

namespace MelroLia
	{
	// Integration der Validierung: prueft die XML-Inhalte einer Datei und schreibt das Pruefergebnis in die Dateiinformationen
	public static class ValidationService
		{
		// Pruefung waehrend der Verarbeitung; bei deaktivierter Option oder fehlendem XML wird "nicht geprueft" gesetzt
		public static ValidationResult ValidateForProcessing (InvoiceFileInfo info)
			{
			// Without info nothing is stored or published.
			if (info == null)
				return null;

			ValidationResult result;
			try
				{
				OptionsValidation options = Options.Instance.Validation ?? new OptionsValidation ();
				if (!options.Enabled)
					result = ValidationResult.NotChecked (ValidationNotCheckedReason.Disabled);
				else if (info.ReadXmlContent == null || info.ReadXmlContent.Length == 0)
					result = ValidationResult.NotChecked (ValidationNotCheckedReason.NoXml);
				else
					result = Validate (info.ReadXmlContent, info.GetOriginalFileName (), options);

				// PDF-Envelope-Pruefung
				PdfEnvelopeCheck.Apply (result, info.ReadPdfEnvelope, info.OriginalFileType == InvoiceFileExtensions.pdf,
										info.PDFAttachmentNames.FirstOrDefault (), options);
				}
			catch (Exception e)
				{
				ErrorLog.Instance.Add (new ErrorLogItem (e, info.GetOriginalFileName ()));
				// Catches failures from the engine and the envelope check alike; the result is
				// still stored below.
				result = ValidationResult.NotChecked (ValidationNotCheckedReason.EngineError, e.Message);
				}

			info.Validation = result; // auch NotChecked, damit das Mapping- und Viewer-Feld sichtbar ist

			// XML-Bytes werden nur fuer die Pruefung gebraucht; nicht unnoetig fuer die Serialisierung am Task-Ende halten
			info.ReadXmlContent = null;
			// The envelope is released as well, even after a failure.
			info.ReadPdfEnvelope = null;

			// Ergebnis an das Dashboard-Anzeigemodell weitergeben
			lock (InvoicePropertyReader.SyncRoot)
				{
				// Publishing to the dashboard must not fail the validation, so errors here are
				// ignored.
				try
					{
					InvoicePropertyReader.Instance.CurrentValidation = result;
					}
				catch
					{
					}
				}

			return result;
			}

		// Pruefung einer Datei mit bereits gelesenem XML-Inhalt
		public static ValidationResult ValidateFile (InvoiceFileInfo info, string readError = "", OptionsValidation options = null)
			{
			if (info == null)
				return null;
			if (options == null)
				options = Options.Instance.Validation ?? new OptionsValidation ();

			// readError is kept only on the NoXml result. Enabled is not checked here, and
			// exceptions reach the caller.
			ValidationResult result = info.ReadXmlContent == null || info.ReadXmlContent.Length == 0 ? ValidationResult.NotChecked (ValidationNotCheckedReason.NoXml, readError) : Validate (info.ReadXmlContent, info.GetOriginalFileName (), options);
			PdfEnvelopeCheck.Apply (result, info.ReadPdfEnvelope, info.OriginalFileType == InvoiceFileExtensions.pdf, info.PDFAttachmentNames.FirstOrDefault (), options);
			info.Validation = result;
			info.ReadXmlContent = null;
			info.ReadPdfEnvelope = null;

			return result;
			}

		public static ValidationResult Validate (byte[] xml, string displayName, OptionsValidation options = null)
			{
			if (options == null)
				options = Options.Instance.Validation ?? new OptionsValidation ();

			ValidationEngine engine = ValidationEngine.Instance;
			// The engine is one shared instance, so these limits are overwritten before every run.
			engine.TimeoutSeconds = options.TimeoutSeconds;
			engine.MaxFindings = options.MaxFindings;

			return engine.Validate (xml, displayName);
			}
		}
	}
