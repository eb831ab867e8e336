using Newtonsoft.Json;

namespace MelroLia;

/// <summary>
/// Stellt Einstellungen für das Senden einer E-Mail zur Verfügung.
/// </summary>
public class TaskSettingsSendEmail : TaskSettings
{
	/// <summary>
	/// Both lists start empty rather than null, but the setters accept null. This is why
	/// NormalizePathPatterns checks DynamicAttachments before iterating.
	/// </summary>
	private List<string> dje_zTZ9H3CCGHSNM2MMYJ4KGGY39HVHA_ejd = new List<string>();

	private List<DynamicAttachment> dje_zSQZDXVL2NSK27BXBJPQ82TZXTVLQ_ejd = new List<DynamicAttachment>();

	/// <summary>
	/// Text settings default to empty strings, so a new instance has no null strings until a setter
	/// assigns one.
	/// </summary>
	private string dje_z3H4EY7GFRKSAYX6Z5JYBV_ejd = string.Empty;

	private string dje_zAM7UL25VETCRFKC38TAU2_ejd = string.Empty;

	private string dje_zC9X866A5G4ZUSF4M4DKF5_ejd = string.Empty;

	private string dje_zJQ9TVW985QJ2TWYFXE9WE_ejd = string.Empty;

	private bool dje_zYTCQH6ZZV6JCYXXPDQMD55GQYTFA_ejd;

	private bool dje_zF3RKA3WU2ECXQHWZMYGDGGMRWVKA_ejd;

	private bool dje_z39PW5Y8KDTXEJK6EAK5ASSQYDVTA_ejd;

	private bool dje_zAJQH55YE54NG4WT3HJAQ9PV7FSZA_ejd;

	/// <summary>
	/// Created up front so the print settings exist even while SendVisualizationPDF is false.
	/// Switching the flag on then needs no extra setup.
	/// </summary>
	private TaskSettingsPrint.AdditionalXMLPrintSettings dje_zLNUWE9DTATY4SZEPCNEWUF9MHDZA_ejd = new TaskSettingsPrint.AdditionalXMLPrintSettings();

	/// <summary>
	/// Defaults to Fixed, the first enum member, so CSV lookup is off on a new instance.
	/// </summary>
	private RecipientTypes dje_z427N6MRC4HR6CSD26HU83_ejd;

	private string dje_zVTGGGBLRSJQPS3N66HEF7ML5DUWNFC7AJZ_ejd = string.Empty;

	private string dje_zQW8A4WMXT9HVN92ST4GKTMFEB6AQ_ejd = string.Empty;

	/// <summary>
	/// Evaluated once per instance at construction. The list separator of
	/// AppData.OriginalCultureInfo is used; when that culture is null,
	/// SharedGlobalStrings.Semicolon is used. A later culture change does not alter an existing
	/// instance.
	/// </summary>
	private string dje_zKUCNHNA33JEGLBBE7UEFPLYVAQXQ_ejd = AppData.OriginalCultureInfo?.TextInfo.ListSeparator ?? SharedGlobalStrings.Semicolon;

	/// <summary>
	/// The default placeholder column (1) and address column (2) differ, so both lookups do not
	/// read the same column unless configured that way.
	/// </summary>
	private int dje_zL2NBWNUBRK7R2A25GAURMGPPJ3WQ_ejd = 1;

	private int dje_zZZBWQ6J6ANLLUY8T533SFJ5T2MN77UPNSA_ejd = 2;

	private string dje_zVQTPU2AX5FGX7564SE2UH7R7QGQQ_ejd = string.Empty;

	/// <summary>
	/// Off by default, so a failed CSV lookup does not fall back unless enabled.
	/// </summary>
	private bool dje_zAZP4THZLA55RKN7EJ8AFSTEVMQNRCFU6DYDSRQAJ_ejd;

	private string dje_zSW6QTKSLKTUW2GR75HS32SDBX55T8535FW_ejd = string.Empty;

	private bool dje_z83U3HTHDGBEAXJ2VNNGAVJ5SHFXA_ejd;

