/*
 * Keeps the configured tasks plus a separate extracted-XML save task, and answers activity counts
 * and type filters over the task list.
 */
using Newtonsoft.Json;

namespace MelroLia;

public class Tasks
{
	private List<TaskSettings> dje_zR8SWBXY6SPKVGZUBU2KF4_ejd = new List<TaskSettings>();

	private TaskSettingsSaveFile dje_zXZ69VKCFZAUD99RZEFJ3GGVU59FQ_ejd;

	/// <summary>
	/// Auto writes type names for items whose runtime type is a TaskSettings subclass, so they
	/// deserialize back to that subclass.
	/// </summary>
	[JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
	public List<TaskSettings> List
	{
		get
		{
			return dje_zR8SWBXY6SPKVGZUBU2KF4_ejd;
		}
		set
		{
			dje_zR8SWBXY6SPKVGZUBU2KF4_ejd = value;
		}
	}

	public TaskSettingsSaveFile SaveExtractedXmlTask
	{
		get
		{
			return dje_zXZ69VKCFZAUD99RZEFJ3GGVU59FQ_ejd;
		}
		set
		{
			dje_zXZ69VKCFZAUD99RZEFJ3GGVU59FQ_ejd = value;
		}
	}

	public bool HasActiveTasks()
	{
		return List.Any((TaskSettings task) => task.Active);
	}

	public int GetActiveTaskCount()
	{
		return List.Count((TaskSettings task) => task.Active);
	}

	public List<T> GetTasksOfType<T>() where T : TaskSettings
	{
		return List.OfType<T>().ToList();
	}

	public override string ToString()
	{
		// Example: two active tasks out of five gives "2 von 5 Aufgabe(n) aktiv."
		return $"{GetActiveTaskCount()} von {List.Count} Aufgabe(n) aktiv.";
	}
}
