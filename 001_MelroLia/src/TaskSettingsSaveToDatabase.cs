
using Newtonsoft.Json;

namespace MelroLia;

/// <summary>
/// Stellt Einstellungen fuer das Speichern in einer Datenbank zur Verfuegung.
/// </summary>
public class TaskSettingsSaveToDatabase : TaskSettings
{
	private bool dje_zNW6E9JDRFAXBYLHD7EUM894G7FVQ_ejd;

	private SQLServerSettings dje_zPK5MUB4U44BDF2Q8FQCZRZKDETRQ_ejd = new SQLServerSettings();

	private EntryExistsOptions dje_zZFJK689QF7DQ3J5QTHCHR6CNYE7A_ejd = EntryExistsOptions.Cancel;

	private string dje_zH3L5QGLPY9DAMEL9E9698KZ53ARA_ejd = string.Empty;

	/// <summary>Verbindung ueber die die Datensaetze in die Datenbank uebertrangen werden.</summary>
	public SQLServerSettings SQLServerSettings
	{
		get
		{
			return dje_zPK5MUB4U44BDF2Q8FQCZRZKDETRQ_ejd;
		}
		set
		{
			dje_zPK5MUB4U44BDF2Q8FQCZRZKDETRQ_ejd = value;
		}
	}

	/// <summary>
	/// Was zu tun ist, wenn einen Eintrag mit dem selben Dateinamen bereits in der Datenabk liegt.
	/// </summary>
	public EntryExistsOptions EntryExistsOption
	{
		get
		{
			return dje_zZFJK689QF7DQ3J5QTHCHR6CNYE7A_ejd;
		}
		set
		{
			dje_zZFJK689QF7DQ3J5QTHCHR6CNYE7A_ejd = value;
		}
	}

	/// <summary>
	/// Gibt an, ob die gefundenen geometrischen Positionen in eine Platzhalter-Tabelle geschrieben werden sollen.
	/// </summary>
	public bool SavePositions
	{
		get
		{
			return dje_zNW6E9JDRFAXBYLHD7EUM894G7FVQ_ejd;
		}
		set
		{
			dje_zNW6E9JDRFAXBYLHD7EUM894G7FVQ_ejd = value;
		}
	}

	/// <summary>
	/// Name der Platzhalter-Tabelle fuer die Positionen. Bleibt leer, wird <see cref="SQLServerSettings.TableName"/> + <see cref="SharedGlobalStrings.PositionsTableSuffix"/> verwendet.
	/// </summary>
	public string PositionsTableName
	{
		get
		{
			return dje_zH3L5QGLPY9DAMEL9E9698KZ53ARA_ejd;
		}
		set
		{
			dje_zH3L5QGLPY9DAMEL9E9698KZ53ARA_ejd = value;
		}
	}

	/// <summary>
	/// Liefert den effektiven Tabellennamen fuer die Positionen.
	/// </summary>
	/// <returns>Konfigurierter Name oder Ableitung aus der Dokumententabelle.</returns>
	public string GetEffectivePositionsTableName()
	{
		if (!SavePositions)
		{
			return string.Empty;
		}

		if (!string.IsNullOrWhiteSpace(PositionsTableName))
		{
			return PositionsTableName.Trim();
		}

		if (!string.IsNullOrWhiteSpace(SQLServerSettings.TableName))
		{
			return SQLServerSettings.TableName.Trim() + SharedGlobalStrings.PositionsTableSuffix;
		}

		return string.Empty;
	}

	public override TaskType GetTaskType()
	{
		return TaskType.SaveToDatabase;
	}

	/// <summary>
	/// Options fuer die Behandlung von Datensaetzen, die mit selben Dateinamen bereits in der Datenbank liegen.
	/// </summary>
	public enum EntryExistsOptions
	{
		/// <summary>Datensatz in der Datenbank wird ersetzt</summary>
		Overwrite,
		/// <summary>Aufgabe wird beendet und keine Änderung an der Datenbank durchgeführt</summary>
		Cancel,
		/// <summary>Alle nachfolgenden Aufgaben mit Ziel Datenbank werden beendet und keine Änderung an der Datenbank durchgeführt</summary>
		CancelChain
	}
}
