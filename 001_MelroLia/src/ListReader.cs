/*
 * Reads a delimited list file, whose path comes from Watcher.ExpandPath, either as raw text or
 * through CsvHelper as pairs of search value and result, using 1-based column numbers from
 * DynamicQueryList. The two single-column readers first load the raw text with GetListText. If no
 * line contains the list separator, they return those lines unchanged; otherwise they read the
 * file a second time through the CSV parser. Files are opened with FileShare.ReadWrite, so a file
 * that another process still has open for writing can be read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper.Configuration;
using CsvHelper;

namespace MelroLia;

/// <summary>
/// Beinhaltet Methodenn zum Lesen einer Liste aus einer Datei.
/// </summary>
public class ListReader
{
    /// <summary>
    /// The path is expanded again on every call, not cached.
    /// </summary>
    private static string ListPath(DynamicQueryList queryList)
    {
        return Watcher.ExpandPath(queryList.Path);
    }

    /// <summary>
    /// Liest die Inhalte einer Liste als Paare aus Suchwert und Ergebnis ein.
    /// </summary>
    public static List<(string, string)> GetListEntriesForQuery(DynamicQueryList queryList)
    {
        return InitListEntriesForQuery(queryList);
    }

    /// <summary>
    /// Liest die Suchwerte einer Liste ein. Enthält die Liste kein Trennzeichen, werden die Zeilen unverändert zurückgegeben.
    /// </summary>
    public static List<string> GetListEntriesWithSearchTermFieldOnly(DynamicQueryList queryList)
    {
        var lst = new List<string>();
        var listText = GetListText(queryList);
        if (string.IsNullOrWhiteSpace(listText))
        {
            return lst;
        }

        // Only Environment.NewLine is used as the line break here, and any header has already been
        // removed by GetListText.
        lst = listText.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToList();
        // A null or empty separator means a plain list with one value per line. With separator ";"
        // and a line "a;b", the CSV path is taken.
        var containsListSeparator =
            !string.IsNullOrEmpty(queryList.ListSeparator ?? null) && (lst.Any(context => context.Contains(queryList.ListSeparator)));
        if (!containsListSeparator)
        {
            return lst;
        }

        // Passing true skips reading the result column, so a missing result column does not raise
        // MissingCSVFieldException here.
        var list = InitListEntriesForQuery(queryList, true).Select(context => context.Item1).ToList();
        return list;
    }

    /// <summary>
    /// Liest die Ergebniswerte einer Liste ein. Enthält die Liste kein Trennzeichen, werden die Zeilen unverändert zurückgegeben.
    /// </summary>
    public static List<string> GetListEntriesWithResultFieldOnly(DynamicQueryList queryList)
    {
        var lst = new List<string>();
        var listText = GetListText(queryList);
        if (string.IsNullOrWhiteSpace(listText))
        {
            return lst;
        }

        lst = listText.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).ToList();
        var containsListSeparator =
            !string.IsNullOrEmpty(queryList.ListSeparator) && (lst.Any(context => context.Contains(queryList.ListSeparator)));
        if (!containsListSeparator)
        {
            return lst;
        }

        // Rows with a blank search value are dropped by InitListEntriesForQuery, so this list can
        // be shorter than the number of lines in the file.
        var list = InitListEntriesForQuery(queryList).Select(context => context.Item2).ToList();
        return list;
    }

    /// <summary>
    /// Gibt den Text der Datei zurück.
    /// </summary>
    public static string GetListText(DynamicQueryList queryList)
    {
        string csvOutput;

        // A blank expanded path and a missing file both lead to the same FileNotFoundException.
        if (string.IsNullOrWhiteSpace(ListPath(queryList)) || !File.Exists(ListPath(queryList)))
        {
            throw new FileNotFoundException($"Die Liste >{queryList.Name}< ist nicht versorgt. Die Datei >{ListPath(queryList)}< wurde nicht gefunden.", ListPath(queryList) ?? string.Empty);
        }

        // test, ob die Datei schon vom extern lokal erzeugt wird
        try
        {
            // ReadWrite sharing lets the read proceed while a writer holds the file. IO and access
            // errors are rethrown as IOException carrying the list name and the innermost message.
            using (var fs = new FileStream(ListPath(queryList)!, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fs, EncodingUtils.GetEncoding(queryList.EncodingType, queryList.Codepage)))
            {
                csvOutput = reader.ReadToEnd();
            }
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            throw new IOException($"Die Liste >{queryList.Name}< ist zurzeit nicht lesbar. Die Datei >{ListPath(queryList)}< wird vermutlich noch versorgt. {(ex.InnerException ?? ex).Message}", ex);
        }

        // GenerateListEntryFromTextBlock with false removes empty entries. The first non-empty
        // line is then skipped as the header, blank lines elsewhere disappear too, and the rest is
        // joined again with Environment.NewLine.
        if (queryList.HasHeader && !string.IsNullOrWhiteSpace(csvOutput))
        {
            var contextList = GenerateListEntryFromTextBlock(csvOutput, false);
            if (contextList.Any())
            {
                csvOutput = string.Join(Environment.NewLine, contextList.Skip(1).ToList());
            }
        }

        return csvOutput;
    }

    private static List<(string, string)> InitListEntriesForQuery(DynamicQueryList queryList, bool searchTermFieldOnly = false)
    {
        var queryListEntriesForQuery = new List<(string, string)>();
        if (string.IsNullOrWhiteSpace(ListPath(queryList)) || !File.Exists(ListPath(queryList)))
        {
            throw new FileNotFoundException($"Die Liste >{queryList.Name}< ist nicht versorgt. Die Datei >{ListPath(queryList)}< wurde nicht gefunden.", ListPath(queryList) ?? string.Empty);
        }

        // Delimiter and header handling come from the list definition, while parsing uses
        // AppData.OriginalCulture.
        var csvConfiguration = new CsvConfiguration(AppData.OriginalCulture)
        {
            Delimiter = queryList.ListSeparator,
            HasHeaderRecord = queryList.HasHeader,
        };

        using var fs = new FileStream(ListPath(queryList)!, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var reader = new StreamReader(fs, EncodingUtils.GetEncoding(queryList.EncodingType, queryList.Codepage));
        using var csvReader = new CsvReader(reader, csvConfiguration);
        try
        {
            // With a header, the first record is consumed as the header, so the loop starts on
            // data rows.
            if (queryList.HasHeader && csvReader.Read())
                csvReader.ReadHeader();
            while (csvReader.Read())
            {
                // Column numbers are 1-based, so SearchValueColumnIndex 2 reads field 1.
                var searchValue = csvReader.GetField(queryList.SearchValueColumnIndex - 1);
                if (string.IsNullOrWhiteSpace(searchValue))
                {
                    continue;
                }

                if (searchTermFieldOnly)
                {
                    queryListEntriesForQuery.Add((searchValue, string.Empty));
                }
                else
                {
                    queryListEntriesForQuery.Add((searchValue, csvReader.GetField(queryList.ResultColumnIndex - 1)));
                }
            }
        }
        catch (CsvHelper.MissingFieldException)
        {
            // A column number beyond the fields of a row surfaces as CsvHelper's
            // MissingFieldException and is translated here.
            throw new MissingCSVFieldException(SharedGlobalStrings.Die_Spalte_wurde_in_der_Liste_nicht_gefunden);
        }

        return queryListEntriesForQuery;
    }

    private static List<string> GenerateListEntryFromTextBlock(string text, bool removeEmptyEntries)
    {
        var list = new List<string>();
        if (!string.IsNullOrEmpty(text) && text != null)
        {
            // The configured line break is first turned into AppConstants.SpacesBetweenList, and
            // then remaining '\n' characters become '\r' before the split.
            text = text.Replace(AppConstants.LineBreak, AppConstants.SpacesBetweenList).Replace('\n', '\r');
            list.AddRange(text.Split(AppConstants.SpacesBetweenList));
        }

        if (!removeEmptyEntries)
        {
            list.RemoveAll(string.IsNullOrEmpty);
        }

        return list;
    }
}
