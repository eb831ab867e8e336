using Newtonsoft.Json;

namespace MelroLia;

/// <summary>
/// Stellt Einstellungen für das Erstellen einer SEPA-Überweisungsdatei zur Verfügung.
/// </summary>
public class TaskSettingsSepaCreditTransfer : TaskSettings
{
	/// <summary>
	/// Text settings start as empty strings, not null.
	/// </summary>
	private string dje_zLU99JZD63AJRRQYKKUYXC_ejd = string.Empty;

	private string dje_zCMCUBFYBNTZ5W54LJJYKRHTRWG4Q_ejd = string.Empty;

	private string dje_zJFFHZLEGWQ5GKL4QVDR3C2C3V4Z7G2CNPX_ejd = string.Empty;

	private string dje_zXJU7M8VKY934H8EQ3ND9EN2G5GNXSLVKMZ_ejd = string.Empty;

	/// <summary>
	/// Defaults to DueDate, the first enum member. A new task therefore schedules by due date, and
	/// BusinessDaysBeforeDueDate applies.
	/// </summary>
	private ExecutionModes dje_zPTFWGPNGQHSFU6SYR8A873J48QGA_ejd;

	/// <summary>
	/// Defaults to 1. The setter has no range check, so zero or negative values are stored as
	/// given. Its description limits its use to DueDate mode.
	/// </summary>
	private int dje_zN4CK86EAPPHCFW5NQ5N3JKQHBGU2G839YHHUVBCM58WQNZQ_ejd = 1;

	/// <summary>
	/// Off by default, so the cash discount is not used unless enabled.
	/// </summary>
	private bool dje_zC4WH9GBGX4SZG9RUNNTTD37UP4MVRTR9YMEHN44G_ejd;

	private string dje_zCF8AS7PQE46RP75KVHF4SKAH8SB9RAB4Z3BLCVW3_ejd = string.Empty;

	/// <summary>
	/// Off by default, so the remittance text keeps its special characters unless enabled.
	/// </summary>
	private bool dje_z4RBCGL593VGMAPWHHAA7R8D2ANJA_ejd;

	/// <summary>
	/// Ordner, in dem die SEPA-Überweisungsdatei abgelegt wird.
	/// </summary>
	public string TargetFolder
	{
		get
		{
			return dje_zLU99JZD63AJRRQYKKUYXC_ejd;
		}
		set
		{
			dje_zLU99JZD63AJRRQYKKUYXC_ejd = value;
		}
	}

	/// <summary>
	/// Name des Zahlungspflichtigen (Debtor).
	/// </summary>
	public string DebtorName
	{
		get
		{
			return dje_zCMCUBFYBNTZ5W54LJJYKRHTRWG4Q_ejd;
		}
		set
		{
			dje_zCMCUBFYBNTZ5W54LJJYKRHTRWG4Q_ejd = value;
		}
	}

	/// <summary>
	/// IBAN des Zahlungspflichtigen (Debtor).
	/// </summary>
	public string DebtorIban
	{
		get
		{
			return dje_zJFFHZLEGWQ5GKL4QVDR3C2C3V4Z7G2CNPX_ejd;
		}
		set
		{
			dje_zJFFHZLEGWQ5GKL4QVDR3C2C3V4Z7G2CNPX_ejd = value;
		}
	}

	/// <summary>
	/// Optionaler BIC des Zahlungspflichtigen (Debtor).
	/// </summary>
	public string DebtorBic
	{
		get
		{
			return dje_zXJU7M8VKY934H8EQ3ND9EN2G5GNXSLVKMZ_ejd;
		}
		set
		{
			dje_zXJU7M8VKY934H8EQ3ND9EN2G5GNXSLVKMZ_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an wann die Zahlung ausgeführt werden soll.
	/// </summary>
	public ExecutionModes ExecutionMode
	{
		get
		{
			return dje_zPTFWGPNGQHSFU6SYR8A873J48QGA_ejd;
		}
		set
		{
			dje_zPTFWGPNGQHSFU6SYR8A873J48QGA_ejd = value;
		}
	}

	/// <summary>
	/// Anzahl der Werktage vor Fälligkeit, an denen die Überweisung ausgeführt werden soll (nur bei <see cref="F:MelroLia.TaskSettingsSepaCreditTransfer.ExecutionModes.DueDate" />).
	/// </summary>
	public int BusinessDaysBeforeDueDate
	{
		get
		{
			return dje_zN4CK86EAPPHCFW5NQ5N3JKQHBGU2G839YHHUVBCM58WQNZQ_ejd;
		}
		set
		{
			dje_zN4CK86EAPPHCFW5NQ5N3JKQHBGU2G839YHHUVBCM58WQNZQ_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob das Skonto bis zum DueDateCashDiscount ausgenutzt werden soll.
	/// </summary>
	public bool UseCashDiscount
	{
		get
		{
			return dje_zC4WH9GBGX4SZG9RUNNTTD37UP4MVRTR9YMEHN44G_ejd;
		}
		set
		{
			dje_zC4WH9GBGX4SZG9RUNNTTD37UP4MVRTR9YMEHN44G_ejd = value;
		}
	}

	/// <summary>
	/// Verwendungszweck für die SEPA-Zahlung.
	/// </summary>
	public string RemittanceInformation
	{
		get
		{
			return dje_zCF8AS7PQE46RP75KVHF4SKAH8SB9RAB4Z3BLCVW3_ejd;
		}
		set
		{
			dje_zCF8AS7PQE46RP75KVHF4SKAH8SB9RAB4Z3BLCVW3_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an ob Sonderzeichen im Verwendungszweck durch einfache ersetzt werden sollen (z.B. §.,- usw.).
	/// </summary>
	public bool ReplaceSpecialCharacters
	{
		get
		{
			return dje_z4RBCGL593VGMAPWHHAA7R8D2ANJA_ejd;
		}
		set
		{
			dje_z4RBCGL593VGMAPWHHAA7R8D2ANJA_ejd = value;
		}
	}

	public override TaskType GetTaskType()
	{
		return TaskType.SepaCreditTransfer;
	}

	/// <summary>
	/// Only TargetFolder is treated as a path pattern; the other text settings are left as entered.
	/// </summary>
	public override void NormalizePathPatterns()
	{
		TargetFolder = StorageManager.NormalizePathPattern(TargetFolder);
	}

	/// <summary>
	/// Mögliche Ausführungsmodi für die Überweisung.
	/// </summary>
	public enum ExecutionModes
	{
		/// <summary>
		/// An einem bestimmten Zeitpunkt vor Fälligkeit ausführen.
		/// </summary>
		DueDate,
		/// <summary>
		/// Umgehend ausführen (normale Transaktion).
		/// </summary>
		Immediately
	}
}
