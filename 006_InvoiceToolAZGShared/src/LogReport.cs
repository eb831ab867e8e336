/*
 * Builds an xlsx activity report from log entries with FlexCel. Entries are sorted newest first,
 * split by outcome and written to a five-sheet workbook: sheet 1 is a summary, and sheets 2 to 5
 * list the delivered, review, rejected and remaining entries. Save wraps Build, which calls
 * WriteOverview and then WriteList once per list sheet before switching back to sheet 1. The
 * overview passes an OverviewState by ref through WriteSummaryRows, so the current row and the
 * alternate-row format carry across both summary blocks.
 */
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrisaRel
{
   /// <summary>
   /// Builds the activity report (xlsx) from log entries.
   /// Pure FlexCel, no Office dependency.
   /// </summary>
   public static class LogReport
   {
      /// <summary>
      /// Excel's limit on sheet name length; SheetName keeps every generated name within it.
      /// </summary>
      public const int MaxSheetNameLength = 31;

      /// <summary>
      /// Excel sheet name from a base name and a count ("Delivered (12)"). The whole name
      /// is at most 31 characters long; a base name that is too long is shortened and
      /// ends with " ..." before the count.
      /// </summary>
      public static string SheetName( string baseName, int count )
      {
         // Example: count 12 gives " (12)", five characters, so a base name of up to 26 characters
         // fits unchanged.
         string suffix = $" ({count})";
         // A null base name becomes empty, and surrounding spaces are trimmed before the length
         // check.
         baseName = ( baseName ?? string.Empty ).Trim();
         if ( baseName.Length + suffix.Length <= MaxSheetNameLength )
         {
            return baseName + suffix;
         }

         // Leaves room for the 4-character " ..." and the suffix. With " (12)", max is 31 - 5 - 4
         // = 22, so the result is at most 22 + 4 + 5 = 31. Reaching this line means the base name
         // is longer than max, so the slice cannot run past its end.
         int max = Math.Max( 1, MaxSheetNameLength - suffix.Length - 4 );
         return baseName[ ..max ].TrimEnd() + " ..." + suffix;
      }

      public static void Save( IEnumerable<LogEntry> entries, string path,
        LogReportLabels labels = null, CultureInfo culture = null )
      {
         Build( entries, labels, culture ).Save( path, TFileFormats.Xlsx );
      }

      public static XlsFile Build( IEnumerable<LogEntry> entries, LogReportLabels labels = null,
        CultureInfo culture = null )
      {
         labels = labels ?? new LogReportLabels();
         culture = culture ?? CultureInfo.CurrentCulture;
         // Because Where keeps order, every list below is also newest first.
         List<LogEntry> all = entries.OrderByDescending( e => e.Time ).ToList();
         // Sent entries are listed on the Delivered sheet together with Delivered ones.
         List<LogEntry> delivered = all.Where( e => e.Outcome is FileOutcome.Delivered or FileOutcome.Sent ).ToList();
         List<LogEntry> review = all.Where( e => e.Outcome == FileOutcome.Review ).ToList();
         List<LogEntry> rejected = all.Where( e => e.Outcome == FileOutcome.Rejected ).ToList();
         // Gets every outcome not taken by the three lists above, so each entry lands on exactly
         // one list sheet.
         List<LogEntry> other = all.Where( e => !( e.Outcome is FileOutcome.Delivered or FileOutcome.Review or FileOutcome.Rejected or FileOutcome.Sent ) ).ToList();

         // All five sheets are created here; Build addresses them by the indexes 1 to 5.
         XlsFile bv = new XlsFile( 5, TExcelFileFormat.v2021, true );
         WriteOverview( bv, all, labels );
         WriteList( bv, 2, labels.SheetDelivered, delivered, labels, culture, true, false );
         WriteList( bv, 3, labels.SheetReview, review, labels, culture, false, true );
         WriteList( bv, 4, labels.SheetRejected, rejected, labels, culture, false, true );
         WriteList( bv, 5, labels.SheetOther, other, labels, culture, false, true );
         // Makes the workbook open on the overview sheet.
         bv.ActiveSheet = 1;
         return bv;
      }

      #region "Concrete implementation"

      /// <summary>
      /// A struct passed by ref, so changes made to Row inside WriteSummaryRows are seen by the
      /// caller.
      /// </summary>
      private struct OverviewState
      {
         public int AltFormat;
         public XlsFile Xls;
         public int Row;
         public List<LogEntry> Entries;
      }

      private static void WriteOverview( XlsFile xls,
        List<LogEntry> entries, LogReportLabels labels )
      {
         OverviewState state = default;
         state.Xls = xls;
         state.Entries = entries;
         xls.ActiveSheet = 1;
         xls.SheetName = labels.Overview;
         // Each format starts from the cell's visible format and is changed; AddFormat returns the
         // id used when writing cells.
         TFlxFormat titleFormat = xls.GetCellVisibleFormatDef( 1, 1 );
         titleFormat.FillPattern.Pattern = TFlxPatternStyle.Solid;
         titleFormat.FillPattern.FgColor = TExcelColor.FromArgb( 68, 84, 106 );
         titleFormat.Font.Color = TExcelColor.FromArgb( 255, 255, 255 );
         titleFormat.Font.Style = TFlxFontStyles.Bold;
         titleFormat.HAlignment = THFlxAlignment.center;
         int titleId = xls.AddFormat( titleFormat );
         // Rows 1 and 2 are merged across columns A and B. The title format is also set on the B
         // cells so the fill covers the whole merged area.
         xls.MergeCells( 1, 1, 1, 2 );
         xls.MergeCells( 2, 1, 2, 2 );
         xls.SetCellValue( 1, 1, labels.OverviewTitle, titleId );
         xls.SetCellFormat( 1, 2, titleId );
         // Shows the earliest and latest entry time, or "-" when there are no entries, which
         // avoids calling Min and Max on an empty list.
         xls.SetCellValue( 2, 1, labels.Period + ": " +
           ( entries.Count == 0
             ? "-"
             : entries.Min( e => e.Time ) + " - " + entries.Max( e => e.Time ) ), titleId );
         xls.SetCellFormat( 2, 2, titleId );
         TFlxFormat altFormat = xls.GetCellVisibleFormatDef( 3, 1 );
         altFormat.FillPattern.Pattern = TFlxPatternStyle.Solid;
         altFormat.FillPattern.FgColor = TExcelColor.FromArgb( 232, 236, 243 );
         state.AltFormat = xls.AddFormat( altFormat );
         // Summary rows start below the two title rows.
         state.Row = 3;
         List<KeyValuePair<string, int>> summaryRows = new List<KeyValuePair<string, int>>();
         // Six outcomes get a count row. Sent is not among them, so Sent entries are not counted
         // in this block.
         FileOutcome[] listOutcomes = new FileOutcome[] { FileOutcome.Delivered, FileOutcome.Review, FileOutcome.Rejected, FileOutcome.Filtered, FileOutcome.Error, FileOutcome.Skipped };
         for ( int i = 0; i < listOutcomes.Length; ++i )
         {
            FileOutcome outcome = listOutcomes[ i ];
            summaryRows.Add( new KeyValuePair<string, int>( labels.FilesWithStatus + " (" + labels.OutcomeText( outcome ) + ")", entries.Count( entry => entry.Outcome == outcome ) ) );
         }

         // These counts add up matching task strings across all entries, not entries, so one entry
         // with two matching tasks adds 2.
         List<KeyValuePair<string, int>> counts = new List<KeyValuePair<string, int>>();
         counts.Add( new KeyValuePair<string, int>( labels.Renamed + ": ", CountTask( task => IsDone( task, TaskType.Rename ), ref state ) ) );
         counts.Add( new KeyValuePair<string, int>( labels.Copied + ": ", CountTask( task => IsDone( task, TaskType.Copy ), ref state ) ) );
         counts.Add( new KeyValuePair<string, int>( labels.Moved + ": ", CountTask( task => IsDone( task, TaskType.Move ), ref state ) ) );
         // Counts completed SendEmail tasks plus any task string that begins with "MailFileSent".
         counts.Add( new KeyValuePair<string, int>( labels.Sent + ": ", CountTask( task => IsDone( task, TaskType.SendEmail ) || task.StartsWith( "MailFileSent", StringComparison.Ordinal ), ref state ) ) );
         // A task counts here only when it contains both the NetDirectory done name and "ZUGFeRD".
         counts.Add( new KeyValuePair<string, int>( labels.Drafts + ": ", CountTask( task => task.Contains( ProfileTask.DoneName( TaskType.NetDirectory ), StringComparison.Ordinal ) && task.Contains( "ZUGFeRD", StringComparison.Ordinal ), ref state ) ) );
         counts.Add( new KeyValuePair<string, int>( labels.TasksNotExecuted + ": ", CountTask( task => task.StartsWith( "TaskSkipped", StringComparison.Ordinal ), ref state ) ) );
         WriteSummaryRows( summaryRows, ref state );
         // Leaves one blank row between the blocks: outcome rows fill 3 to 8, row 9 stays empty,
         // and the task counts fill 10 to 15.
         ++state.Row;
         WriteSummaryRows( counts, ref state );
         xls.AutofitCol( 1, false, 1.15 );
         xls.AutofitCol( 2, false, 1.5 );
      }

      /// <summary>
      /// Writes one list sheet: a bold header row, then one row per entry, with columns driven by a
      /// list of header, format id and value getter.
      /// </summary>
      private static void WriteList( XlsFile xls, int sheetIndex,
        string sheetBaseName, List<LogEntry> entries, LogReportLabels labels,
        CultureInfo culture, bool withTasks, bool withMessages )
      {
         xls.ActiveSheet = sheetIndex;
         xls.SheetName = SheetName( sheetBaseName, entries.Count );
         TFlxFormat headFormat = xls.GetCellVisibleFormatDef( 1, 1 );
         headFormat.Font.Style = TFlxFontStyles.Bold;
         int headId = xls.AddFormat( headFormat );
         TFlxFormat textFormat = xls.GetCellVisibleFormatDef( 1, 1 );
         textFormat.VAlignment = TVFlxAlignment.top;
         int textId = xls.AddFormat( textFormat );
         TFlxFormat wrapFormat = xls.GetCellVisibleFormatDef( 1, 1 );
         wrapFormat.VAlignment = TVFlxAlignment.top;
         wrapFormat.WrapText = true;
         int wrapId = xls.AddFormat( wrapFormat );
         TFlxFormat dateFormatRecord = xls.GetCellVisibleFormatDef( 1, 1 );
         dateFormatRecord.VAlignment = TVFlxAlignment.top;
         dateFormatRecord.Format = ExcelDateTimeFormat( culture );
         int dateId = xls.AddFormat( dateFormatRecord );
         TFlxFormat numberFormat = xls.GetCellVisibleFormatDef( 1, 1 );
         numberFormat.VAlignment = TVFlxAlignment.top;
         numberFormat.Format = "#,##0.00";
         // The Gross column uses two decimals with thousands separators.
         int intFormat = xls.AddFormat( numberFormat );
         List<(string Name, int Format, Func<LogEntry, object> Get)> columns = new List<(string, int, Func<LogEntry, object>)>() {
            ( labels.Profile, textId, e => e.Profile ),
            ( labels.Processed, dateId, e => e.Time ),
            ( labels.File, textId, e => e.File ),
            ( labels.Outcome, textId, e => labels.OutcomeText( e.Outcome ) ),
            ( labels.InvoiceNo, textId, e => e.InvoiceNo ),
            ( labels.Gross, intFormat, e => e.Gross.HasValue ? (object) (double) e.Gross.Value : string.Empty ),
            ( labels.Output, textId, e => e.OutputPath ?? string.Empty ),
            ( labels.MovedTo, textId, e => e.MovedTo ?? string.Empty )
         };
         if ( withTasks )
         {
            // Only the Delivered sheet gets a Tasks column.
            columns.Add( ( labels.Tasks, wrapId, e => string.Join( ", ", e.Tasks ) ) );
         }

         if ( withMessages )
         {
            // The other sheets get a Messages column: reasons first, then tasks, joined by commas.
            columns.Add( ( labels.Messages, wrapId, e => string.Join( ", ", e.Reasons.Concat( e.Tasks ) ) ) );
         }

         for ( int i = 0; i < columns.Count; ++i )
         {
            xls.SetCellValue( 1, i + 1, columns[ i ].Name, headId );
         }

         // Data starts under the header in row 1.
         int row = 2;
         foreach ( LogEntry entry in entries )
         {
            for ( int k = 0; k < columns.Count; ++k )
            {
               // Null getter results, such as a missing file name, are written as empty strings.
               xls.SetCellValue( row, k + 1, columns[ k ].Get( entry ) ?? string.Empty, columns[ k ].Format );
            }

            ++row;
         }

         for ( int j = 1; j <= columns.Count; j++ )
         {
            xls.AutofitCol( j, false, 1.1 );
         }

         // Rows are autofitted only when data exists. The range 2 to Count + 1 covers the data
         // rows, so wrapped Tasks and Messages cells can grow.
         if ( entries.Count > 0 )
         {
            xls.AutofitRow( 2, entries.Count + 1, false, true, 1d );
         }
      }

      /// <summary>
      /// Joins the culture's short date and short time patterns with a space, replaces .NET's "tt"
      /// with Excel's "AM/PM", and lowercases the result.
      /// </summary>
      public static string ExcelDateTimeFormat( CultureInfo culture )
      {
         DateTimeFormatInfo formatInfo = culture.DateTimeFormat;
         return ( formatInfo.ShortDatePattern + " " + formatInfo.ShortTimePattern )
           .Replace( "tt", "AM/PM" ).ToLowerInvariant().Replace( "AM/PM", "AM/PM" );
      }

      private static void WriteSummaryRows( List<KeyValuePair<string, int>> rows,
        ref OverviewState state )
      {
         for ( int i = 0; i < rows.Count; ++i )
         {
            // Alternating is counted per block: the first, third and fifth rows get the shaded
            // format, while the others use format 0.
            int styleId = i % 2 == 0 ? state.AltFormat : 0;
            if ( styleId != 0 )
            {
               state.Xls.SetCellFormat( state.Row, 1, styleId );
               state.Xls.SetCellFormat( state.Row, 2, styleId );
            }

            state.Xls.SetCellValue( state.Row, 1, rows[ i ].Key, styleId );
            state.Xls.SetCellValue( state.Row, 2, rows[ i ].Value, styleId );
            ++state.Row;
         }
      }

      private static int CountTask( Func<string, bool> predicate,
        ref OverviewState state )
      {
         // Sums, over all entries, the number of task strings that match the predicate; the state
         // is only read here.
         return state.Entries.Sum( entry => entry.Tasks.Count( predicate ) );
      }

      internal static bool IsDone( string task, TaskType type )
      {
         // A task counts as done when it starts with the done name for its type, compared
         // ordinally.
         return task.StartsWith( ProfileTask.DoneName( type ), StringComparison.Ordinal );
      }

      #endregion
   }
}
