/*
 * Builds a dry-run preview of what each active task in a profile would do for one invoice file,
 * such as a target path, email recipient, printer, database target or SEPA outcome, without
 * running the task. BuildTaskPreviews and ResolveStoragePreview first choose the target file type
 * from the processing mode and, if that type has no usable folder, copy in the PDF's folder. Each
 * then builds one StorageManagerConfig stamped with the current time, and every path resolution in
 * that call reads it. Placeholder text goes through ResolveMappings. An exception inside one task
 * becomes an Error preview for that task, so the rest of the list is still built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace MelroLia;

public static class ResultPreviewBuilder
{
	/// <summary>
	/// One preview entry per active task, and Kind decides which fields are filled. Target,
	/// Attachments, PrintToPdf and Payment fill TargetPath. Email, PrintPhysical, Database, Skipped
	/// and Payment fill Detail. Error fills Error, and Email may also fill Attachment.
	/// </summary>
	public class TaskActionPreview
	{
		public TaskType TaskType { get; set; }
		public PreviewKind Kind { get; set; }
		public string TargetPath { get; set; } = string.Empty;
		public string Detail { get; set; } = string.Empty;
		public string Attachment { get; set; } = string.Empty;
		public string Error { get; set; } = string.Empty;
	}

	public enum PreviewKind
	{
		Target,
		Attachments,
		PrintToPdf,
		PrintPhysical,
		Email,
		Recycle,
		DeletePermanent,
		Database,
		Unsupported,
		Error,
		/// <summary>
		/// SEPA conversion would produce a credit-transfer file.
		/// </summary>
		Payment,
		/// <summary>
		/// SEPA conversion is skipped (no payment needed/due or no data).
		/// </summary>
		Skipped,
	}

	/// <summary>
	/// Resolves which task would act and where its output lands, without doing any I/O.
	/// Path-only evaluation for override rules such as Task-Folder and CSV email recipients.
	/// </summary>
	public static List<TaskActionPreview> BuildTaskPreviews(Profile profile, InvoiceFileInfo info)
	{
		List<TaskActionPreview> result = new List<TaskActionPreview>();

		// A null profile, task list, info or CurrentPath gives an empty list rather than null.
		if (profile?.Tasks?.List == null || info?.CurrentPath == null)
		{
			return result;
		}

		InvoiceFileExtensions file = ProcessingModeHelper.GetTaskTargetFileType(profile.General.ProcessingMode);

		// This writes into the caller's info.CurrentPath, so the added entry stays after the call.
		// It keeps any existing FileName, or uses an empty name. If there is no PDF entry either,
		// nothing is added.
		if (!info.CurrentPath.TryGetValue(file, out InvoiceFileInfo.PathParts? filePath) || filePath == null || string.IsNullOrEmpty(filePath.FolderPath))
		{
			if (info.CurrentPath.TryGetValue(InvoiceFileExtensions.pdf, out InvoiceFileInfo.PathParts? pdfPath) && pdfPath != null)
			{
				info.CurrentPath[file] = new InvoiceFileInfo.PathParts() { FolderPath = pdfPath.FolderPath, FileName = filePath?.FileName ?? string.Empty };
			}
		}

		// One shared config for all tasks, so every preview in the list uses the same
		// ProcessedDate.
		StorageManagerConfig config = new StorageManagerConfig()
		{
			InvoiceFileInfo = info,
			ProcessedDate = DateTime.Now,
			InvoiceFileExtension = file,
		};

		foreach (TaskSettings task in profile.Tasks.List)
		{
			// Inactive tasks add no entry, so the result can have fewer items than the task list.
			if (!task.Active)
			{
				continue;
			}

			TaskActionPreview preview = new TaskActionPreview() { TaskType = task.GetTaskType() };

			try
			{
				switch (task)
				{
					// Rename, Move, Copy, SaveAsPDFFile and SaveExtract all resolve through their
					// storage manager in the same way.
					case TaskSettingsRename t:
						preview.Kind = PreviewKind.Target;
						preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						break;
					case TaskSettingsMove t:
						preview.Kind = PreviewKind.Target;
						preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						break;
					case TaskSettingsCopy t:
						preview.Kind = PreviewKind.Target;
						preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						break;
					case TaskSettingsSaveAsPDFFile t:
						preview.Kind = PreviewKind.Target;
						preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						break;
					case TaskSettingsSaveExtract t:
						preview.Kind = PreviewKind.Target;
						preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						break;
					case TaskSettingsSaveValidationReport t:
						preview.Kind = PreviewKind.Target;
						// Only the first extension is used. The finally block resets it to null,
						// even when resolution throws, so later tasks that share this config don't
						// pick up a report extension.
						config.ValidationReportExtension = t.GetExtensions().First();
						try
						{
							preview.TargetPath = t.StorageManager.GetStoragePathCombined(config);
						}
						finally
						{
							config.ValidationReportExtension = null;
						}
						break;
					case TaskSettingsSaveAttachments t:
						preview.Kind = PreviewKind.Attachments;
						preview.TargetPath = ResolveAttachmentDirectory(t.StorageManager, config, file);
						break;
					case TaskSettingsDelete t:
						// Any delete type other than SendToRecycleBin is shown as a permanent
						// delete.
						preview.Kind = t.DeleteSettings.DeleteType == DeleteSettings.DeleteTypes.SendToRecycleBin ? PreviewKind.Recycle : PreviewKind.DeletePermanent;
						break;
					case TaskSettingsSendEmail t:
						preview.Kind = PreviewKind.Email;
						// A fixed address only needs its placeholders resolved. Otherwise the CSV
						// lookup gets the resolved placeholder and the resolved fallback address.
						if (t.RecipientType == TaskSettingsSendEmail.RecipientTypes.Fixed)
						{
							preview.Detail = ResolveMappings(t.RecipientFixedEmailAddress, info, config.ProcessedDate);
						}
						else
						{
							string primary = ResolveMappings(t.RecipientPlaceholder, info, config.ProcessedDate);
							string fallback = ResolveMappings(t.RecipientCSVFallbackEmailAddress, info, config.ProcessedDate);
							string recipient = EmailHelper.ResolveCsvRecipient(t, primary, fallback, out EmailHelper.RecipientSource source, out string message);

							// A blank result becomes an Error. The break leaves the switch, so no
							// attachment name is set.
							if (string.IsNullOrWhiteSpace(recipient))
							{
								preview.Kind = PreviewKind.Error;
								preview.Error = string.IsNullOrEmpty(message) ? SharedGlobalStrings.CouldNotDetermineTheRecipientAddressWithNoReasonGiven() : message;
								break;
							}
							else
							{
								// The suffix tells which source supplied the address, such as the
								// CSV or the fallback.
								preview.Detail = recipient + EmailHelper.GetRecipientSourceSuffix(source);
							}
						}
						// The report name is given only when validation has run. For example, an
						// original file "inv-7.xml" becomes "inv-7" plus the report suffix plus
						// ".html".
						if (t.AttachValidationReport && info.Validation != null && info.Validation.IsChecked)
						{
							string baseName = Path.GetFileNameWithoutExtension(info.GetOriginalFileName());
							if (string.IsNullOrWhiteSpace(baseName))
							{
								baseName = SharedGlobalStrings.Unknown;
							}
							preview.Attachment = baseName + ValidationReportWriter.FileNameSuffix + ".html";
						}
						break;
					case TaskSettingsPrint t:
						// Saving to PDF gives a file path, while a physical print gives only the
						// printer name.
						if (t.PrintSettings.SaveAsPdfToFile)
						{
							preview.Kind = PreviewKind.PrintToPdf;
							preview.TargetPath = ResolvePdfOutput(t.PrintSettings, info, config.ProcessedDate, file);
						}
						else
						{
							preview.Kind = PreviewKind.PrintPhysical;
							preview.Detail = PrinterHelper.GetEffectivePrinterName(t.PrintSettings.PrinterName);
						}
						break;
					case TaskSettingsPrintAttachments t:
						preview.Kind = PreviewKind.PrintPhysical;
						preview.Detail = PrinterHelper.GetEffectivePrinterName(t.PrintSettings.PrinterName);
						break;
					case TaskSettingsSaveToDatabase t:
						preview.Kind = PreviewKind.Database;
						// The detail reads as server, then ":" and the database, then "/" and the
						// table. It stays empty while the SQL settings are not configured.
						preview.Detail = t.SQLServerSettings.GetIsConfigured() ? t.SQLServerSettings.GetEffectiveServerInfo().GetFullNameForDisplay() + ":" + t.SQLServerSettings.DatabaseName + "/" + t.SQLServerSettings.TableName : string.Empty;
						break;
					case TaskSettingsDatevExport t:
						preview.Kind = PreviewKind.Target;
						// The DATEV file name is based on the invoice date read from the shared
						// property reader, or on the processing time if there is none.
						DateTime invoiceDate = InvoicePropertyReader.Instance.GetInvoiceDate() ?? config.ProcessedDate;
						string targetFolder = StorageManager.SanitizeFolderPath(ResolveMappings(t.TargetFolder, info, config.ProcessedDate));
						preview.TargetPath = Path.Combine(targetFolder, DatevExport.GetFileName(invoiceDate));
						break;
					case TaskSettingsSepaCreditTransfer t:
						ResolveSepaPreview(t, info, config, preview);
						break;
					default:
						preview.Kind = PreviewKind.Unsupported;
						break;
				}
			}
			catch (Exception ex)
			{
				// The inner exception's message is preferred, so a wrapped failure shows its
				// underlying cause. The preview is still added below.
				preview.Kind = PreviewKind.Error;
				preview.Error = (ex.InnerException ?? ex).Message;
			}

			result.Add(preview);
		}

		return result;
	}

	/// <summary>
	/// Resolves the <see cref="TaskType.SepaCreditTransfer"/> preview (own logic): prepare the
	/// configuration and the extracted invoice data, then let the planner decide.
	/// </summary>
	private static void ResolveSepaPreview(TaskSettingsSepaCreditTransfer task, InvoiceFileInfo info, StorageManagerConfig config, TaskActionPreview preview)
	{
		// A preparation failure becomes an Error with its message. Missing invoice data becomes
		// Unsupported. Otherwise the planner's outcome decides the kind, and any outcome other
		// than Pay or Skip is an Error.
		if (!TaskExecutor.TryPrepareSepa(task, info, config.ProcessedDate, out string outputFolder, out SepaPlanSettings? settings, out string prepError))
		{
			preview.Kind = PreviewKind.Error;
			preview.Error = prepError;
			return;
		}

		SepaInvoiceData? data = SepaInvoiceDataReader.FromReader(InvoicePropertyReader.Instance);
		if (data == null)
		{
			preview.Kind = PreviewKind.Unsupported;
			return;
		}

		SepaPlan plan = SepaPaymentPlanner.Plan(data, settings, config.ProcessedDate);

		switch (plan.Outcome)
		{
			case SepaPlan.Outcomes.Pay:
				preview.Kind = PreviewKind.Payment;
				// The payment file name comes from the processing time, not from the invoice date.
				preview.TargetPath = Path.Combine(outputFolder, SepaCreditTransferFile.GetFileName(config.ProcessedDate));
				preview.Detail = SepaPaymentPlanner.FormatSummary(plan);
				break;
			case SepaPlan.Outcomes.Skip:
				preview.Kind = PreviewKind.Skipped;
				preview.Detail = plan.Message;
				break;
			default:
				preview.Kind = PreviewKind.Error;
				preview.Error = plan.Message;
				break;
		}
	}

	/// <summary>
	/// Resolves the exact target path a task Default Panel should display.
	/// Path-only evaluation for Task-Folder rules. Returns the target directory
	/// or full file target path, depending on task type; string.Empty if unresolvable.
	/// </summary>
	public static string ResolveStoragePreview(StorageManager sm, InvoiceFileInfo info, ProcessingMode mode)
	{
		// Uses the same folder fallback and fresh config as BuildTaskPreviews, but for a single
		// storage manager.
		if (sm == null || info?.CurrentPath == null)
		{
			return string.Empty;
		}

		InvoiceFileExtensions file = ProcessingModeHelper.GetTaskTargetFileType(mode);

		if (!info.CurrentPath.TryGetValue(file, out InvoiceFileInfo.PathParts? filePath) || filePath == null || string.IsNullOrEmpty(filePath.FolderPath))
		{
			if (info.CurrentPath.TryGetValue(InvoiceFileExtensions.pdf, out InvoiceFileInfo.PathParts? pdfPath) && pdfPath != null)
			{
				info.CurrentPath[file] = new InvoiceFileInfo.PathParts() { FolderPath = pdfPath.FolderPath, FileName = filePath?.FileName ?? string.Empty };
			}
		}

		StorageManagerConfig config = new StorageManagerConfig()
		{
			InvoiceFileInfo = info,
			ProcessedDate = DateTime.Now,
			InvoiceFileExtension = file,
		};

		// Save-attachments resolves to a directory, while every other task type gets the storage
		// manager's full combined path.
		if (sm.TaskType == TaskType.SaveAttachments)
		{
			return ResolveAttachmentDirectory(sm, config, file);
		}

		return sm.GetStoragePathCombined(config);
	}

	// The effective folder (fixed path, or the dropped file's folder) plus the
	// generated subfolders. Does no I/O.
	private static string ResolveAttachmentDirectory(StorageManager storageManager, StorageManagerConfig config, InvoiceFileExtensions file)
	{
		string folder;
		// A blank fixed path means the file's current folder is used. An exception from the lookup
		// below is caught in BuildTaskPreviews.
		if (string.IsNullOrWhiteSpace(storageManager.FixedPath))
		{
			folder = config.InvoiceFileInfo.CurrentPath[file]?.FolderPath ?? string.Empty;
		}
		else
		{
			folder = storageManager.FixedPath;
		}

		string subfolders = storageManager.GetSubfolders(storageManager.Subfolders, config);

		// Subfolders are appended only when they are non-empty. For example, folder "C:\In" with
		// subfolders "Sub\Inner" gives "C:\In\Sub\Inner", and empty subfolders give "C:\In".
		if (!string.IsNullOrEmpty(subfolders))
		{
			return Path.Combine(folder, subfolders);
		}

		return folder;
	}

	private static string ResolvePdfOutput(PagePrintSettings printSettings, InvoiceFileInfo info, DateTime processed, InvoiceFileExtensions file)
	{
		// A folder pattern that resolves to blank falls back to the file's current folder.
		string folder = StorageManager.SanitizeFolderPath(ResolveMappings(printSettings.PdfOutputFolder, info, processed));

		if (string.IsNullOrWhiteSpace(folder))
		{
			folder = info.CurrentPath[file]?.FolderPath ?? string.Empty;
		}

		string fileName = ResolveMappings(printSettings.PdfOutputFileNamePattern, info, processed);
		// Invalid characters are removed and leading and trailing spaces and dots are trimmed. For
		// example, "Invoice 12." becomes "Invoice 12" and then "Invoice 12.pdf".
		fileName = FilePropertyReader.GetPropertyWithoutInvalidCharacters(fileName).Trim(' ', '.');

		if (string.IsNullOrEmpty(fileName))
		{
			// An empty name falls back to the current file name, or to "Unknown" when the entry
			// has none.
			fileName = info.CurrentPath[file]?.FileName ?? "Unknown";
		}

		// The check ignores case, so "scan.PDF" is kept as it is and not given a second extension.
		if (!fileName.ToLower().EndsWith(".pdf"))
		{
			fileName += ".pdf";
		}

		return Path.Combine(folder, fileName);
	}

	/// <summary>
	/// Null becomes empty and empty stays empty. Other text gets file properties, then invoice
	/// properties, then mappings replaced, in that order.
	/// </summary>
	private static string ResolveMappings(string? text, InvoiceFileInfo info, DateTime processed)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text ?? string.Empty;
		}

		text = PropertyPlaceHolderHelper.GetWithFilePropertiesReplaced(text, info, processed);
		text = PropertyPlaceHolderHelper.GetWithInvoicePropertiesReplaced(text, out _);
		return MappingReplacer.ReplaceMappings(text, info, processed);
	}
}