	private bool dje_zER5K4SLMK5TTMEZEC6XNRCG4DAWTVDQ6U2_ejd;

	/// <summary>
	/// An instance always exists, even while UseCustomSendSettings is false. Per its description,
	/// that flag decides whether these settings apply.
	/// </summary>
	private OptionsTransmissions dje_z233WLKPYPHWQS8EP3V7H4UNXU9EA_ejd = new OptionsTransmissions();

	/// <summary>Liste mit Dateipfaden, die zusätzlich mitgesendet werden sollen.</summary>
	public List<string> AdditionalAttachmentFilePaths
	{
		get
		{
			return dje_zTZ9H3CCGHSNM2MMYJ4KGGY39HVHA_ejd;
		}
		set
		{
			dje_zTZ9H3CCGHSNM2MMYJ4KGGY39HVHA_ejd = value;
		}
	}

	/// <summary>
	/// Liste der dynamischen Anlagen, die mit der E-Mail gesendet werden.
	/// </summary>
	public List<DynamicAttachment> DynamicAttachments
	{
		get
		{
			return dje_zSQZDXVL2NSK27BXBJPQ82TZXTVLQ_ejd;
		}
		set
		{
			dje_zSQZDXVL2NSK27BXBJPQ82TZXTVLQ_ejd = value;
		}
	}

	/// <summary>Subjekt der Nachricht.</summary>
	public string Subject
	{
		get
		{
			return dje_z3H4EY7GFRKSAYX6Z5JYBV_ejd;
		}
		set
		{
			dje_z3H4EY7GFRKSAYX6Z5JYBV_ejd = value;
		}
	}

	/// <summary>Text der Nachricht.</summary>
	public string Message
	{
		get
		{
			return dje_zAM7UL25VETCRFKC38TAU2_ejd;
		}
		set
		{
			dje_zAM7UL25VETCRFKC38TAU2_ejd = value;
		}
	}

	/// <summary>Weitere Empfänger in CC.</summary>
	public string CC
	{
		get
		{
			return dje_zC9X866A5G4ZUSF4M4DKF5_ejd;
		}
		set
		{
			dje_zC9X866A5G4ZUSF4M4DKF5_ejd = value;
		}
	}

