/*
 * Builds a workbook of the invoices processed since a start date that is bounded by the log
 * retention, and saves it to a temp file. It then optionally copies the file to a storage folder
 * and mails it, and deletes the temp file at the end; any exception comes back in the Result
 * instead of being thrown. ReportState keeps the last send time in its own file. ReprocessQueue
 * writes each request as a spool file and renames it to a request file; PeekAll then reads the
 * request files in timestamp order, and Remove deletes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace MelroLia;

/// <summary>
/// Builds the report workbook and sends/stores it.
/// </summary>
public class ReportSender
{
  public class Result
  {
    public int InvoiceCount { get; set; }
    public string SavedPath { get; set; }
    public bool Sent { get; set; }
    public string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Success depends only on ErrorMessage, which only the outer catch in CreateAndDeliver sets.
    /// </summary>
    public bool Success => string.IsNullOrEmpty(ErrorMessage);
  }

  /// <summary>
  /// From: maximal die Log-Aufbewahrung zurueck (mindestens 30 Tage) - was die Datenbank nicht mehr hat, muss im Report nicht auftauchen.
  /// </summary>
  public static DateTime ClampToLogRetention(DateTime from, DateTime now)
  {
    // The floor goes back at least 30 days. With SafekeepingPeriod 10, min is now minus 30 days;
    // with 90 it is now minus 90. A start 120 days back is then raised to now minus 90 days.
    var min = now.AddDays(-Math.Max(30, Options.Instance.Log.SafekeepingPeriod));
    return from < min ? min : from;
  }

  public Result CreateAndDeliver(OptionsReport report, DateTime now)
  {
    var result = new Result();
    string tempFile = null;
    try
    {
      var from = ClampToLogRetention(report.GetStartDate(now), now);
      var to = now;
      var reportName =
        $"{ReportTexts.Translate("scheduler", "hdrReport")} {from:d} - {to:d}" +
        $"{StorageExtensions.cReportExtension}";
      // Splitting on invalid file name characters and rejoining with underscores replaces each
      // one, such as slashes from a date format, so the same name works for the temp file and the
      // storage copy.
      reportName = string.Join("_", reportName.Split(Path.GetInvalidFileNameChars()));

      tempFile = AppData.GetTempPath(reportName);
      var wb = new ReportGenerator().BuildWorkbook(
        InvoiceFileInfos.Instance.GetAllProcessedSince(from),
        ReportGenerator.GetProfileNames(),
        from, to, out var count);
      result.InvoiceCount = count;
      // The workbook must be on disk before the copy and the mail, because both read tempFile.
      wb.Save(tempFile, FlexCel.Core.TFileFormats.Xlsx);

      if (report.StoreReport && !string.IsNullOrWhiteSpace(report.StorageDirectory))
      {
        var dir = Watcher.ExpandPath(report.StorageDirectory);
        Directory.CreateDirectory(dir);
        var dest = Path.Combine(dir, reportName);
        FileHelper.CopyViaTemp(tempFile, dest, true);
        result.SavedPath = dest;
      }

      if (report.SendReport && !string.IsNullOrWhiteSpace(report.Recipients))
      {
        // Recipients may be separated by commas or semicolons; "a@x; ,b@x" gives two entries once
        // blanks are trimmed and dropped.
        var recipients = report.Recipients.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
          .Select(s => s.Trim())
          .Where(s => s.Length > 0)
          .ToList();
        if (recipients.Count > 0)
        {
          var ss = Options.Instance.Transmissions;
          var subject = $"{ReportTexts.Translate("scheduler", "hdrReport").ToLower()} " +
                        $"{SharedGlobalStrings.GetApplicationName()} {from:d} - {to:d}";

          string overviewHtml;
          bool overviewSucceeded;
          // If the HTML export fails, the mail still goes out with a plain line holding the title,
          // the dates and the invoice count, and overviewSucceeded tells the sender which kind of
          // body it got.
          try
          {
            overviewHtml = ReportGenerator.ExportOverviewHtml(wb);
            overviewSucceeded = true;
          }
          catch (Exception ex)
          {
            ErrorLog.Instance.Add(new ErrorLogItem(ex));
            overviewHtml =
              $"{ReportTexts.Translate("scheduler", "hdrReport")} {from:d} - {to:d} ({result.InvoiceCount})";
            overviewSucceeded = false;
          }

          string sendError;
          if (ss.AccountType == SendSettings.AccountTypes.ExchangeOnline)
            EmailSenderGraph.Send(ss, recipients, subject, overviewHtml, overviewSucceeded, new[] { tempFile }, out sendError);
          else
            EmailSenderSMTP.Send(ss, recipients, subject, overviewHtml, overviewSucceeded, new[] { tempFile }, out sendError);

          result.Sent = true;
          // The pause follows each report mail and uses the same transmission settings as the
          // send.
          EmailPauseHelper.PauseAfterSending(ss);
        }
      }
    }
    catch (Exception ex)
    {
      // The inner exception's message is preferred when there is one, so a wrapped error reports
      // its cause.
      result.ErrorMessage = (ex.InnerException ?? ex).Message;
      ErrorLog.Instance.Add(new ErrorLogItem(ex));
    }
    finally
    {
      // The temp file is deleted on success and on failure alike, after the copy and the mail have
      // used it; tempFile is still null only if the failure came before the path was set.
      if (tempFile != null)
        FileHelper.TryDeleteFile(tempFile, out _);
    }

    return result;
  }
}

/// <summary>
/// Last time a scheduled report was sent, kept in its own db_ file.
/// </summary>
public class ReportState
{
  public DateTime LastReportSent { get; set; } = DateTime.MinValue;

  public static ReportState Load()
  {
    // If Load leaves state null, a new state is returned with LastReportSent at DateTime.MinValue,
    // so the report counts as never sent.
    new Serializer(AppData.GetAppDataPath($"db_report-state{Shared.cFileExtensionOptions}"))
      .Load<ReportState>(out var state);
    return state ?? new ReportState();
  }

  public void Save()
  {
    new Serializer(AppData.GetAppDataPath($"db_report-state{Shared.cFileExtensionOptions}")).TrySave(this,
      out var err);
  }
}

/// <summary>
/// Queue of files to reprocess: each request is written to a spool file first and then moved to its final name,
/// so a reader only ever sees complete requests.
/// </summary>
public class ReprocessQueue
{
  public const string cFolderName = "Reprocess";

  public static readonly ReprocessQueue Instance = new();

  public void Enqueue(int profileId, string filePath)
  {
    try
    {
      var dir = GetDirectory();
      Directory.CreateDirectory(dir);
      // The millisecond UTC timestamp plus a GUID keeps names unique, and it makes ordinal sorting
      // follow the order of enqueueing.
      var baseName = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N");
      var spool = Path.Combine(dir, baseName + Shared.cFileExtensionSpool);
      var final = Path.Combine(dir, baseName + Shared.cFileExtensionRequest);
      var json = JsonConvert.SerializeObject(new ReprocessRequest { ProfileId = profileId, FilePath = filePath },
        Formatting.Indented, Serializer.JsonSettings);
      // PeekAll matches only the request extension, so it never sees a spool file still being
      // written; because the move does not overwrite, an existing request stays untouched.
      FileHelper.WriteAllTextFlushed(spool, json, Encoding.UTF8);
      if (!FileHelper.TryMoveFile(spool, final, false, out var err))
        throw err ?? new IOException($"{spool} kann nicht nach {final} verschoben werden");
    }
    catch (Exception ex)
    {
      ErrorLog.Instance.Add(new ErrorLogItem(ex));
    }
  }

  public List<(ReprocessRequest Request, string SpoolFile)> PeekAll()
  {
    List<(ReprocessRequest Request, string SpoolFile)> eintraege = new();
    try
    {
      var dir = GetDirectory();
      if (!Directory.Exists(dir))
        return eintraege;

      // All files share one directory, so sorting the full paths sorts them by the timestamp
      // prefix, oldest first.
      foreach (var file in Directory.GetFiles(dir, $"*{Shared.cFileExtensionRequest}").OrderBy(s => s))
      {
        try
        {
          var request = JsonConvert.DeserializeObject<ReprocessRequest>(File.ReadAllText(file, Encoding.UTF8),
            Serializer.JsonSettings);
          if (request != null)
          {
            eintraege.Add((request, file));
            continue;
          }
        }
        catch (Exception ex)
        {
          ErrorLog.Instance.Add(new ErrorLogItem(ex));
        }

        // This is reached when deserialization throws or returns null; the file is deleted so
        // later peeks do not read it again.
        FileHelper.TryDeleteFile(file, out _);
      }
    }
    catch (Exception ex)
    {
      ErrorLog.Instance.Add(new ErrorLogItem(ex));
    }

    return eintraege;
  }

  /// <summary>
  /// A request stays on disk until Remove is called with the path PeekAll returned, so one that is
  /// peeked but not yet removed is still listed by the next PeekAll.
  /// </summary>
  public void Remove(string spoolFile) => FileHelper.TryDeleteFile(spoolFile, out _);

  private static string GetDirectory() => AppData.GetAppDataPath(cFolderName);
}

public class ReprocessRequest
{
  public int ProfileId { get; set; }
  public string FilePath { get; set; } = string.Empty;
}
