/*
 * Finds the column header row of an invoice's line-item table in the extracted page text, then
 * reads the rows after it into line items until an end condition is met. Each candidate header
 * row, merged with a close row above it when needed, is scored by matching its cells to column
 * roles. The first row with both a LineTotal and a Name column is taken as the header; otherwise
 * the best partial row is kept only as a fallback for the reported header cells. Each item row's
 * word clusters are placed in columns by their centre, then amounts are assigned from the right to
 * LineTotal, UnitPrice and Quantity. Results go into the shared invoice state and into
 * extractedCount, firstColumnNumber and StartPage.
 */
using InvoiceCore;
using PdfParserLibrary.DocumentModel;
using System.Text.RegularExpressions;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    /// <summary>
    /// Returns null when no header row is found; otherwise returns a possibly empty list of items
    /// read from rows after the header. startRow is used only when the rules define no items
    /// region.
    /// </summary>
    private List<InvoiceFields>? ExtractLineItems(int startRow)
    {
        // Pairs each field role with its header keywords. A later keyword replaces the current
        // label only if its squashed length is strictly larger, so on equal length the role listed
        // earlier here wins.
        var specs = new[] {
            ("Discount", rules.Table.Discount), ("PriceUnit", rules.Table.PriceUnit), ("Unit", rules.Table.Unit),
            ("Vat", rules.Table.VatLabels), ("LineTotal", rules.Table.LineTotal), ("UnitPrice", rules.Table.UnitPrice),
            ("Quantity", rules.Table.Quantity), ("Name", rules.Table.Name), ("Pos", rules.Table.Pos) };
        VisualRow? header = null;
        // Each entry holds a role and a column's left and right edge. A span's GetX and GetY are
        // its left and right edges, as the merge with the row above shows.
        var columns = new List<(string role, double cx, double right)>();
        List<TableHeaderCell>? fallbackHeader = null;
        // Column count of the best rejected candidate; the fallback is replaced only by a strictly
        // larger count, so the earliest of equal rows is kept.
        int headerScore = 0;

        // When the rules define this region, only rows inside it are tried as header rows and
        // startRow is ignored.
        var itemsRegion = rules.Regions.GetValueOrDefault(StringTable.Decode(-430501038));

        // Math.Max turns a startRow past the last row into an empty range instead of an exception.
        var startRows = itemsRegion == null
            ? Enumerable.Range(startRow, Math.Max(0, pageText.Rows.Count - startRow))
            : RowsInRegion(itemsRegion).Select(DelegateCache.Instance.RowIndexOf);

        foreach (var r in startRows)
        {
            var candidate = new HeaderBuilder();
            var row = pageText.Rows[r];
            // A row with an amount, more than two words and at least two numeric words reads as
            // data, not a header, so it is not tried.
            var rowAmt = PageText.RightmostAmount(row, 0);
            if (rowAmt != null && row.Words.Count > 2)
                if (row.Words.Count(DelegateCache.Instance.IsNumericWord) >= 2) continue;
            candidate.cells = row.Words.Select(DelegateCache.Instance.ToColumnSpan).ToList();
            // Handles headers split over two lines: the row above is merged in when it is on the
            // same page, carries no amount and lies closer than 1.8 times the larger of the median
            // font size and 6. With a median size of 10 the limit is 18, so rows 15 apart merge.
            if (r > 0)
            {
                var prev = pageText.Rows[r - 1];
                // Median word font size; for an even count ElementAt(Count / 2) takes the upper
                // middle value.
                var gap = row.Words.Select(DelegateCache.Instance.WordFontSizeOf).Order().ElementAt(row.Words.Count / 2);
                if (prev.Page == row.Page && row.CenterY - prev.CenterY < 1.8 * Math.Max(gap, 6)
                 && PageText.RightmostAmount(prev, 0) == null)
                    foreach (var fw in prev.Words)
                    {
                        var overlap = new HorizontalOverlapFilter { word = fw };
                        var ci = candidate.cells.FindIndex(overlap.OverlapsSpan);
                        // The upper word is put first in the merged text, and the span is widened
                        // to cover both words; a word that overlaps no cell becomes a cell of its
                        // own.
                        if (ci >= 0) candidate.cells[ci] = new ColumnLabel(fw.Text + " " + candidate.cells[ci].GetText(), Math.Min(candidate.cells[ci].GetX(), fw.Box.X), Math.Max(candidate.cells[ci].GetY(), fw.Box.Right));
                        else candidate.cells.Add(new ColumnLabel(fw.Text, fw.Box.X, fw.Box.Right));
                    }
            }
            candidate.cells.Sort(DelegateCache.Instance.CompareColumnSpans);
            candidate.firstColumnText = null;
            candidate.columnBounds = new Dictionary<string, (double, double)>();
            candidate.columnNames = new Dictionary<int, string>();
            // columnKinds holds the role from RoleOf and columnLabels the role of the longest
            // matching keyword. Kinds are assigned first and take priority.
            candidate.columnKinds = new string[candidate.cells.Count];
            candidate.columnLabels = new string[candidate.cells.Count];
            for (var i = 0; i < candidate.cells.Count; i++)
            {
                candidate.columnKinds[i] = rules.Table.RoleOf(candidate.cells[i].GetText());
                var bestLen = 0;
                foreach (var (role, keys) in specs)
                    foreach (var k in keys)
                        if (IsHeaderMatch(candidate.cells[i].GetText(), k) && PageText.Squash(k).Length > bestLen)
                        {
                            candidate.columnLabels[i] = role;
                            bestLen = PageText.Squash(k).Length;
                        }
            }
            // A role found by RoleOf goes to its leftmost cell in index order. Cells of the
            // special string-table role are skipped here and handled as extra columns once the
            // header is accepted.
            for (var i = 0; i < candidate.cells.Count; i++)
            {
                var role = candidate.columnKinds[i];
                if (role == null || role == StringTable.Decode(-430503813) || candidate.columnBounds.ContainsKey(role)) continue;
                candidate.AddColumn(i, role);
            }
            // Only cells without a RoleOf role may claim a keyword label, and only for a role that
            // is still free.
            for (var i = 0; i < candidate.cells.Count; i++)
            {
                if (candidate.columnKinds[i] != null) continue;
                var lbl = candidate.columnLabels[i];
                if (lbl != null && !candidate.columnBounds.ContainsKey(lbl)) candidate.AddColumn(i, lbl);
            }
            // When no LineTotal column was found but a UnitPrice column was, the first unassigned
            // cell to the right of the UnitPrice column's right edge that also matches a UnitPrice
            // keyword becomes LineTotal. MatchesHeader reads the current cell through
            // matcher.columnIndex, so the loop counter lives on the matcher.
            if (!candidate.columnBounds.ContainsKey("LineTotal") && candidate.columnBounds.TryGetValue("UnitPrice", out var unitPriceCol))
            {
                var matcher = new ColumnMatcher { builder = candidate };
                for (matcher.columnIndex = 0; matcher.columnIndex < candidate.cells.Count; matcher.columnIndex++)
                {
                    var i = matcher.columnIndex;
                    if (candidate.columnNames.ContainsKey(i) || candidate.columnKinds[i] != null || candidate.cells[i].GetX() <= unitPriceCol.Item2) continue;
                    if (rules.Table.UnitPrice.Any(matcher.MatchesHeader))
                    {
                        candidate.columnBounds["LineTotal"] = (candidate.cells[i].GetX(), candidate.cells[i].GetY());
                        candidate.columnNames[i] = "LineTotal";
                        break;
                    }
                }
            }
            // A row is accepted as the header only if it has both a LineTotal and a Name column.
            var isHeader = candidate.columnBounds.ContainsKey("LineTotal") && candidate.columnBounds.ContainsKey("Name") && candidate.columnBounds.Count >= 2;
            if (!isHeader)
                if (candidate.columnBounds.Count >= 2 || itemsRegion != null && candidate.cells.Count > 0)
                    if (candidate.columnBounds.Count > headerScore)
                    {
                        headerScore = candidate.columnBounds.Count;
                        fallbackHeader = candidate.BuildHeaders();
                    }
            if (isHeader)
            {
                // Earlier header cells on the invoice are replaced, and TableHeaderFound records
                // that a real header was found.
                invoice.TableHeaderCells.Clear();
                invoice.TableHeaderCells.AddRange(candidate.BuildHeaders());
                invoice.TableHeaderFound = true;
                header = row;
                columns = candidate.columnBounds.Select(DelegateCache.Instance.ToColumnEntry).OrderBy(DelegateCache.Instance.ColumnEntryStartOf).ToList();
                firstColumnNumber = ExtractFirstNumber(candidate.firstColumnText);
                // Smallest right edge among the columns accepted by IsRegularColumnLabel, or
                // double.MaxValue when there are none, in which case no unlabelled cell qualifies
                // below.
                var regularEnd = columns.Where(DelegateCache.Instance.IsRegularColumnLabel).Select(DelegateCache.Instance.ColumnEntryEndOf).DefaultIfEmpty(double.MaxValue).Min();
                var lineTotalStart = candidate.columnBounds["LineTotal"].Item1;
                // Cells of the special role, and unlabelled cells lying between regularEnd and the
                // start of LineTotal, are added as extra columns so their values are not mixed
                // into neighbouring columns; each one is reported in Infos.
                for (var i = 0; i < candidate.cells.Count; i++)
                {
                    if (candidate.columnKinds[i] == StringTable.Decode(-430503813))
                    {
                        columns.Add((StringTable.Decode(-430500403), candidate.cells[i].GetX(), candidate.cells[i].GetY()));
                        invoice.Infos.Add(StringTable.Decode(-430500394) + candidate.cells[i].GetText() + StringTable.Decode(-430500359));
                    }
                    else if (!candidate.columnNames.ContainsKey(i) && candidate.columnKinds[i] == null
                             && candidate.cells[i].GetX() > regularEnd && candidate.cells[i].GetY() < lineTotalStart)
                    {
                        // An unlabelled cell qualifies only if its text matches the pattern and
                        // its normalized text, with trailing dots and colons removed, is none of
                        // the four excluded words.
                        var skip = !Regex.IsMatch(candidate.cells[i].GetText(), StringTable.Decode(-430503935));
                        if (!skip)
                        {
                            var norm = PageText.Norm(candidate.cells[i].GetText()).TrimEnd('.', ':');
                            skip = norm == StringTable.Decode(-430503802) || norm == StringTable.Decode(-430503782)
                                || norm == StringTable.Decode(-430503770) || norm == StringTable.Decode(-430503792);
                        }
                        if (!skip)
                        {
                            // The cell needs at least 6 units of clear space on both sides; a
                            // missing neighbour counts as an unlimited gap.
                            var gapLeft = i > 0 ? candidate.cells[i].GetX() - candidate.cells[i - 1].GetY() : double.MaxValue;
                            var gapRight = i + 1 < candidate.cells.Count ? candidate.cells[i + 1].GetX() - candidate.cells[i].GetY() : double.MaxValue;
                            if (gapLeft >= 6 && gapRight >= 6)
                            {
                                columns.Add((StringTable.Decode(-430500403), candidate.cells[i].GetX(), candidate.cells[i].GetY()));
                                invoice.Infos.Add(StringTable.Decode(-430500394) + candidate.cells[i].GetText() + StringTable.Decode(-430500843));
                            }
                        }
                    }
                }
                // Extra entries were appended at the end, so the list is sorted once more before
                // boundaries are built from adjacent entries.
                columns = columns.OrderBy(DelegateCache.Instance.ColumnEntryWidthOf).ToList();
                break;
            }
        }

        // Without a header, the fallback cells are published only if no earlier run found a real
        // header, since TableHeaderFound stays set on the invoice; null tells the caller there is
        // no table.
        if (header == null)
        {
            if (itemsRegion != null)
                invoice.Infos.Add(StringTable.Decode(-430500726));
            if (fallbackHeader != null && !invoice.TableHeaderFound)
            {
                invoice.TableHeaderCells.Clear();
                invoice.TableHeaderCells.AddRange(fallbackHeader);
                invoice.Infos.Add(StringTable.Decode(-430500626) + string.Join(StringTable.Decode(-430500446), fallbackHeader.Select(DelegateCache.Instance.HeaderCellLabelWithRole)) + StringTable.Decode(-430500055));
            }
            return null;
        }

        invoice.Infos.Add(StringTable.Decode(-430499996) + header.Page + StringTable.Decode(-430503879)
            + string.Join(StringTable.Decode(-430500446), columns.Select(DelegateCache.Instance.ColumnEntryNameOf))
            + StringTable.Decode(-430499966) + Shorten(header.Text) + StringTable.Decode(-430499956));
        // extractedCount receives the index of the header row.
        extractedCount = header.Index;
        if (itemsRegion != null)
            AddRegionValue(StringTable.Decode(-430501038), itemsRegion, header.Text);
        else
            AddValueSource(StringTable.Decode(-430501038), header, null);

        // n columns give n + 1 boundaries. Each inner boundary is the midpoint between the
        // previous column's right edge and the next column's left edge, so edges at 100 and 120
        // give 110; the outer bounds are infinite.
        var bounds = new double[columns.Count + 1];
        bounds[0] = double.NegativeInfinity;
        bounds[^1] = double.PositiveInfinity;
        for (var i = 1; i < columns.Count; i++)
            bounds[i] = (columns[i - 1].right + columns[i].cx) / 2;
        // -1 when no entry passes IsLineTotalEntry.
        var totalColumn = columns.FindIndex(DelegateCache.Instance.IsLineTotalEntry);

        // The table ends before the earliest row after the header that carries a gross-total
        // label, a previous-payments header or a payment-terms label; with none of these, endIndex
        // is int.MaxValue.
        var endCandidates = new int?[]
        {
            pageText.FindLabel(rules.Totals.Gross, 0, header.Index + 1, true, int.MaxValue, null)?.Item1.Index,
            pageText.FindLabel(rules.PreviousPayments.HeaderLabels, 0, header.Index + 1, false, int.MaxValue, null)?.Item1.Index,
            rules.PaymentTerms == null ? null : pageText.FindLabel(rules.PaymentTerms.Labels, 0, header.Index + 1, false, int.MaxValue, null)?.Item1.Index,
        };
        var endIndex = endCandidates.Where(DelegateCache.Instance.IsIntPresent).Select(DelegateCache.Instance.IntValueOf).DefaultIfEmpty(int.MaxValue).Min();

        var items = new List<InvoiceFields>();
        var started = false;
        var page = header.Page;
        // A new page stays unconfirmed until a repeated header row or a convincing item row
        // appears, and rows are skipped until then.
        var pageConfirmed = true;
        var lastHeader = header;
        // True only when the first column is Pos and at least one other column follows it.
        var leadingPos = columns.Count > 1 && columns[0].role == "Pos";
        // Largest word size of the last row that produced amounts; zero until such a row is read.
        double amountSize = 0;
        var groups = new FieldGroups();

        foreach (var current in pageText.Rows)
        {
            var cursor = new RowCursor { Row = current };
            if (!started)
            {
                // Rows up to and including the header row itself are skipped, matched by
                // reference.
                if (ReferenceEquals(cursor.Row, header)) started = true;
                continue;
            }
            if (cursor.Row.Index >= endIndex) break;
            // Rows whose words all match the pattern are ignored entirely.
            if (cursor.Row.Words.All(DelegateCache.Instance.WordMatchesPattern)) continue;
            if (cursor.Row.Page != page)
            {
                page = cursor.Row.Page;
                pageConfirmed = false;
            }
            // On later pages a repeated column header confirms the page and becomes the reference
            // for spotting a second header line.
            if (cursor.Row.Page != header.Page && IsLabelRow(cursor.Row, columns))
            {
                pageConfirmed = true;
                lastHeader = cursor.Row;
                continue;
            }
            // The row just after the last header, on the same page, without an amount, header-like
            // and closer than 1.8 times the larger of 6 and its largest word size, is a second
            // header line and is skipped.
            if (cursor.Row.Page == lastHeader.Page && cursor.Row.Index == lastHeader.Index + 1
                && cursor.Row.CenterY - lastHeader.CenterY < 1.8 * Math.Max(6, lastHeader.Words.Max(DelegateCache.Instance.WordSizeOf))
                && PageText.RightmostAmount(cursor.Row, 0) == null && IsColumnHeaderRow(cursor.Row))
            {
                invoice.Infos.Add(StringTable.Decode(-430499946) + cursor.Row.Index + StringTable.Decode(-430499928) + Shorten(cursor.Row.Text) + StringTable.Decode(-430499956));
                continue;
            }
            if (rules.PreviousPayments.HeaderLabels.Any(cursor.MatchesLabel)) break;
            // An end label ends the table only when HasItemsBelow finds no further items before
            // endIndex; otherwise the row is read as an item.
            var endLabel = rules.Table.EndLabels.Concat(rules.Totals.Net).Concat(rules.Totals.LineSum).Any(cursor.StartsWithOrMatchesLabel);
            if (endLabel && !HasItemsBelow(cursor.Row.Index, endIndex, bounds, totalColumn))
            {
                invoice.Infos.Add(StringTable.Decode(-430499864) + cursor.Row.Index + StringTable.Decode(-430500342) + Shorten(cursor.Row.Text)
                    + StringTable.Decode(-430500320) + endIndex + StringTable.Decode(-430500301));
                break;
            }
            // A row that leaves the column grid ends the table, unless it carries an end label.
            if (!endLabel && LeavesColumns(cursor.Row, bounds))
            {
                invoice.Infos.Add(StringTable.Decode(-430499864) + cursor.Row.Index + StringTable.Decode(-430500294) + Shorten(cursor.Row.Text) + StringTable.Decode(-430499956));
                break;
            }
            var medianHeight = cursor.Row.Words.Select(DelegateCache.Instance.WordFontHeight).Order().ElementAt(cursor.Row.Words.Count / 2);
            // Words closer than this join one cluster; a median height of 8 gives max(6, 9.6) =
            // 9.6.
            var joinGap = Math.Max(6, 1.2 * medianHeight);
            // A row whose smallest word is at least 1.2 times the size of the last amount row,
            // with no amount and no items below, is taken as the end of the table.
            if (amountSize > 0 && cursor.Row.Words.Min(DelegateCache.Instance.WordFontScale) >= 1.2 * amountSize)
            {
                if (PageText.RightmostAmount(cursor.Row, 0) == null && !HasItemsBelow(cursor.Row.Index, endIndex, bounds, totalColumn))
                {
                    invoice.Infos.Add(StringTable.Decode(-430499864) + cursor.Row.Index + StringTable.Decode(-430500272) + Shorten(cursor.Row.Text) + StringTable.Decode(-430499956));
                    break;
                }
            }

            var clusters = new List<List<PdfWord>>();
            var hasAmount = PageText.RightmostAmount(cursor.Row, 0) != null;
            foreach (var word in cursor.Row.Words)
            {
                var joins = clusters.Count > 0 && word.Box.X - clusters[^1][^1].Box.Right <= joinGap;
                // Keeps a lone position number apart from the following text even when close: this
                // applies only to the first cluster when it is a single word matching the pattern,
                // ends within 2 units of the Pos column's right edge, the next word starts past
                // that edge, and the row has an amount.
                if (joins && leadingPos && hasAmount && clusters.Count == 1 && clusters[0].Count == 1
                    && Regex.IsMatch(clusters[0][0].Text, StringTable.Decode(-430500213))
                    && clusters[0][0].Box.Right <= columns[0].right + 2 && word.Box.X > columns[0].right + 2)
                    joins = false;
                if (joins) clusters[^1].Add(word);
                else clusters.Add(new List<PdfWord> { word });
            }

            groups.AliasesByLabel = new Dictionary<string, List<string>>();
            foreach (var cluster in clusters)
            {
                // A multi-word cluster made only of amounts is split into single words so each
                // amount can land in its own column; any other cluster stays whole.
                IEnumerable<List<PdfWord>> parts = cluster.Count <= 1 || !cluster.All(DelegateCache.Instance.WordIsAmount)
                    ? new[] { cluster }
                    : cluster.Select(DelegateCache.Instance.WrapWordInList);
                foreach (var part in parts)
                {
                    // The part goes to the first column whose right boundary is not below its
                    // centre. With bounds [-inf, 110, 200, +inf], a centre of 150 gives column 1.
                    var center = (part[0].Box.X + part[^1].Box.Right) / 2;
                    var col = 0;
                    while (col < columns.Count - 1 && center > bounds[col + 1]) col++;
                    var role = columns[col].role;
                    if (!groups.AliasesByLabel.TryGetValue(role, out var values))
                        groups.AliasesByLabel[role] = values = new List<string>();
                    values.Add(string.Join(" ", part.Select(DelegateCache.Instance.WordTextOf)));
                }
            }

            // When Pos received several values and the first matches the pattern, the rest are
            // moved to the front of Name.
            if (groups.AliasesByLabel.TryGetValue("Pos", out var posValues) && posValues.Count > 1 && Regex.IsMatch(posValues[0], StringTable.Decode(-430500213)))
            {
                if (!groups.AliasesByLabel.TryGetValue("Name", out var nameValues))
                    groups.AliasesByLabel["Name"] = nameValues = new List<string>();
                nameValues.InsertRange(0, posValues.Skip(1));
                posValues.RemoveRange(1, posValues.Count - 1);
            }
            // Values of extra columns are kept only when they are neither amounts nor percents,
            // and AddValue places them again.
            if (groups.AliasesByLabel.Remove(StringTable.Decode(-430500403), out var extraValues))
                foreach (var value in extraValues.Where(DelegateCache.Instance.IsNeitherAmountNorPercent))
                    AddValue(groups.AliasesByLabel, value);
            string? vat = null;
            // The last amount or percent becomes the VAT value; the other values are placed again
            // with AddValue, and the Vat role is dropped.
            if (groups.AliasesByLabel.TryGetValue("Vat", out var vatValues))
            {
                vat = vatValues.LastOrDefault(DelegateCache.Instance.IsAmountOrPercent);
                foreach (var value in vatValues)
                    if (value != vat) AddValue(groups.AliasesByLabel, value);
                groups.AliasesByLabel.Remove("Vat");
            }
            var discount = TakeLastValue(groups.AliasesByLabel, "Discount");
            var priceUnit = TakeLastValue(groups.AliasesByLabel, "PriceUnit");

            var amounts = new List<string>();
            var units = new List<string>();
            string? inlineQuantity = null;
            // Special-labelled columns are processed in column order: amounts and percents are
            // gathered, units are collected, a "number code" value may be split, and anything else
            // is placed again. Each key is removed once processed.
            foreach (var key in columns.Select(DelegateCache.Instance.ColumnEntryNameOnly).Where(DelegateCache.Instance.IsSpecialLabel))
            {
                if (!groups.AliasesByLabel.TryGetValue(key, out var cellValues)) continue;
                foreach (var value in cellValues)
                {
                    // This value is kept as a unit only under Unit and is dropped otherwise.
                    if (value == StringTable.Decode(-430500200))
                    {
                        if (key == "Unit") units.Add(value);
                        continue;
                    }
                    var space = value.IndexOf(' ');
                    // The first two-token value in Quantity or Unit whose first token parses as an
                    // amount and whose second token IsShortCode accepts is split: the number
                    // becomes the inline quantity, and the code becomes the unit unless a unit is
                    // already known or the code is one of three excluded ones.
                    if ((key == "Quantity" || key == "Unit") && inlineQuantity == null && space > 0 && value.IndexOf(' ', space + 1) < 0
                        && PageText.ParseAmount(value.Substring(0, space)) != null && IsShortCode(value.Substring(space + 1)))
                    {
                        inlineQuantity = value.Substring(0, space);
                        var unit = value.Substring(space + 1);
                        if (units.Count == 0 && unit != StringTable.Decode(-430500192) && unit != StringTable.Decode(-430500184) && unit != StringTable.Decode(-430500176))
                            units.Add(unit);
                        continue;
                    }
                    if (PageText.ParseAmount(value) != null || PageText.ParsePercent(value) != null)
                    {
                        amounts.Add(value);
                        continue;
                    }
                    // Every value under Unit becomes a unit, and elsewhere a short code does when
                    // no unit is known yet; other values are placed again.
                    if (key == "Unit" || IsShortCode(value) && units.Count == 0)
                        units.Add(value);
                    else
                        AddValue(groups.AliasesByLabel, value);
                }
                groups.AliasesByLabel.Remove(key);
            }
            // Only the first unit is kept.
            if (units.Count > 0)
                groups.AliasesByLabel["Unit"] = new List<string> { units[0] };
            // When every column is special, trailing amount tokens in Name move to the front of
            // amounts, keeping at least one Name value.
            if (!columns.Any(DelegateCache.Instance.IsNotSpecialEntry) && groups.AliasesByLabel.TryGetValue("Name", out var names))
            {
                var trailing = new List<string>();
                while (names.Count > 1 && PageText.ParseAmount(names[^1]) != null)
                {
                    trailing.Insert(0, names[^1]);
                    names.RemoveAt(names.Count - 1);
                }
                amounts.InsertRange(0, trailing);
            }
            // When there is no total entry and fewer than three amounts, a leading amount in a
            // multi-value Name moves to the front of amounts.
            if (!columns.Any(DelegateCache.Instance.IsTotalEntry) && amounts.Count < 3 && groups.AliasesByLabel.TryGetValue("Name", out var leading) && leading.Count > 1)
            {
                if (PageText.ParseAmount(leading[0]) != null)
                {
                    amounts.Insert(0, leading[0]);
                    leading.RemoveAt(0);
                }
            }
            // Amounts are assigned from the right: [2, 4.50, 9.00] gives Quantity 2, UnitPrice
            // 4.50 and LineTotal 9.00. Amounts further left are dropped, and the inline quantity
            // is used only when fewer than three amounts exist.
            if (amounts.Count > 0)
                groups.AliasesByLabel["LineTotal"] = new List<string> { amounts[^1] };
            if (amounts.Count > 1)
                groups.AliasesByLabel["UnitPrice"] = new List<string> { amounts[^2] };
            if (amounts.Count > 2)
                groups.AliasesByLabel["Quantity"] = new List<string> { amounts[^3] };
            else if (inlineQuantity != null)
                groups.AliasesByLabel["Quantity"] = new List<string> { inlineQuantity };

            // On an unconfirmed page a row is accepted only if it has amounts and either matches
            // in Name, Pos or a skip pattern; an accepted row confirms the page, and any other row
            // is logged and skipped.
            if (!pageConfirmed)
            {
                var hasAmounts = amounts.Count > 0;
                var vatInName = groups.AliasesByLabel.TryGetValue("Name", out var nameList) && nameList.Any(DelegateCache.Instance.TextMatchesPattern);
                var percentInPos = groups.AliasesByLabel.TryGetValue("Pos", out var posList) && posList.Any(DelegateCache.Instance.LooksLikePercent);
                var skipMatch = rules.Table.SkipPatterns.Any(cursor.MatchesSkipPattern);
                if (hasAmounts && (vatInName || percentInPos || skipMatch))
                    pageConfirmed = true;
                else
                {
                    invoice.Infos.Add(StringTable.Decode(-430502528) + cursor.Row.Page + StringTable.Decode(-430500168) + cursor.Row.Index
                        + StringTable.Decode(-430500148) + Shorten(cursor.Row.Text) + StringTable.Decode(-430499956));
                    continue;
                }
            }

            // StartPage receives the index of the row most recently read as an item.
            StartPage = cursor.Row.Index;
            // Only rows with amounts update the reference size for the font-size end check.
            if (amounts.Count > 0)
                amountSize = cursor.Row.Words.Max(DelegateCache.Instance.WordMeasuredSize);
            // Empty joined values become null; vat, discount and priceUnit are passed as read, and
            // the source text is built from the page and row index.
            items.Add(new InvoiceFields(
                NullIfEmpty(GroupValue("Pos", ref groups)),
                NullIfEmpty(GroupValue("Name", ref groups)),
                NullIfEmpty(GroupValue("Quantity", ref groups)),
                NullIfEmpty(GroupValue("Unit", ref groups)),
                NullIfEmpty(GroupValue("UnitPrice", ref groups)),
                NullIfEmpty(GroupValue("LineTotal", ref groups)),
                vat,
                cursor.Row.Text,
                StringTable.Decode(-430502528) + cursor.Row.Page + StringTable.Decode(-430500168) + cursor.Row.Index,
                cursor.Row.Page,
                cursor.Row.Box,
                discount,
                priceUnit));
        }
        return items;
    }

    /// <summary>The values read into one column of a line, joined.</summary>
    private static string GroupValue(string field, ref FieldGroups groups)
        => groups.AliasesByLabel.TryGetValue(field, out var values) ? string.Join(" ", values) : string.Empty;
}
