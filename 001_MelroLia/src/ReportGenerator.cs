/*
 * Selects the invoice files that processed at least one item in a date range and writes them into
 * a seven-sheet FlexCel workbook: an overview of counts, five sheets that each hold the files of
 * one overall processing status, and one sheet with a row per validation finding. BuildWorkbook
 * filters, sorts and classifies the files, then fills each sheet by index. Sheets 2 to 6 are drawn
 * by BuildSheet from column lists made by BuildColumns, where each column is a header, a value
 * function and format flags. Generate saves the result through a temporary path.
 * ExportOverviewHtml renders sheet 1 of a built workbook to HTML through temporary files.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace MelroLia
{
  /// <summary>
  /// Builds the summary report (overview, one sheet per processing outcome and one sheet of validation findings) out of a date-range selection of invoice files.
  /// </summary>
  public class ReportGenerator
  {
    /// <summary>
    /// Excel limits sheet names to 31 characters; BuildSheetName shortens names to fit this.
    /// </summary>
    public const int MaxSheetNameLength = 31;

    /// <summary>
    /// One included file: its items inside the date range, the latest local timestamp among them
    /// and the resolved profile name, which is empty when none is known.
    /// </summary>
    private sealed class ReportContext
    {
      public InvoiceFileInfo Info;
      public List<ProcessedItem> Items;
      public DateTime LastProcessedAt;
      public string ProfileName = string.Empty;
    }

    /// <summary>
    /// Pairs a finding with its file's context, so the findings sheet can show file columns next to
    /// finding columns.
    /// </summary>
    private sealed class FindingRow
    {
      public ReportContext Context;
      public ValidationFinding Finding;
    }

    /// <summary>
    /// Generates the report workbook for all files in the given date range (inclusive) and saves it to the output path.
    /// </summary>
    /// <param name="infos">The loaded invoice file information.</param>
    /// <param name="from">The start date, including this day.</param>
    /// <param name="to">The end date, including this day.</param>
    /// <param name="outputPath">The target xlsx file.</param>
    /// <returns>Number of files included in the report.</returns>
    public int Generate(IEnumerable<InvoiceFileInfo> infos, DateTime from, DateTime to, string outputPath)
    {
      int count;
      // Profile names are loaded again on every call; count receives the number of files that
      // passed the date filter.
      XlsFile xls = BuildWorkbook(infos, GetProfileNames(), from, to, out count);
      FileHelper.SaveViaTemp(outputPath, delegate(string temporaryPath)
      {
        // The workbook is written to the path supplied by the helper, not directly to outputPath.
        xls.Save(temporaryPath, TFileFormats.Xlsx);
      }, true);
      return count;
    }

    /// <summary>
    /// The profile names keyed by profile ID, for showing the profile name in the report.
    /// </summary>
    public static Dictionary<int, string> GetProfileNames()
    {
      try
      {
        // Grouping by ID before ToDictionary keeps duplicate profile IDs from throwing; the first
        // profile with an ID supplies its name.
        return Profiles.Load().List.GroupBy(p => p.General.Id).ToDictionary(g => g.Key, g => g.First().General.Name);
      }
      catch
      {
        // Any failure while loading profiles gives an empty map, so the report still builds and
        // shows empty profile names.
        return new Dictionary<int, string>();
      }
    }

    /// <summary>
    /// Builds the complete report workbook for all files in the given date range (inclusive): overview,
    /// one sheet per overall processing outcome and one sheet with the validation findings.
    /// </summary>
    public XlsFile BuildWorkbook(IEnumerable<InvoiceFileInfo> infos, IReadOnlyDictionary<int, string> profileNames, DateTime from, DateTime to, out int count)
    {
      // Only files that processed at least one item within the date range are included. Legacy invoice
      // files are skipped.
      List<ReportContext> contexts = new List<ReportContext>();
      // A null sequence is treated as empty, which yields a workbook with zero-row sheets.
      foreach (InvoiceFileInfo one in infos ?? Enumerable.Empty<InvoiceFileInfo>())
      {
        if (one == null || one.IsLegacyInvoice) continue;
        // The lower bound compares the full local timestamp with from, so a time part in from
        // drops earlier items of that day. The upper bound compares only dates, so an item at
        // 23:30 on the to day is kept.
        List<ProcessedItem> range = one.ProcessedItems == null
          ? null
          : one.ProcessedItems.Where(p => TimeHelper.ToLocal(p.TimeStamp) >= from && TimeHelper.ToLocal(p.TimeStamp).Date <= to.Date).ToList();
        // Files with no processed items end up with an empty list and are skipped by the count
        // check below.
        if (range == null) range = new List<ProcessedItem>();
        if (range.Count > 0)
        {
          string profileName = string.Empty;
          if (profileNames != null) profileNames.TryGetValue(one.ProfileId, out profileName);
          contexts.Add(new ReportContext { Info = one, Items = range, LastProcessedAt = range.Max(p => TimeHelper.ToLocal(p.TimeStamp)), ProfileName = profileName ?? string.Empty });
        }
      }
      // Newest first by last processed time; every sheet lists files in this order.
      contexts = contexts.OrderByDescending(c => c.LastProcessedAt).ToList();
      count = contexts.Count;

      // GetOverallStatus returns exactly one of these five statuses, so each included file lands
      // in exactly one of the five lists and the list counts add up to count.
      List<ReportContext> linkedFiles = contexts.Where(c => GetOverallStatus(c.Items) == ProcessedItem.ResultStatus.Success).ToList();
      List<ReportContext> archived = contexts.Where(c => GetOverallStatus(c.Items) == ProcessedItem.ResultStatus.Error).ToList();
      List<ReportContext> extracted = contexts.Where(c => GetOverallStatus(c.Items) == ProcessedItem.ResultStatus.NotOverwritten).ToList();
      List<ReportContext> noMatch = contexts.Where(c => GetOverallStatus(c.Items) == ProcessedItem.ResultStatus.NoMatch).ToList();
      List<ReportContext> noInvoice = contexts.Where(c => GetOverallStatus(c.Items) == ProcessedItem.ResultStatus.NoInvoiceData).ToList();

      // The workbook is created with seven sheets, because sheets 1 to 7 are addressed by index
      // below.
      XlsFile xls = new XlsFile(7, TExcelFileFormat.v2021, true);
      WriteReportWorkbook(xls, contexts, linkedFiles.Count, archived.Count, extracted.Count, noMatch.Count, noInvoice.Count, from, to);
      // The flags select column groups per sheet: for example the NoInvoiceData sheet has no
      // invoice or task columns but does list messages.
      BuildSheet(xls, 2, SharedGlobalStrings.XlsFile_Report_HeadlessArchive, linkedFiles, BuildColumns(true, true, true, false));
      BuildSheet(xls, 3, SharedGlobalStrings.XlsFile_Report_Package, archived, BuildColumns(true, true, true, true));
      BuildSheet(xls, 4, SharedGlobalStrings.XlsFile_Report_Summary, extracted, BuildColumns(true, true, false, false));
      BuildSheet(xls, 5, SharedGlobalStrings.XlsFile_Report_Email, noMatch, BuildColumns(true, false, false, true));
      BuildSheet(xls, 6, SharedGlobalStrings.XlsFile_Report_Validation, noInvoice, BuildColumns(false, false, false, true));
      WriteFindingsSheet(xls, 7, contexts);
      // Filling the sheets moves the active sheet, so it is set back to the overview last.
      xls.ActiveSheet = 1;
      return xls;
    }

    /// <summary>
    /// Writes one sheet listing every validation finding of the files, one row per finding, ordered by
    /// severity within each file (errors first, then warnings, then the rest).
    /// </summary>
    private static void WriteFindingsSheet(XlsFile xls, int sheetIndex, List<ReportContext> contexts)
    {
      // Rows follow the file order of contexts, so findings of the newest file come first.
      List<FindingRow> rows = new List<FindingRow>();
      foreach (ReportContext context in contexts)
      {
        ValidationResult validation = context.Info.Validation;
        if (validation != null && validation.Findings != null)
        {
          // Errors rank 0, warnings 1 and any other severity 2. OrderBy is stable, so findings
          // keep their original order within a rank.
          foreach (ValidationFinding finding in validation.Findings.OrderBy(f => f.Severity == ValidationSeverity.Error ? 0 : f.Severity == ValidationSeverity.Warning ? 1 : 2))
          {
            rows.Add(new FindingRow { Context = context, Finding = finding });
          }
        }
      }

      // Each column is a header, a flag for wrapped text and a value function. The file columns
      // repeat the same file data on every finding row of that file.
      List<(string Header, bool Wrap, Func<FindingRow, object> Value)> columns = new List<(string Header, bool Wrap, Func<FindingRow, object> Value)>
      {
        (SharedGlobalStrings.XlsFile_Report_Name, false, r => r.Context.ProfileName),
        (SharedGlobalStrings.XlsFile_Report_ExecutionDateTime, false, r => r.Context.LastProcessedAt),
        (SharedGlobalStrings.XlsFile_Report_ProcessedFileName, false, r => GetPath(r.Context.Info.CurrentPath, r.Context.Info.OriginalFileType)),
        (SharedGlobalStrings.XlsFile_Report_InvoiceNumber, false, r => r.Context.Info.InvoiceId),
        (SharedGlobalStrings.XlsFile_Report_Seller, false, r => r.Context.Info.InvoiceSellerName),
        (SharedGlobalStrings.XlsFile_Report_ValidationResult, false, r => ValidationTexts.GetSummary(r.Context.Info.Validation)),
        (SharedGlobalStrings.XlsFile_Report_Severity, false, r => ValidationTexts.GetSeverityText(r.Finding.Severity)),
        (SharedGlobalStrings.XlsFile_Report_Rule, false, r => !string.IsNullOrWhiteSpace(r.Finding.Rule) ? r.Finding.Rule : r.Finding.RuleId),
        (SharedGlobalStrings.XlsFile_Report_Id, false, r => r.Finding.RuleId),
        (SharedGlobalStrings.XlsFile_Report_Description, true, r => ValidationTexts.GetFindingText(r.Finding)),
        (SharedGlobalStrings.XlsFile_Report_TechnicalDescription, true, r => ValidationTexts.GetFindingOriginalText(r.Finding) ?? string.Empty),
        (SharedGlobalStrings.XlsFile_Report_ValidationPath, true, r => r.Finding.Location),
        (SharedGlobalStrings.XlsFile_Report_Source, false, r => r.Finding.Source)
      };

      xls.ActiveSheet = sheetIndex;
      // Unlike the status sheets, the count in this name is the number of finding rows, not of
      // files.
      xls.SheetName = BuildSheetName(SharedGlobalStrings.XlsFile_Report_ValidationFinding, rows.Count);

      // Each format starts from the visible format of cell A1 and changes only one or two
      // properties. AddFormat returns the index that SetCellValue takes.
      TFlxFormat header = xls.GetCellVisibleFormatDef(1, 1);
      header.Font.Style = TFlxFontStyles.Bold;
      int headerFormat = xls.AddFormat(header);
      TFlxFormat top = xls.GetCellVisibleFormatDef(1, 1);
      top.VAlignment = TVFlxAlignment.top;
      int topFormat = xls.AddFormat(top);
      TFlxFormat wrap = xls.GetCellVisibleFormatDef(1, 1);
      wrap.VAlignment = TVFlxAlignment.top;
      wrap.WrapText = true;
      int wrapFormat = xls.AddFormat(wrap);
      TFlxFormat dateTime = xls.GetCellVisibleFormatDef(1, 1);
      dateTime.VAlignment = TVFlxAlignment.top;
      // Dates are shown in the pattern of AppData.OriginalCultureInfo, converted by
      // BuildExcelDateTimeFormat.
      dateTime.Format = BuildExcelDateTimeFormat(AppData.OriginalCultureInfo);
      int dateTimeFormat = xls.AddFormat(dateTime);

      for (int i = 0; i < columns.Count; i++)
      {
        // Headers go in row 1, and data rows start at row 2.
        xls.SetCellValue(1, i + 1, columns[i].Header, headerFormat);
      }
      int row = 2;
      foreach (FindingRow one in rows)
      {
        for (int col = 0; col < columns.Count; col++)
        {
          object value = columns[col].Value(one);
          // The format is chosen by the runtime type of the value: any DateTime gets the date/time
          // format even in a wrap column; other values are wrapped or top-aligned.
          int format = value is DateTime ? dateTimeFormat : columns[col].Wrap ? wrapFormat : topFormat;
          // Null values are written as empty strings, so no cell is left unset.
          xls.SetCellValue(row, col + 1, value ?? string.Empty, format);
        }
        row++;
      }
      for (int col = 1; col <= columns.Count; col++)
      {
        xls.AutofitCol(col, false, 1.1);
      }
      // Rows 2 to rows.Count + 1 hold data; with no findings there is nothing to fit.
      if (rows.Count > 0)
      {
        xls.AutofitRow(2, rows.Count + 1, false, true, 1d);
      }
    }

    /// <summary>
    /// The overall status of a file from the items it processed.
    /// </summary>
    public static ProcessedItem.ResultStatus GetOverallStatus(IReadOnlyList<ProcessedItem> items)
    {
      // Precedence: all NoInvoiceData, then any Error, then any NotOverwritten, then all NoMatch,
      // else Success. The Count checks matter because All is true on an empty list, so an empty
      // list gives Success. Example: {NoMatch, Error} gives Error; {Success, NoInvoiceData} gives
      // Success. items must not be null.
      if (items.Count > 0 && items.All(p => p.Status == ProcessedItem.ResultStatus.NoInvoiceData))
      {
        return ProcessedItem.ResultStatus.NoInvoiceData;
      }
      if (items.Any(p => p.Status == ProcessedItem.ResultStatus.Error))
      {
        return ProcessedItem.ResultStatus.Error;
      }
      if (items.Any(p => p.Status == ProcessedItem.ResultStatus.NotOverwritten))
      {
        return ProcessedItem.ResultStatus.NotOverwritten;
      }
      if (items.Count > 0 && items.All(p => p.Status == ProcessedItem.ResultStatus.NoMatch))
      {
        return ProcessedItem.ResultStatus.NoMatch;
      }
      return ProcessedItem.ResultStatus.Success;
    }

    /// <summary>
    /// Writes the overview on sheet 1: a two-row title, then three tables separated by blank rows,
    /// with file counts per status, successful task counts and file counts per validation status.
    /// </summary>
    private static void WriteReportWorkbook(XlsFile xls, List<ReportContext> contexts, int linkedCount, int archivedCount, int extractedCount, int noMatchCount, int noInvoiceCount, DateTime from, DateTime to)
    {
      xls.ActiveSheet = 1;
      xls.SheetName = SharedGlobalStrings.XlsFile_Report_Overview;
      TFlxFormat title = xls.GetCellVisibleFormatDef(1, 1);
      title.FillPattern.Pattern = TFlxPatternStyle.Solid;
      title.FillPattern.FgColor = FlexCel.Core.TExcelColor.FromArgb(68, 84, 106);
      title.Font.Color = FlexCel.Core.TExcelColor.FromArgb(255, 255, 255);
      title.Font.Style = FlexCel.Core.TFlxFontStyles.Bold;
      title.HAlignment = THFlxAlignment.center;
      int titleFmt = xls.AddFormat(title);
      // The title and period rows span columns A and B. Column B also gets the title format, so
      // the whole merged range is filled.
      xls.MergeCells(1, 1, 1, 2);
      xls.MergeCells(2, 1, 2, 2);
      xls.SetCellValue(1, 1, SharedGlobalStrings.XlsFile_Report_Title, titleFmt);
      xls.SetCellFormat(1, 2, titleFmt);
      // The period uses the short date pattern of the current culture.
      xls.SetCellValue(2, 1, $"{SharedGlobalStrings.XlsFile_Report_Period}: {from:d} - {to:d}", titleFmt);
      xls.SetCellFormat(2, 2, titleFmt);

      TFlxFormat labelFmt = xls.GetCellVisibleFormatDef(3, 1);
      labelFmt.FillPattern.Pattern = TFlxPatternStyle.Solid;
      labelFmt.FillPattern.FgColor = FlexCel.Core.TExcelColor.FromArgb(232, 236, 243);
      int labelFormat = xls.AddFormat(labelFmt);

      // r is the shared row cursor. The local WriteTable advances it by one per entry, and the
      // extra increments between calls leave one blank row between tables.
      int r = 3;
      // Same order as sheets 2 to 6, whose status lists supply these counts.
      List<System.ValueTuple<string, int>> summary = new List<System.ValueTuple<string, int>>
      {
        new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Files + " / " + SharedGlobalStrings.XlsFile_Report_HeadlessArchive + ":", linkedCount),
        new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Files + " / " + SharedGlobalStrings.XlsFile_Report_Package + ":", archivedCount),
        new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Files + " / " + SharedGlobalStrings.XlsFile_Report_Summary + ":", extractedCount),
        new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Files + " / " + SharedGlobalStrings.XlsFile_Report_Email + ":", noMatchCount),
        new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Files + " / " + SharedGlobalStrings.XlsFile_Report_Validation + ":", noInvoiceCount)
      };
      List<System.ValueTuple<string, int>> tasks = new List<System.ValueTuple<string, int>>();
      // These count successful processed items, not files, across all included files. Print adds
      // Print and PrintAttachments together.
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_Save + ":", CountSuccess(TaskType.SaveFile)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SaveFilesBeingAttached + ":", CountSuccess(TaskType.SaveAttachments)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SaveExtractedFiles + ":", CountSuccess(TaskType.SaveExtract)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SaveAsPDF + ":", CountSuccess(TaskType.SaveAsPDFFile)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_CopyFile + ":", CountSuccess(TaskType.Copy)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_MoveFile + ":", CountSuccess(TaskType.Move)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_RenameFile + ":", CountSuccess(TaskType.Rename)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_Print + ":", CountSuccess(TaskType.Print, TaskType.PrintAttachments)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SendAsEmail + ":", CountSuccess(TaskType.SendEmail)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SaveInDatabase + ":", CountSuccess(TaskType.SaveToDatabase)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_ExportToDatevFormat + ":", CountSuccess(TaskType.DatevExport)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_ExportToSepaCreditTransfer + ":", CountSuccess(TaskType.SepaCreditTransfer)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_SaveValidationReport + ":", CountSuccess(TaskType.SaveValidationReport)));
      tasks.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Menu_Delete + ":", CountSuccess(TaskType.Delete)));
      List<System.ValueTuple<string, int>> validation = new List<System.ValueTuple<string, int>>();
      ValidationStatus[] statuses = new[] { ValidationStatus.Valid, ValidationStatus.ValidWithWarnings, ValidationStatus.Invalid, ValidationStatus.SchemaError, ValidationStatus.NotChecked };
      for (int i = 0; i < statuses.Length; i++)
      {
        ValidationStatus status = statuses[i];
        // Files are counted by ValidationStatusOrNotChecked, one row per status in the array
        // above.
        validation.Add(new System.ValueTuple<string, int>(SharedGlobalStrings.XlsFile_Report_Invoice + " / " + ValidationTexts.GetStatusText(status) + ":", contexts.Count(c => c.Info.ValidationStatusOrNotChecked == status)));
      }
      WriteTable(summary);
      r++;
      WriteTable(tasks);
      r++;
      WriteTable(validation);
      xls.AutofitCol(1, false, 1.15);
      xls.AutofitCol(2, false, 1.5);

      int CountSuccess(params TaskType[] types)
      {
        // Items are already limited to the date range, so these counts cover the same period as
        // the sheets.
        return contexts.Sum(c => c.Items.Count(p => types.Contains(p.TaskType) && p.Status == ProcessedItem.ResultStatus.Success));
      }

      void WriteTable(List<System.ValueTuple<string, int>> entries)
      {
        for (int i = 0; i < entries.Count; i++)
        {
          // Even entries, including the first of each table, get the shaded label format; odd
          // entries use format index 0.
          int fmt = (i % 2 == 0) ? labelFormat : 0;
          if (fmt != 0)
          {
            xls.SetCellFormat(r, 1, fmt);
            xls.SetCellFormat(r, 2, fmt);
          }
          xls.SetCellValue(r, 1, entries[i].Item1, fmt);
          xls.SetCellValue(r, 2, entries[i].Item2, fmt);
          r++;
        }
      }
    }

    /// <summary>
    /// Builds the ordered column list for one status sheet. The seven file columns are always
    /// present, and the flags add invoice data, task results (with includeAllTasks adding print,
    /// e-mail and delete) and error messages. The validation summary and findings columns always
    /// come last.
    /// </summary>
    private List<ReportMethods> BuildColumns(bool includeInvoice, bool includeTasks, bool includeAllTasks, bool includeMessages)
    {
      List<ReportMethods> result = new List<ReportMethods>
      {
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Name, Value = c => c.ProfileName },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_ExecutionDateTime, Value = c => c.LastProcessedAt, IsDateTime = true },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_OriginalFileType, Value = c => c.Info.OriginalFileType.ToString().ToUpperInvariant() },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_OriginalFileName, Value = c => GetPath(c.Info.OriginalPath, c.Info.OriginalFileType) },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_ProcessedFileName, Value = c => GetPath(c.Info.CurrentPath, c.Info.OriginalFileType) },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_FileSize + " (KB)", Value = c => Math.Round(c.Info.FileSize / 1024.0) },
        new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_AttachedFiles, WrapText = true, Value = c => string.Join("; ", (c.Info.PDFAttachmentNames ?? new List<string>()).Concat(c.Info.XMLAttachmentNames ?? new List<string>())) }
      };
      if (includeInvoice)
      {
        result.AddRange(new[]
        {
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_InvoiceNumber, Value = c => c.Info.InvoiceId },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_DocumentDate, IsDate = true, Value = c => ExcelDateOrEmpty(c.Info.InvoiceDate) },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_DueDate, IsDate = true, Value = c => ExcelDateOrEmpty(c.Info.InvoiceDueDate) },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Seller, Value = c => c.Info.InvoiceSellerName },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_SellerVATId, Value = c => c.Info.InvoiceSellerId },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Buyer, Value = c => c.Info.InvoiceBuyerName },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_BuyerVATId, Value = c => c.Info.InvoiceBuyerId },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Total, Value = c => c.Info.InvoiceAmount },
          new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Currency, Value = c => c.Info.InvoiceCurrency }
        });
      }
      // show the processing results of each task as text
      if (includeTasks)
      {
        // Each task column shows the result texts of successful items of that task type, through
        // BuildTaskMethod.
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_Save, new[] { TaskType.SaveFile }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_SaveFilesBeingAttached, new[] { TaskType.SaveAttachments }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_SaveExtractedFiles, new[] { TaskType.SaveExtract }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_SaveAsPDF, new[] { TaskType.SaveAsPDFFile }));
        if (includeAllTasks)
        {
          result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_Print, new[] { TaskType.Print, TaskType.PrintAttachments }));
        }
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_CopyFile, new[] { TaskType.Copy }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_MoveFile, new[] { TaskType.Move }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_RenameFile, new[] { TaskType.Rename }));
        if (includeAllTasks)
        {
          result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Report_SendEmail, new[] { TaskType.SendEmail }));
          result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_Delete, new[] { TaskType.Delete }));
        }
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_SaveInDatabase, new[] { TaskType.SaveToDatabase }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_ExportToDatevFormat, new[] { TaskType.DatevExport }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_ExportToSepaCreditTransfer, new[] { TaskType.SepaCreditTransfer }));
        result.Add(BuildTaskMethod(SharedGlobalStrings.XlsFile_Menu_SaveValidationReport, new[] { TaskType.SaveValidationReport }));
      }
      result.Add(new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_ValidationResult, Value = c => c.Info.Validation != null ? ValidationTexts.GetSummary(c.Info.Validation) : string.Empty });
      // At most 12 errors and warnings are shown, followed by a "+n" count of the rest.
      result.Add(new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Findings, WrapText = true, Value = c => FormatFindingsShort(c.Info.Validation, 12) });
      // Only items with an error message are listed. Each message is prefixed with GetTaskName's
      // label, or left bare when the task type has no label.
      if (includeMessages) result.Add(new ReportMethods { Header = SharedGlobalStrings.XlsFile_Report_Messages, WrapText = true, Value = c => string.Join("; ", c.Items.Where(p => !string.IsNullOrEmpty(p.ErrorMessage)).Select(p =>
      {
        string taskName = GetTaskName(p.TaskType);
        return string.IsNullOrEmpty(taskName) ? p.ErrorMessage : taskName + ": " + p.ErrorMessage;
      })) });
      return result;
    }

    /// <summary>
    /// A short text of the errors and warnings of a validation, at most <paramref name="max"/> of them,
    /// followed by the number of findings left out.
    /// </summary>
    public static string FormatFindingsShort(ValidationResult v, int max = 12)
    {
      // A missing result or an empty finding list gives an empty string.
      if (v == null || v.Findings == null || v.Findings.Count == 0)
      {
        return string.Empty;
      }
      // Errors come before warnings, and other severities are dropped; a result with only such
      // findings returns empty at the next check.
      List<ValidationFinding> findings = v.Findings.Where(f => f.Severity == ValidationSeverity.Error)
        .Concat(v.Findings.Where(f => f.Severity == ValidationSeverity.Warning)).ToList();
      if (findings.Count == 0)
      {
        return string.Empty;
      }
      List<string> lines = findings.Take(max).Select(f =>
      {
        string text = ValidationTexts.GetFindingText(f);
        // Longer texts are cut to 157 characters plus "...", which is 160 characters in all.
        if (text.Length > 160)
        {
          text = text.Substring(0, 157) + "...";
        }
        // The rule label falls back to RuleId when Rule is blank.
        return (string.IsNullOrWhiteSpace(f.Rule) ? f.RuleId : f.Rule) + ": " + text;
      }).ToList();
      // Adds the errors and warnings past max and v.FindingsTruncated. Example: 15 errors and
      // warnings, max 12 and FindingsTruncated 3 give 12 entries and "+6".
      int remaining = findings.Count - lines.Count + v.FindingsTruncated;
      if (remaining > 0)
      {
        lines.Add("+" + remaining.ToString());
      }
      return string.Join("; ", lines);
    }

    /// <summary>
    /// The column value joins, in item order, the ResultText of the file's successful items whose
    /// task type is in tasks. Failed items and empty texts are left out, so a cell can be empty.
    /// </summary>
    private static ReportMethods BuildTaskMethod(string header, TaskType[] tasks)
    {
      ReportMethods method = new ReportMethods { Header = header, WrapText = true };
      method.Value = delegate(ReportContext c)
      {
        return string.Join("; ", c.Items.Where(p => tasks.Contains(p.TaskType) && p.Status == ProcessedItem.ResultStatus.Success && !string.IsNullOrEmpty(p.ResultText)).Select(p => p.ResultText));
      };
      return method;
    }

    /// <summary>
    /// The sheet name with the row count appended, shortened to the maximum sheet name length.
    /// </summary>
    public static string BuildSheetName(string baseName, int count)
    {
      // Example: a 30-character name with count 5 gives the suffix " (5)". 34 is over 31, so keep
      // is 31 - 4 - 3 = 24, and the result is 24 characters, "..." and " (5)", 31 in all (fewer if
      // TrimEnd removes trailing spaces).
      string suffix = $" ({count})";
      baseName = (baseName ?? string.Empty).Trim();
      if (baseName.Length + suffix.Length <= MaxSheetNameLength)
      {
        return baseName + suffix;
      }
      // The ellipsis takes three characters, which is why three more are subtracted.
      int keep = Math.Max(1, MaxSheetNameLength - suffix.Length - 3);
      return baseName.Substring(0, keep).TrimEnd() + "..." + suffix;
    }

    /// <summary>
    /// Fills one status sheet: a bold header row, then one row per file with one column per
    /// ReportMethods entry, then column and row autofit.
    /// </summary>
    private static void BuildSheet(XlsFile xls, int sheetIndex, string title, List<ReportContext> contexts, List<ReportMethods> methods)
    {
      xls.ActiveSheet = sheetIndex;
      // The name carries the number of files on the sheet.
      xls.SheetName = BuildSheetName(title, contexts.Count);
      TFlxFormat header = xls.GetCellVisibleFormatDef(1, 1);
      header.Font.Style = TFlxFontStyles.Bold;
      int headerFormat = xls.AddFormat(header);
      TFlxFormat top = xls.GetCellVisibleFormatDef(1, 1);
      top.VAlignment = TVFlxAlignment.top;
      int topFormat = xls.AddFormat(top);
      TFlxFormat wrap = xls.GetCellVisibleFormatDef(1, 1);
      wrap.VAlignment = TVFlxAlignment.top;
      wrap.WrapText = true;
      int wrapFormat = xls.AddFormat(wrap);
      TFlxFormat dateTime = xls.GetCellVisibleFormatDef(1, 1);
      dateTime.VAlignment = TVFlxAlignment.top;
      dateTime.Format = BuildExcelDateTimeFormat(AppData.OriginalCultureInfo);
      int dateTimeFormat = xls.AddFormat(dateTime);
      TFlxFormat date = xls.GetCellVisibleFormatDef(1, 1);
      date.VAlignment = TVFlxAlignment.top;
      date.Format = BuildExcelDateFormat(AppData.OriginalCultureInfo);
      int dateFormat = xls.AddFormat(date);

      for (int i = 0; i < methods.Count; i++)
      {
        xls.SetCellValue(1, i + 1, methods[i].Header, headerFormat);
      }
      int row = 2;
      foreach (ReportContext context in contexts)
      {
        for (int col = 0; col < methods.Count; col++)
        {
          ReportMethods method = methods[col];
          object value = method.Value(context);
          // The flags decide the format, not the value type: WrapText wins over IsDateTime, which
          // wins over IsDate, and other cells are top-aligned.
          int format = method.WrapText ? wrapFormat : method.IsDateTime ? dateTimeFormat : method.IsDate ? dateFormat : topFormat;
          // Null values are written as empty strings.
          xls.SetCellValue(row, col + 1, value ?? string.Empty, format);
        }
        row++;
      }
      for (int col = 1; col <= methods.Count; col++)
      {
        xls.AutofitCol(col, false, 1.1);
      }
      if (contexts.Count > 0)
      {
        // Only the data rows are fitted, and only when there are any.
        xls.AutofitRow(2, contexts.Count + 1, false, true, 1d);
      }
    }

    /// <summary>
    /// Renders the overview sheet of the workbook as HTML.
    /// </summary>
    public static string ExportOverviewHtml(XlsFile xls)
    {
      // A new GUID gives each export its own temporary file and image folder names.
      string id = Guid.NewGuid().ToString("N");
      string htmlPath = AppData.GetTempPath("report_" + id + ".html");
      string imagesPath = AppData.GetTempPath("report_" + id + "_files");
      string html;
      try
      {
        // This changes the active sheet of the workbook passed in, and it stays changed after the
        // call.
        xls.ActiveSheet = 1;
        FlexCelHtmlExport export = new FlexCelHtmlExport(xls, true);
        // The image folder is created before exporting into it.
        Directory.CreateDirectory(imagesPath);
        export.Export(htmlPath, imagesPath);
        html = File.ReadAllText(htmlPath);
      }
      finally
      {
        // Both temporary items are removed whether or not the export succeeded. Cleanup failures
        // are ignored, so only an export error reaches the caller.
        Exception error;
        FileHelper.TryDeleteFile(htmlPath, out error);
        try
        {
          if (Directory.Exists(imagesPath))
          {
            Directory.Delete(imagesPath, true);
          }
        }
        catch
        {
        }
      }
      return html;
    }

    /// <summary>
    /// Returns an empty string when the map is null, has no entry for the type, or holds a null
    /// entry; otherwise it returns the entry's full path.
    /// </summary>
    private static string GetPath(Dictionary<InvoiceFileExtensions, InvoiceFileInfo.PathParts> paths, InvoiceFileExtensions type)
    {
      InvoiceFileInfo.PathParts parts;
      if (paths == null || !paths.TryGetValue(type, out parts) || parts == null)
      {
        return string.Empty;
      }
      return parts.GetFullPath();
    }

    /// <summary>
    /// DateTime.MinValue marks a missing date and gives an empty cell instead of a date.
    /// </summary>
    private static object ExcelDateOrEmpty(DateTime value)
    {
      if (value != DateTime.MinValue)
      {
        return value;
      }
      return string.Empty;
    }

    /// <summary>
    /// Example: "M/d/yyyy" and "h:mm tt" become "M/d/yyyy h:mm am/pm", then "m/d/yyyy h:mm am/pm",
    /// then "m/d/yyyy h:mm AM/PM". "tt" is replaced before lowercasing so the marker ends up upper
    /// case.
    /// </summary>
    public static string BuildExcelDateTimeFormat(CultureInfo culture)
    {
      DateTimeFormatInfo format = culture.DateTimeFormat;
      return (format.ShortDatePattern + " " + format.ShortTimePattern).Replace("tt", "am/pm").ToLowerInvariant().Replace("am/pm", "AM/PM");
    }

    /// <summary>
    /// Example: "dd.MM.yyyy" becomes "dd.mm.yyyy".
    /// </summary>
    public static string BuildExcelDateFormat(CultureInfo culture)
    {
      return culture.DateTimeFormat.ShortDatePattern.ToLowerInvariant();
    }

    /// <summary>
    /// Supplies the prefix for error messages in the messages column; types not listed give an
    /// empty string, and their messages appear without a prefix.
    /// </summary>
    private static string GetTaskName(TaskType type)
    {
      switch (type)
      {
        case TaskType.Rename:
          return SharedGlobalStrings.XlsFile_Rule_Rename;
        case TaskType.Move:
          return SharedGlobalStrings.XlsFile_Rule_Move;
        case TaskType.Copy:
          return SharedGlobalStrings.XlsFile_Rule_Copy;
        case TaskType.Delete:
          return SharedGlobalStrings.XlsFile_Rule_Delete;
        case TaskType.SaveAttachments:
          return SharedGlobalStrings.XlsFile_Rule_SaveAttachments;
        case TaskType.SaveExtract:
          return SharedGlobalStrings.XlsFile_Rule_SaveExtract;
        case TaskType.SaveAsPDFFile:
          return SharedGlobalStrings.XlsFile_Rule_SaveAsPDF;
        // Print and PrintAttachments share one label.
        case TaskType.Print:
          return SharedGlobalStrings.XlsFile_Rule_Print;
        case TaskType.PrintAttachments:
          return SharedGlobalStrings.XlsFile_Rule_Print;
        case TaskType.SendEmail:
          return SharedGlobalStrings.XlsFile_Rule_SendEmail;
        case TaskType.SaveToDatabase:
          return SharedGlobalStrings.XlsFile_Rule_SaveToDatabase;
        case TaskType.DatevExport:
          return SharedGlobalStrings.XlsFile_Menu_ExportToDatevFormat;
        case TaskType.SaveValidationReport:
          return SharedGlobalStrings.XlsFile_Rule_SaveValidationReport;
        case TaskType.SepaCreditTransfer:
          return SharedGlobalStrings.XlsFile_Menu_ExportToSepaCreditTransfer;
        default:
          return string.Empty;
      }
    }

    /// <summary>
    /// One status sheet column: its header, the function that reads the cell value from a file's
    /// context, and the flags BuildSheet uses to pick the cell format.
    /// </summary>
    private sealed class ReportMethods
    {
      public string Header;
      /// <summary>
      /// The result is written as is, so returning DateTime values alone does not give them date
      /// formats; the flags below do.
      /// </summary>
      public Func<ReportContext, object> Value;
      public bool WrapText;        // data cells wrap their text
      public bool IsDateTime;      // data cells get the date/time format
      public bool IsDate;          // data cells get the date format (no time part)
    }
  }
}
