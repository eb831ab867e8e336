namespace InvoiceRecognition;

using System.Text.RegularExpressions;
using InvoiceCore;
using PdfParserLibrary.DocumentModel;

public sealed partial class PdfInvoiceReader
{
    private void ParsePeriod()
    {
        if (rules.Period == null) return;

        string? periodText = ReadLabeledValue(rules.Period, "ABRECHNUNGSZEITRAUM");
        if (periodText == null) return;

        var match = Regex.Match(periodText, "(.*)\\s+-\\s+(.*)", RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            invoice.Infos.Add("Abrechnungszeitraum [" + periodText + "] konnte nicht geparst werden");
            return;
        }

        invoice.PeriodStartText = match.Groups[1].Value;
        invoice.PeriodEndText = match.Groups[2].Value;
        invoice.PeriodStart = PageText.ParsePeriodBoundary(invoice.PeriodStartText, endOfMonth: false);
        invoice.PeriodEnd = PageText.ParsePeriodBoundary(invoice.PeriodEndText, endOfMonth: true);

        if (!invoice.PeriodStart.HasValue || !invoice.PeriodEnd.HasValue)
            invoice.Infos.Add("Abrechnungszeitraum [" + invoice.PeriodStartText + " - " + invoice.PeriodEndText + "] konnte nicht geparst werden");
    }

    private void ExtractTable() /* loads the table cells either from an xml template or searches the page */
    {
        var lines = rules.Regions.ContainsKey("basisdaten") ? null : ExtractLineItems();
        if (lines != null && lines.Count > 0)
            invoice.TableSource = "xml template";
        else
        {
            lines = ExtractLineItems(0);
            if (lines != null && lines.Count == 0 && !rules.Regions.ContainsKey("basisdaten"))
                lines = SearchHeaderRows(lines);

            invoice.TableSource = lines == null ? "not found" : "page search";
        }

        if (lines == null)
        {
            invoice.Warnings.Add("Positionstabelle konnte nicht gefunden werden");
            return;
        }

        ExtractLines(lines);
    }

    private List<InvoiceFields>? SearchHeaderRows(List<InvoiceFields> found)
    /* some invoices print the item columns more than one row below the header; look a few rows further down */
    {
        var savedHeaderCells = invoice.TableHeaderCells.ToList();
        int savedRow = extractedCount;
        decimal? savedCenter = firstColumnNumber;

        bool hasSource = invoice.Sources.TryGetValue("basisdaten", out var savedSource);

        int infoCount = invoice.Infos.Count;
        for (int attempt = 0; attempt < 5; attempt++)
        {
            int previousRow = extractedCount;

            var next = ExtractLineItems(extractedCount + 1);
            if (next == null)
                break;

            if (next.Count > 0)
            {
                invoice.Infos.Insert(infoCount, "Positionstabelle: Zelleninhalt erst eine Tabellenzeile (" + savedRow + " → " + extractedCount + ") später gefunden");
                return next;
            }

            if (extractedCount <= previousRow)
                break;
        }

        // nothing there either - restore the situation before we looked
        invoice.TableHeaderCells.Clear();
        invoice.TableHeaderCells.AddRange(savedHeaderCells);
        extractedCount = savedRow;
        firstColumnNumber = savedCenter;
        if (hasSource)
            invoice.Sources["basisdaten"] = savedSource;
        else
            invoice.Sources.Remove("basisdaten");
        if (invoice.Infos.Count > infoCount)
            invoice.Infos.RemoveRange(infoCount, invoice.Infos.Count - infoCount);

        return found;
    }

    private static bool IsHeaderMatch(string text, string header)
    {
        string squashedHeader = PageText.Squash(header);
        if (squashedHeader.Length == 0)
            return false;

        string squashedText = PageText.Squash(text);
        if (squashedText == squashedHeader)
            return true;

        if (squashedText.Length > squashedHeader.Length && squashedText.StartsWith(squashedHeader, StringComparison.Ordinal))
        {
            if (!(char.IsLetter(squashedText[squashedHeader.Length]) && char.IsLetter(squashedHeader[squashedHeader.Length - 1])))
                return true;
        }

        foreach (string word in text.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string squashedWord = PageText.Squash(word);
            if (squashedWord == squashedHeader
                || (squashedWord.Length > squashedHeader.Length && squashedWord.StartsWith(squashedHeader, StringComparison.Ordinal) && !char.IsLetter(squashedWord[squashedHeader.Length])))
                return true;
        }
        return false;
    }

    private int? FindColumnIndex(IReadOnlyList<string> columnNames, List<string> candidates, HashSet<int>? usedIndexes)
    {
        foreach (var candidate in candidates)
        {
            for (int index = 0; index < columnNames.Count; index++)
            {
                if (usedIndexes != null && usedIndexes.Contains(index))
                    continue;

                string? columnName = columnNames[index];
                if (columnName == null)
                    continue;

                string normalizedColumn = PageText.Norm(columnName), normalizedCandidate = PageText.Norm(candidate);
                if (normalizedColumn == normalizedCandidate
                    || normalizedColumn.StartsWith(normalizedCandidate + " ", StringComparison.Ordinal)
                    || PageText.Squash(columnName) == PageText.Squash(candidate))
                {
                    usedIndexes?.Add(index);
                    return index;
                }
            }
        }
        return null;
    }

    private static Rect? GetBoundingBox(PageContent row)
        => PageText.BoxOf(row.Items
            .SelectMany(DelegateCache.Instance.GetBlockLines)
            .SelectMany(DelegateCache.Instance.GetLineTokens)
            .Select(DelegateCache.Instance.ToPdfWord));
}
