namespace MelroLia;

/// <summary>
/// Stellt Einstellungen für das Speichern eines Validationsreports zur Verfügung.
/// </summary>
public class TaskSettingsSaveValidationReport : TaskSettings
{
	private StorageManager dje_zXE8PK9YPBUGFAEHGWV9BS_ejd;

	private ReportFormats dje_zAWY5PASM53XHD6UQMX43C_ejd;

	private Conditions dje_zZ3ACL4LFJ68EA5MMEJ742_ejd;

	/// <summary>
	/// Verwalter zum Speichern in einem Ordner.
	/// Ist der gleiche Klasse wie für die Datei, wenn ein neuer Task angelegt wird.
	/// </summary>
	public StorageManager StorageManager
	{
		get
		{
			return dje_zXE8PK9YPBUGFAEHGWV9BS_ejd;
		}
		set
		{
			dje_zXE8PK9YPBUGFAEHGWV9BS_ejd = value;
		}
	}

	/// <summary>
	/// Format des Reports
	/// </summary>
	public ReportFormats Format
	{
		get
		{
			return dje_zAWY5PASM53XHD6UQMX43C_ejd;
		}
		set
		{
			dje_zAWY5PASM53XHD6UQMX43C_ejd = value;
		}
	}

	/// <summary>
	/// Bedingung, wann ein Report generiert werden soll.
	/// </summary>
	public Conditions Condition
	{
		get
		{
			return dje_zZ3ACL4LFJ68EA5MMEJ742_ejd;
		}
		set
		{
			dje_zZ3ACL4LFJ68EA5MMEJ742_ejd = value;
		}
	}

	/// <summary>
	/// Gives a new task a ready target: the storage manager carries this task type and a file name
	/// made of SharedGlobalStrings.OriginalFile plus the report writer's suffix.
	/// </summary>
	public TaskSettingsSaveValidationReport()
	{
		StorageManager = new StorageManager
		{
			TaskType = GetTaskType(),
			Filename = SharedGlobalStrings.OriginalFile + ValidationReportWriter.FileNameSuffix
		};
	}

	public override TaskType GetTaskType()
	{
		return TaskType.SaveValidationReport;
	}

	public override void NormalizePathPatterns()
	{
		// The null check skips normalization when StorageManager has been set to null through the
		// public setter.
		StorageManager?.NormalizePathPatterns();
	}

	/// <summary>
	/// Html and any value not listed, including undefined enum values, fall to the default arm and
	/// yield the HTML extension alone. HtmlAndXml returns two entries, HTML first. A new array is
	/// built on every call.
	/// </summary>
	public string[] GetExtensions()
	{
		return Format switch
		{
			ReportFormats.Xml => new string[1] { SharedGlobalStrings.XmlExtension },
			ReportFormats.HtmlAndXml => new string[2] { SharedGlobalStrings.HtmlExtension, SharedGlobalStrings.XmlExtension },
			_ => new string[1] { SharedGlobalStrings.HtmlExtension }
		};
	}

	/// <summary>
	/// Mögliche Bedingungen, wann ein Report generiert werden soll.
	/// </summary>
	public enum Conditions
	{
		/// <summary>
		/// Validationsreport wird immer gespeichert
		/// </summary>
		Always,
		/// <summary>
		/// Validationsreport wird nur gespeichert wenn Fehler gefunden wurden
		/// </summary>
		FindingsOnly,
		/// <summary>
		/// Validationsreport wird nur gespeichert wenn Fehler beim Ausführen der Validation auftraten
		/// </summary>
		ErrorsOnly
	}

	/// <summary>
	/// Mögliche Formate des generierten Reports.
	/// </summary>
	public enum ReportFormats
	{
		/// <summary>
		/// HTML-Format
		/// </summary>
		Html,
		/// <summary>
		/// XML-Format
		/// </summary>
		Xml,
		/// <summary>
		/// Html- und XML-Format
		/// </summary>
		HtmlAndXml
	}
}
