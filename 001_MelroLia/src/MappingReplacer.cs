/*
 * Expands mapping references written as mapping:'name-or-id' in a text by looking them up in the
 * configured CSV and simple mappings. ReplaceMappings is the entry point and runs three passes in
 * a fixed order. First, names become ids. Then each CSV mapping reference is replaced with a value
 * looked up in its managed list, whose rows are held in memory or read from a CSV or Excel file.
 * Finally, each simple mapping reference is replaced with its stored value. References that name
 * no known mapping are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MelroLia;

/// <summary>
/// Applies the configured CSV and simple mappings to an output target. It first replaces mapping
/// names with their ids. It then evaluates each CSV mapping's managed list lookup and filter
/// matching, and substitutes each simple mapping's value.
/// </summary>
public class MappingReplacer
{
    public static string ReplaceMappings(string input, InvoiceFileInfo info, DateTime processedDate)
    {
        // A null input returns an empty string, while an empty input is returned as is.
        if (string.IsNullOrEmpty(input)) return input ?? string.Empty;
        // Names must be turned into ids first, because both later passes only accept references
        // whose text parses as a Guid.
        string output = ReplaceMappingNamesWithIds(input);
        // Both later passes use the same reference syntax, so an id that is not a CSV mapping is
        // left in place and can still be resolved by the simple pass.
        output = ReplaceCSVMappings(output, info, processedDate);
        output = ReplaceSimpleMappings(output);
        return output;
    }

    public static string ReplaceCSVMappings(string input, InvoiceFileInfo info, DateTime processedDate)
    {
        if (string.IsNullOrEmpty(input)) return input ?? string.Empty;
        string output = input;
        Regex regex = new("mapping:'([^']+)'");
        MatchCollection matches = regex.Matches(output);
        foreach (Match match in matches)
        {
            // References that are not Guids, such as unknown names that survived the name pass,
            // are skipped.
            if (!Guid.TryParse(match.Groups[1].Value, out Guid id)) continue;
            CSVMapping? mapping = Options.Instance.CSVMappings.Items.FirstOrDefault(m => m.Id == id);
            if (mapping == null) continue;
            // String.Replace swaps every occurrence of the reference at once, so a repeated
            // reference finds nothing left to replace on its later matches.
            output = output.Replace(match.Value, EvaluateCSVMapping(mapping, info, processedDate));
        }
        return output;
    }

    /// <summary>
    /// Substitutes simple mapping references (<c>mapping:'id'</c>) with the configured value.
    /// </summary>
    public static string ReplaceSimpleMappings(string input)
    {
        if (string.IsNullOrEmpty(input)) return input ?? string.Empty;
        string output = input;
        Regex regex = new("mapping:'([^']+)'");
        MatchCollection matches = regex.Matches(output);
        foreach (Match match in matches)
        {
            if (!Guid.TryParse(match.Groups[1].Value, out Guid id)) continue;
            SimpleMapping? mapping = Options.Instance.SimpleMappings.Items.FirstOrDefault(m => m.Id == id);
            if (mapping == null) continue;
            // A simple mapping with a null value removes the reference, leaving nothing in its
            // place.
            output = output.Replace(match.Value, mapping.Value ?? string.Empty);
        }
        return output;
    }

    /// <summary>
    /// Determines the replacement value of a single CSV mapping. It resolves the managed list rows,
    /// loading them from the list's file when none are held. It then matches every configured
    /// filter and reads the value of the configured result column.
    /// </summary>
    public static string EvaluateCSVMapping(CSVMapping mapping, InvoiceFileInfo info, DateTime processedDate)
    {
        ManagedList? list = Options.Instance.ManagedLists.GetById(mapping.ManagedListId);
        // A mapping whose managed list no longer exists resolves to an empty string instead of
        // throwing.
        if (list == null) return string.Empty;

        List<string[]>? rows = list.Rows;
        if (rows == null || rows.Count == 0)
        {
            // File rows are read only when the list holds no rows, and the rows read here are used
            // for this evaluation only.
            if (!string.IsNullOrEmpty(list.FilePath)) rows = ReadFileRows(list);
        }
        rows ??= new();

        // Each filter placeholder is resolved once, before the row loop, so the values line up by
        // index with FilterMappings.
        List<string> filterValues = mapping.FilterMappings
            .Select(f => ReplacePlaceHolders(f.MatchPlaceholder, info, processedDate))
            .ToList();

        string? replacement = null;
        int matchCount = 0;
        foreach (string[] row in rows)
        {
            bool matched = true;
            // A row matches only when every filter matches, so a mapping without filters matches
            // every row.
            for (int i = 0; i < mapping.FilterMappings.Count; i++)
            {
                CSVFilterMapping filter = mapping.FilterMappings[i];
                string cellValue = GetCellValue(list, row, filter.ColumnId);
                if (!MatchesFilter(filterValues[i], cellValue, filter, mapping.Options.IgnoreCaseOfFilterValues))
                {
                    matched = false;
                    break;
                }
            }
            if (!matched) continue;

            string result = GetCellValue(list, row, mapping.ResultColumnId);
            // A matching row with an empty result is ignored unless empty values are allowed. It
            // then counts neither as a match nor as the answer.
            if (string.IsNullOrEmpty(result) && !mapping.Options.DeterminedValueMayBeEmpty) continue;

            matchCount++;
            // The first accepted row supplies the value, and later rows only raise the count. For
            // example, with rows of results "", "X" and "Y" and empty values not allowed, the
            // first row is skipped, "X" is used, and the count of 2 triggers the warning.
            if (replacement != null) continue;
            // When empty values are allowed and ReplaceEmptyValue is set, an empty result is
            // turned into the configured fallback text.
            replacement = !string.IsNullOrEmpty(result) || !mapping.Options.ReplaceEmptyValue
                ? result ?? string.Empty
                : mapping.Options.EmptyValueReplacement ?? string.Empty;
        }

        if (matchCount > 1)
        {
            // The warning is logged but does not stop the run, because the first value is still
            // returned.
            LogWarning($"The CSV mapping '{mapping.Name}' referenced in the current export matched {matchCount} rows, the first value was used; make sure you have not forgotten some filters.");
        }
        if (replacement != null) return replacement;
        // No row produced a value, so the fallback is used if one is configured. Otherwise the
        // mapping fails with an exception.
        if (mapping.Options.ReplaceEmptyValue) return mapping.Options.EmptyValueReplacement ?? string.Empty;

        List<string> filterDetails = new();
        for (int i = 0; i < mapping.FilterMappings.Count; i++)
        {
            // Each detail pairs the raw placeholder with its resolved value, for example
            // "placeholder: resolved value", so the exception shows what was searched for.
            filterDetails.Add(mapping.FilterMappings[i].MatchPlaceholder + ": "
                + (i < filterValues.Count ? filterValues[i] : string.Empty));
        }
        throw new MappingNoMatchException(mapping, filterDetails.Count > 0
            ? string.Join(", ", filterDetails)
            : "Without filters, there is only one row evaluated, please check the managed list");
    }

    /// <summary>
    /// Resolves file and invoice property placeholders in a filter value.
    /// </summary>
    private static string ReplacePlaceHolders(string value, InvoiceFileInfo info, DateTime processedDate)
    {
        if (string.IsNullOrEmpty(value)) return value ?? string.Empty;
        // File properties are replaced before invoice properties.
        string output = PropertyPlaceHolderHelper.GetWithFilePropertiesReplaced(value, info, processedDate);
        output = PropertyPlaceHolderHelper.GetWithInvoicePropertiesReplaced(output, out var _);
        return output;
    }

    private static bool MatchesFilter(string filterValue, string cellValue, CSVFilterMapping filter, bool ignoreCase)
    {
        // An empty cell never matches, even when the resolved filter value is also empty.
        if (string.IsNullOrEmpty(cellValue)) return false;
        StringComparison comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        filterValue ??= string.Empty;
        return filter.MatchMode switch
        {
            CSVFilterMapping.MatchModes.Contains => filterValue.IndexOf(cellValue, comparison) >= 0,
            CSVFilterMapping.MatchModes.Regex =>
                SafeIsMatch(filterValue, cellValue, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None),
            _ => string.Equals(filterValue, cellValue, comparison),
        };
    }

    private static bool SafeIsMatch(string input, string pattern, RegexOptions options)
    {
        // Any exception from the match, such as an invalid pattern, is treated as no match so that
        // one bad cell cannot abort the lookup.
        try { return UserRegex.IsMatch(input, pattern, options); }
        catch { return false; }
    }

    /// <summary>Reads and parses a managed list file.</summary>
    private static List<string[]> ReadFileRows(ManagedList list)
    {
        if (!File.Exists(ResolvePath(list)))
        {
            // This exception is thrown outside the try block below, so it reaches the caller
            // without being wrapped.
            throw new FileNotFoundException(
                $"Managed list '{list.Name}' references a file that does not exist: {ResolvePath(list)}",
                ResolvePath(list) ?? string.Empty);
        }
        try
        {
            string extension = Path.GetExtension(ResolvePath(list)).ToLowerInvariant();
            // Only .xls and .xlsx go to the Excel reader, compared case-insensitively. Every other
            // extension is parsed as CSV.
            return extension is ".xls" or ".xlsx" ? ReadExcelRows(list) : ReadCsvRows(list);
        }
        catch (Exception ex)
        {
            // Read errors are wrapped in an IOException that names the list and path, and the
            // message of the inner exception is preferred.
            throw new IOException($"Managed list '{list.Name}': could not read '{ResolvePath(list)}': {(ex.InnerException ?? ex).Message}", ex);
        }
    }

    private static string? ResolvePath(ManagedList list) => Watcher.ExpandPath(list.FilePath);

    private static List<string[]> ReadCsvRows(ManagedList list)
    {
        Encoding encoding;
        try
        {
            // Registering the code pages provider makes legacy code pages available through
            // Encoding.GetEncoding on .NET Core. An unknown code page falls back to UTF-8.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            encoding = Encoding.GetEncoding(list.CsvEncodingCodePage);
        }
        catch { encoding = Encoding.UTF8; }

        // An empty separator falls back to a semicolon.
        string separator = string.IsNullOrEmpty(list.CsvSeparator) ? ";" : list.CsvSeparator;

        List<string[]> rows = new();
        using StreamReader sr = new(ResolvePath(list)!, encoding);
        bool isHeader = true;
        string? line;
        while ((line = sr.ReadLine()) != null)
        {
            // When headers are on, only the very first line is dropped, even if it is blank.
            if (isHeader && list.FirstRowIsHeader)
            {
                isHeader = false;
                continue;
            }
            isHeader = false;
            // Blank and whitespace-only lines are skipped and never produce a row.
            if (string.IsNullOrWhiteSpace(line)) continue;
            rows.Add(MapRow(list, ParseCsvLine(line, separator)));
        }
        return rows;
    }

    private static List<string[]> ReadExcelRows(ManagedList list)
    {
        // FlexCel rows and columns are 1-based, so data starts at row 2 when a header row is
        // present and only the first sheet is read.
        FlexCel.XlsAdapter.XlsFile xls = new(ResolvePath(list)!, false);
        xls.ActiveSheet = 1;
        int rows = xls.RowCount;
        int cols = xls.ColCount;
        int firstDataRow = list.FirstRowIsHeader ? 2 : 1;

        List<string[]> result = new();
        for (int r = firstDataRow; r <= rows; r++)
        {
            string[] row = new string[cols];
            for (int c = 1; c <= cols; c++)
            {
                object? cell = xls.GetCellValue(r, c);
                // Empty cells become empty strings, so every row has exactly ColCount entries
                // before mapping.
                row[c - 1] = cell?.ToString() ?? string.Empty;
            }
            result.Add(MapRow(list, row));
        }
        return result;
    }

    /// <summary>Applies fixed column values and the source file column index configured per column.</summary>
    private static string[] MapRow(ManagedList list, string[] fileRow)
    {
        // The result has one slot per configured column, in column order, which lets the column
        // index from GetColumnIndex address it directly.
        string[] mapped = new string[list.Columns.Count];
        for (int i = 0; i < list.Columns.Count; i++)
        {
            ManagedListColumn column = list.Columns[i];
            mapped[i] = column.DataSource switch
            {
                ManagedListColumn.DataSources.FixedValue => column.FixedValue ?? string.Empty,
                ManagedListColumn.DataSources.SourceFile =>
                    column.FileColumnIndex >= 0 && column.FileColumnIndex < fileRow.Length ? fileRow[column.FileColumnIndex] : string.Empty,
                _ => string.Empty,
            };
        }
        return mapped;
    }

    private static string GetCellValue(ManagedList list, string[] row, Guid columnId)
    {
        int index = list.GetColumnIndex(columnId);
        if (index < 0) return string.Empty;
        // Fixed-value columns always return their fixed text, whatever the row holds. This covers
        // rows that were not built through MapRow.
        if (index < list.Columns.Count && list.Columns[index].DataSource == ManagedListColumn.DataSources.FixedValue)
        {
            return list.Columns[index].FixedValue ?? string.Empty;
        }
        // A row shorter than the column index yields an empty string instead of throwing.
        return index < row.Length ? row[index] ?? string.Empty : string.Empty;
    }

    /// <summary>
    /// Parses one CSV line into fields, honoring quote characters that guard the separator.
    /// </summary>
    public static string[] ParseCsvLine(string line, string separator)
    {
        if (string.IsNullOrEmpty(line)) return Array.Empty<string>();

        List<string> fields = new();
        int i = 0;
        int length = line.Length;
        int separatorLength = separator.Length;

        // The loop test uses <= so that a trailing separator still produces a final empty field.
        // For example, a;"b;c"; with separator ; yields a, b;c and an empty string.
        while (i <= length)
        {
            if (i < length && line[i] == '"')
            {
                i++;
                StringBuilder quoted = new();
                while (i < length)
                {
                    if (line[i] == '"')
                    {
                        // Inside quotes, a doubled quote stands for one literal quote character.
                        if (i + 1 < length && line[i + 1] == '"')
                        {
                            quoted.Append('"');
                            i += 2;
                        }
                        else
                        {
                            i++;
                            break;
                        }
                    }
                    else
                    {
                        quoted.Append(line[i]);
                        i++;
                    }
                }
                fields.Add(quoted.ToString());
                if (i < length && i + separatorLength <= length && line.Substring(i, separatorLength) == separator)
                {
                    i += separatorLength;
                    continue;
                }
                // Text that follows a closing quote without a separator is read as the next field
                // on the following pass, so "ab"cd;e yields ab, cd and e. An unterminated quote
                // runs to the end of the line.
                if (i >= length) break;
                continue;
            }

            int end = line.IndexOf(separator, i, StringComparison.Ordinal);
            if (end < 0)
            {
                fields.Add(line.Substring(i));
                break;
            }
            fields.Add(line.Substring(i, end - i));
            i = end + separatorLength;
        }
        return fields.ToArray();
    }

    /// <summary>
    /// Replaces mapping names with their internally stored ids: the user writes names,
    /// names can change, ids stay stable.
    /// </summary>
    public static string ReplaceMappingNamesWithIds(string input)
    {
        if (string.IsNullOrEmpty(input)) return input ?? string.Empty;
        string output = input;

        Regex csvRegex = new("mapping:'([^']+)'");
        foreach (Match match in csvRegex.Matches(output))
        {
            string name = match.Groups[1].Value;
            // Values that already parse as a Guid are treated as ids and kept. Names are compared
            // exactly, including case.
            if (Guid.TryParse(name, out Guid _)) continue;
            CSVMapping? mapping = Options.Instance.CSVMappings.Items.FirstOrDefault(m => m.Name == name);
            // Unknown names are left as they are, and so are later resolved by neither replacement
            // pass.
            if (mapping != null) output = output.Replace(match.Value, $"mapping:'{mapping.Id}'");
        }

        Regex simpleRegex = new("mapping:'([^']+)'");
        // This pass scans the text produced by the CSV pass, so names already replaced by a CSV id
        // are skipped as Guids.
        foreach (Match match in simpleRegex.Matches(output))
        {
            string name = match.Groups[1].Value;
            if (Guid.TryParse(name, out Guid _)) continue;
            SimpleMapping? mapping = Options.Instance.SimpleMappings.Items.FirstOrDefault(m => m.Name == name);
            if (mapping != null) output = output.Replace(match.Value, $"mapping:'{mapping.Id}'");
        }

        return output;
    }

    /// <summary>
    /// Replaces mapping ids with their current display names, used when mappings are
    /// displayed to the user.
    /// </summary>
    public static string ReplaceMappingIdsWithNames(string input)
    {
        if (string.IsNullOrEmpty(input)) return input ?? string.Empty;
        string output = input;

        Regex csvRegex = new("mapping:'([^']+)'");
        foreach (Match match in csvRegex.Matches(output))
        {
            if (!Guid.TryParse(match.Groups[1].Value, out Guid id)) continue;
            CSVMapping? mapping = Options.Instance.CSVMappings.Items.FirstOrDefault(m => m.Id == id);
            // Ids without a matching mapping stay as raw ids in the displayed text.
            if (mapping != null) output = output.Replace(match.Value, $"mapping:'{mapping.Name}'");
        }

        Regex simpleRegex = new("mapping:'([^']+)'");
        foreach (Match match in simpleRegex.Matches(output))
        {
            if (!Guid.TryParse(match.Groups[1].Value, out Guid id)) continue;
            SimpleMapping? mapping = Options.Instance.SimpleMappings.Items.FirstOrDefault(m => m.Id == id);
            if (mapping != null) output = output.Replace(match.Value, $"mapping:'{mapping.Name}'");
        }

        return output;
    }

    /// <summary>Records a warning in the error log.</summary>
    private static void LogWarning(string message)
    {
        // Any failure while logging is swallowed, so a warning can never interrupt the mapping
        // evaluation.
        try { ErrorLog.Instance.Add(new ErrorLogItem(new InvalidOperationException(message), string.Empty)); }
        catch { }
    }
}