	/// <summary>Weitere Empfänger in BCC.</summary>
	public string BCC
	{
		get
		{
			return dje_zJQ9TVW985QJ2TWYFXE9WE_ejd;
		}
		set
		{
			dje_zJQ9TVW985QJ2TWYFXE9WE_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob die Nachricht als HTML-Email verschickt werden soll.
	/// Dadurch können HTML-Tags im Nachrichtentext ausgewertet werden.
	/// Ist der Haken nicht gesetzt, wird Nachricht nur als einfache Text-Mail verschickt.
	/// </summary>
	public bool SendHTMLMessage
	{
		get
		{
			return dje_zYTCQH6ZZV6JCYXXPDQMD55GQYTFA_ejd;
		}
		set
		{
			dje_zYTCQH6ZZV6JCYXXPDQMD55GQYTFA_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob die Nachricht nocht nicht verschickt, sondern ihm Ordner 'Entwürfe' gespeichert werden soll.
	/// </summary>
	public bool SaveAsDraft
	{
		get
		{
			return dje_zF3RKA3WU2ECXQHWZMYGDGGMRWVKA_ejd;
		}
		set
		{
			dje_zF3RKA3WU2ECXQHWZMYGDGGMRWVKA_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob die erstellte E-Mail nach dem Speicher zur Anzeige geöffnet werden soll.
	/// </summary>
	public bool OpenDraft
	{
		get
		{
			return dje_z39PW5Y8KDTXEJK6EAK5ASSQYDVTA_ejd;
		}
		set
		{
			dje_z39PW5Y8KDTXEJK6EAK5ASSQYDVTA_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob zusätzlich noch eine druckfähige Darstellung der Rechnung mit gesendet werden soll.
	/// </summary>
	public bool SendVisualizationPDF
	{
		get
		{
			return dje_zAJQH55YE54NG4WT3HJAQ9PV7FSZA_ejd;
		}
		set
		{
			dje_zAJQH55YE54NG4WT3HJAQ9PV7FSZA_ejd = value;
		}
	}

	/// <summary>
	/// Einstellungen zur Erstellung der druckfähigen Darstellung, falls <see cref="P:MelroLia.TaskSettingsSendEmail.SendVisualizationPDF" /> angekreuzt sind.
	/// </summary>
	public TaskSettingsPrint.AdditionalXMLPrintSettings VisualizationPDFSettings
	{
		get
		{
			return dje_zLNUWE9DTATY4SZEPCNEWUF9MHDZA_ejd;
		}
		set
		{
			dje_zLNUWE9DTATY4SZEPCNEWUF9MHDZA_ejd = value;
		}
	}

	/// <summary>
	/// Möglichkeiten, wie ein einzelner Empfänger ermittelt werden soll.
	/// </summary>
	public RecipientTypes RecipientType
	{
		get
		{
			return dje_z427N6MRC4HR6CSD26HU83_ejd;
		}
		set
		{
			dje_z427N6MRC4HR6CSD26HU83_ejd = value;
		}
	}

	/// <summary>
	/// E-Mail-Adresse des Empfängers. Wird benutzt wenn <see cref="P:MelroLia.TaskSettingsSendEmail.RecipientType" /> <see cref="F:MelroLia.TaskSettingsSendEmail.RecipientTypes.Fixed" /> eingestellt ist.
	/// </summary>
	public string RecipientFixedEmailAddress
	{
		get
		{
			return dje_zVTGGGBLRSJQPS3N66HEF7ML5DUWNFC7AJZ_ejd;
		}
		set
		{
			dje_zVTGGGBLRSJQPS3N66HEF7ML5DUWNFC7AJZ_ejd = value;
		}
	}

	/// <summary>
	/// Dateiname der CSV-Datei mit den Empfängerangaben. Wird benutzt wenn <see cref="P:MelroLia.TaskSettingsSendEmail.RecipientType" /> <see cref="F:MelroLia.TaskSettingsSendEmail.RecipientTypes.CSV" /> eingestellt ist.
	/// </summary>
	public string RecipientCSVFilePath
	{
		get
		{
			return dje_zQW8A4WMXT9HVN92ST4GKTMFEB6AQ_ejd;
		}
		set
		{
			dje_zQW8A4WMXT9HVN92ST4GKTMFEB6AQ_ejd = value;
		}
	}

	/// <summary>Delimiter für die Spalten-Trennung in der CSV-Datei.</summary>
	public string RecipientCSVDelimiter
	{
		get
		{
			return dje_zKUCNHNA33JEGLBBE7UEFPLYVAQXQ_ejd;
		}
		set
		{
			dje_zKUCNHNA33JEGLBBE7UEFPLYVAQXQ_ejd = value;
		}
	}

	/// <summary>Spalten-Index des betreffenden Platzhalters in der CSV-Datei.</summary>
	public int RecipientCSVIndexPlaceholder
	{
		get
		{
			return dje_zL2NBWNUBRK7R2A25GAURMGPPJ3WQ_ejd;
		}
		set
		{
			dje_zL2NBWNUBRK7R2A25GAURMGPPJ3WQ_ejd = value;
		}
	}

	/// <summary>Spalten-Index der zugehörigen E-Mail-Adresse in der CSV-Datei.</summary>
	public int RecipientCSVIndexEmailAddress
	{
		get
		{
			return dje_zZZBWQ6J6ANLLUY8T533SFJ5T2MN77UPNSA_ejd;
		}
		set
		{
			dje_zZZBWQ6J6ANLLUY8T533SFJ5T2MN77UPNSA_ejd = value;
		}
	}

	/// <summary>Platzhalter, der in der Rechnung gesucht wird, um mit Hilfe der CSV-Datei die E-Mail-Adresse zu ermitteln.</summary>
	public string RecipientPlaceholder
	{
		get
		{
			return dje_zVQTPU2AX5FGX7564SE2UH7R7QGQQ_ejd;
		}
		set
		{
			dje_zVQTPU2AX5FGX7564SE2UH7R7QGQQ_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob die E-Mail an die angegebene Empfänger-Adresse geschickt werden soll,
	/// wenn der Empfänger aus der CSV-Datei nicht ermittelt werden konnte.
	/// </summary>
	public bool RecipientCSVFallbackToInvoice
	{
		get
		{
			return dje_zAZP4THZLA55RKN7EJ8AFSTEVMQNRCFU6DYDSRQAJ_ejd;
		}
		set
		{
			dje_zAZP4THZLA55RKN7EJ8AFSTEVMQNRCFU6DYDSRQAJ_ejd = value;
		}
	}

	/// <summary>
	/// Ersatz-Empfänger(in). Wird benutzt wenn <see cref="P:MelroLia.TaskSettingsSendEmail.RecipientType" /> <see cref="F:MelroLia.TaskSettingsSendEmail.RecipientTypes.CSV" /> eingestellt ist und der E-Mail-Empfänger aus der CSV-Datei nicht ermittelt werden konnte.
	/// </summary>
	public string RecipientCSVFallbackEmailAddress
	{
		get
		{
			return dje_zSW6QTKSLKTUW2GR75HS32SDBX55T8535FW_ejd;
		}
		set
		{
			dje_zSW6QTKSLKTUW2GR75HS32SDBX55T8535FW_ejd = value;
		}
	}

	/// <summary>Gibt an ob ein Validierungsreport mitgesendet werden soll, wenn eine Validierung ausgeführt wird.</summary>
	public bool AttachValidationReport
	{
		get
		{
			return dje_z83U3HTHDGBEAXJ2VNNGAVJ5SHFXA_ejd;
		}
		set
		{
			dje_z83U3HTHDGBEAXJ2VNNGAVJ5SHFXA_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob die Sendeeinstellungen für diesen Task von den anderen abweichen. Default ist die gleichen Einstellungen wie für den SendEmail bei diesem Mandanten zu benutzen.
	/// </summary>
	public bool UseCustomSendSettings
	{
		get
		{
			return dje_zER5K4SLMK5TTMEZEC6XNRCG4DAWTVDQ6U2_ejd;
		}
		set
		{
			dje_zER5K4SLMK5TTMEZEC6XNRCG4DAWTVDQ6U2_ejd = value;
		}
	}

	/// <summary>Sendeeinstellungen für diesen Task, falls <see cref="P:MelroLia.TaskSettingsSendEmail.UseCustomSendSettings" /> angekreuzt ist.</summary>
	public OptionsTransmissions CustomSendSettings
	{
		get
		{
			return dje_z233WLKPYPHWQS8EP3V7H4UNXU9EA_ejd;
		}
		set
		{
			dje_z233WLKPYPHWQS8EP3V7H4UNXU9EA_ejd = value;
		}
	}

	public override TaskType GetTaskType()
	{
		return TaskType.SendEmail;
	}

	/// <summary>
	/// Both path sources are normalized in place. A null attachment list and null entries within it
	/// are skipped.
	/// </summary>
	public override void NormalizePathPatterns()
	{
		// Runs regardless of RecipientType, so a CSV path is normalized even while Fixed is
		// selected.
		RecipientCSVFilePath = StorageManager.NormalizePathPattern(RecipientCSVFilePath);
		if (DynamicAttachments != null)
		{
			foreach (DynamicAttachment dynamicAttachment in DynamicAttachments)
			{
				dynamicAttachment?.NormalizePathPatterns();
			}
		}
	}

	/// <summary>
	/// Mögliche Optionen für die Ermittlung des Empfänger(s).
	/// </summary>
	public enum RecipientTypes
	{
		/// <summary>
		/// Es wird nur eine einzelne Empfänger-Adresse in den Tasks verwaltet.
		/// </summary>
		Fixed,
		/// <summary>
		/// Die Empfänger-Adresse wird aus einer CSV-Datei ermittelt
		/// </summary>
		CSV
	}
}
