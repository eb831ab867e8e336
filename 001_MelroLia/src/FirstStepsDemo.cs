/*
 * Sets up a sample environment in four steps: it locates the bundled demo files for a language,
 * creates inbox and archive folders under a demo root, builds a PDF profile and an XML profile
 * that watch the inbox, and copies the demo files in. Callers pass the same demo root and names to
 * each step so that the profile paths match the folders on disk. FirstStepsDemoNames supplies the
 * folder, profile and file names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelroLia;

public static class FirstStepsDemo
{
	public static string GetDemoSourceDir(string lang) =>
		Path.Combine(AppContext.BaseDirectory, "FirstStepsDemo", (lang ?? string.Empty).ToLowerInvariant() == "de" ? "de" : "en-US");

	public static bool GetIsAvailable(string lang)
	{
		// Any exception while probing counts as unavailable, and so does a folder that exists but
		// is empty.
		try
		{
			var source = GetDemoSourceDir(lang);
			return Directory.Exists(source) && Directory.EnumerateFiles(source).Any();
		}
		catch
		{
			return false;
		}
	}

	public static string GetDefaultDemoRoot() =>
		Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), AppData.AppNamePlusVersion, "FirstStepsDemo");

	public static string GetInboxPath(string demoRoot, FirstStepsDemoNames names) =>
		Path.Combine(demoRoot, names.InboxFolderName);

	public static void CreateFolders(string demoRoot, FirstStepsDemoNames names)
	{
		Directory.CreateDirectory(GetInboxPath(demoRoot, names));
		Directory.CreateDirectory(Path.Combine(demoRoot, names.ArchiveFolderName));
	}

	public static List<Profile> CreateProfiles(string demoRoot, FirstStepsDemoNames names) =>
	[
		CreateProfile(ProcessingMode.Pdf, names.PdfProfileName, "#FFC0C0FF", demoRoot, names),
		CreateProfile(ProcessingMode.Xml, names.XmlProfileName, "#FFC0FFC0", demoRoot, names)
	];

	private static Profile CreateProfile(ProcessingMode mode, string name, string color, string demoRoot, FirstStepsDemoNames names)
	{
		var profile = new Profile
		{
			General =
			{
				Name = name,
				Comment = names.ProfileComment,
				Active = true,
				ShowColor = true,
				Color = color,
				ProcessingMode = mode
			}
		};
		profile.MonitoredFolders.Add(GetInboxPath(demoRoot, names), false);

		var move = new TaskSettingsMove { Active = true };
		// The move target lies under the same archive folder that CreateFolders creates.
		move.StorageManager.FixedPath = Path.Combine(demoRoot, names.ArchiveFolderName, "{yyyy}-{MM}-{dd}");
		move.StorageManager.Filename = "{virtraw}.{#export}";

		var saveExtract = new TaskSettingsSaveExtract { Active = true };
		saveExtract.StorageManager.FixedPath = demoRoot;
		saveExtract.StorageManager.Filename = names.CsvFileName;
		// Writes one collective CSV with a header row in the demo root, holding the four invoice
		// fields listed below.
		saveExtract.ExtractManager.CSVCollectiveFile = true;
		saveExtract.ExtractManager.CSVColumnHeader = true;
		saveExtract.ExtractManager.CheckedRuleInfos =
		[
			new RuleInfo { InvoiceProperty = InvoiceProperties.InvoiceId },
			new RuleInfo { InvoiceProperty = InvoiceProperties.InvoiceDate },
			new RuleInfo { InvoiceProperty = InvoiceProperties.SellerName },
			new RuleInfo { InvoiceProperty = InvoiceProperties.GrandTotalAmount }
		];
		// Extraction is added ahead of the move in the task list.
		profile.Tasks.List.Add(saveExtract);
		profile.Tasks.List.Add(move);
		return profile;
	}

	public static bool GetIsInboxRegistered(string inboxPath)
	{
		// A failure while loading the registered folders is reported as not registered.
		try { return FullyReadFolders.Load().Contains(inboxPath); }
		catch { return false; }
	}

	public static int CopyDemoFiles(string lang, string inboxPath)
	{
		var source = GetDemoSourceDir(lang);
		int copied = 0;
		// Unlike GetIsAvailable, nothing is caught here, so a missing source folder throws. Files
		// of the same name in the inbox are overwritten and still counted.
		foreach (var file in Directory.EnumerateFiles(source))
		{
			FileHelper.CopyViaTemp(file, Path.Combine(inboxPath, Path.GetFileName(file)), overwrite: true);
			copied++;
		}
		return copied;
	}
}

public class FirstStepsDemoNames
{
	public string InboxFolderName { get; set; } = "Inbox";
	public string ArchiveFolderName { get; set; } = "Outbox";
	public string PdfProfileName { get; set; } = "Demo PDF";
	public string XmlProfileName { get; set; } = "Demo XML/ZUGFeRD";
	public string ProfileComment { get; set; } = string.Empty;
	public string CsvFileName { get; set; } = "{virtraw}.{#export}";
}
