/*
 * Turns the text-block groups of a laid-out PDF into invoice line items. Groups are visited page
 * by page, and a group whose header cells resolve to both a line-total column and a name column is
 * taken as the table header. Its column indexes are kept and used to cut every line of that group,
 * and of later continuation groups, into fields. A later header on a new page with identical cells
 * continues the same table, while a differing header or a second header on the same page ends the
 * scan. Along the way the invoice receives info messages and value sources, and its table header
 * cells are filled once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using InvoiceCore;
using PdfParserLibrary.DocumentModel;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    /// <summary>
    /// Returns null when there is no layout or when no group ever qualifies as a header, because
    /// the list is only created once a header is found.
    /// </summary>
    private List<InvoiceFields>? ExtractLineItems()
    {
        if (layout == null)
            return null;

        // Collects the groups in page order, then in element order within each page, so later
        // steps can compare each group with the page and header of the one before.
        var found = new List<(int Page, TextBlockGroup Group)>();
        // LINQ First throws InvalidOperationException if a page in pageText has no matching layout
        // annotation, so every listed page must have one.
        foreach (var page in pageText.Pages)
            foreach (var item in layout.Annotations.First(d => d.Page == page).GetElements())
                if (item is TextBlockGroup row)
                    found.Add((page, row));

        // These locals persist across groups: the column indexes of the last accepted header,
        // whether the previous processed group continues, and its page and header cells.
        List<InvoiceFields>? list = null;
        int? posIndex = null;
        int? nameIndex = null;
        int? quantityIndex = null;
        int? unitIndex = null;
        int? unitPriceIndex = null;
        int? lineTotalIndex = null;
        int? vatIndex = null;
        int? discountIndex = null;
        int? priceUnitIndex = null;
        var isContin = false;
        var prevPage = -1;
        IReadOnlyList<string> prevCells = [];

        foreach (var (page, group) in found)
        {
            var state = new LabelLookupState();
            // Each group gets fresh label state; cell k of the joined header rows is column k
            // everywhere below.
            state.OrderedLabels = group.JoinedRows.Select(DelegateCache.Instance.NormalizeCell).ToList();
            state.PageNumbers = new HashSet<int>();
            state.PositionByLabel = new Dictionary<string, int>();
            var excludedColumns = new HashSet<int>();

            for (var k = 0; k < state.OrderedLabels.Count; k++)
            {
                // Cells that are null or have no role in the rules table are ignored entirely.
                if (state.OrderedLabels[k] is not { } cell || rules.Table.RoleOf(cell) is not { } role)
                    continue;

                // The PageNumbers set collects the column index of every recognized cell, whatever
                // its role.
                state.PageNumbers.Add(k);
                // Columns with this one role are recorded as excluded rather than mapped; for
                // other roles TryAdd keeps the first column, so a duplicate role further right is
                // not mapped.
                if (role == StringTable.Decode(-430503813))
                    excludedColumns.Add(k);
                else
                    state.PositionByLabel.TryAdd(role, k);
            }

            // All nine calls receive the same state by reference, so any change one call makes is
            // visible to the calls after it.
            var foundDiscount = ResolveIndexedValue(StringTable.Decode(-430501285), rules.Table.Discount, ref state);
            var foundPriceUnit = ResolveIndexedValue(StringTable.Decode(-430501276), rules.Table.PriceUnit, ref state);
            var foundUnit = ResolveIndexedValue(StringTable.Decode(-430503436), rules.Table.Unit, ref state);
            var foundVat = ResolveIndexedValue(StringTable.Decode(-430501265), rules.Table.VatLabels, ref state);
            var foundLineTotal = ResolveIndexedValue(StringTable.Decode(-430503460), rules.Table.LineTotal, ref state);
            var foundUnitPrice = ResolveIndexedValue(StringTable.Decode(-430503477), rules.Table.UnitPrice, ref state);
            var foundQuantity = ResolveIndexedValue(StringTable.Decode(-430503487), rules.Table.Quantity, ref state);
            var foundName = ResolveIndexedValue(StringTable.Decode(-430501255), rules.Table.Name, ref state);
            var foundPos = ResolveIndexedValue(StringTable.Decode(-430501246), rules.Table.Pos, ref state);

            // Fallback for a missing line total: a second unit-price-like column to the right of
            // the unit price becomes the line total. For example, unit price at 3 and candidate at
            // 5 gives line total 5. A candidate at or left of 3 is instead dropped from the
            // recognized set.
            if (!foundLineTotal.HasValue && foundUnitPrice.HasValue)
            {
                var candidate = FindColumnIndex(state.OrderedLabels, rules.Table.UnitPrice, state.PageNumbers);
                if (candidate > foundUnitPrice)
                    foundLineTotal = candidate;
                else if (candidate.HasValue)
                    state.PageNumbers.Remove(candidate.Value);
            }

            // A group without a recognized line total and name is only used when the previous
            // processed group was hyphenated and this one is compacted; otherwise it is skipped
            // and does not update prevPage or isContin.
            var isTableRow = foundLineTotal.HasValue && foundName.HasValue;
            if (!isTableRow && !(isContin && group.IsCompacted()))
                continue;

            // A second full header ends the table if it is on the same page as the previous
            // processed group or if its cells differ from the last header; otherwise the table
            // continues onto the new page.
            if (isTableRow && list != null && !group.IsCompacted())
            {
                if (page == prevPage)
                    break;

                if (!TextListsEqual(state.OrderedLabels, prevCells))
                    break;

                invoice.Infos.Add(StringTable.Decode(-430501236) + page + StringTable.Decode(-430501207));
            }

            if (isTableRow)
            {
                lineTotalIndex = foundLineTotal;
                nameIndex = foundName;
                posIndex = foundPos;
                quantityIndex = foundQuantity;
                unitIndex = foundUnit;
                unitPriceIndex = foundUnitPrice;
                vatIndex = foundVat;
                discountIndex = foundDiscount;
                priceUnitIndex = foundPriceUnit;

                // firstColumnNumber is taken from the unit-price header text itself.
                if (unitPriceIndex.HasValue)
                    firstColumnNumber = ExtractFirstNumber(state.OrderedLabels[unitPriceIndex.Value]);

                // Infers a unit-price column just left of the line total. For example, with name
                // at 1 and line total at 4, column 3 is used if it lies right of the name, is not
                // the discount, price-unit or an excluded column, and the group has a line there.
                // nameIndex is never null here, because a header requires a name.
                if (!unitPriceIndex.HasValue && lineTotalIndex.HasValue)
                {
                    var left = lineTotalIndex - 1;
                    if (left > nameIndex &&
                        left != discountIndex &&
                        left != priceUnitIndex &&
                        !excludedColumns.Contains(lineTotalIndex.Value - 1) &&
                        HasLineAtIndex(group, lineTotalIndex.Value - 1))
                    {
                        unitPriceIndex = lineTotalIndex - 1;
                        invoice.Infos.Add(StringTable.Decode(-430501141));
                    }
                }

                // Runs after the unit-price inference, so a just-inferred unit price at 3 can in
                // turn yield quantity at 2 under the same checks.
                if (!quantityIndex.HasValue && unitPriceIndex.HasValue)
                {
                    var left = unitPriceIndex - 1;
                    if (left > nameIndex &&
                        left != discountIndex &&
                        left != priceUnitIndex &&
                        !excludedColumns.Contains(unitPriceIndex.Value - 1) &&
                        HasLineAtIndex(group, unitPriceIndex.Value - 1))
                    {
                        quantityIndex = unitPriceIndex - 1;
                        invoice.Infos.Add(StringTable.Decode(-430500558));
                    }
                }

                if (list == null)
                    list = new List<InvoiceFields>();

                invoice.Infos.Add(
                    StringTable.Decode(-430501236) + page +
                    StringTable.Decode(-430503879) + group.Lines.Count +
                    StringTable.Decode(-430500486) + group.Pairs.Count +
                    StringTable.Decode(-430500470) +
                    string.Join(StringTable.Decode(-430500446), state.OrderedLabels.Select(DelegateCache.Instance.TextOrEmpty)) +
                    StringTable.Decode(-430500436));

                // The header source and the leading-skip source are each recorded only the first
                // time their key is absent, so later pages do not overwrite them.
                if (!invoice.Sources.ContainsKey(StringTable.Decode(-430505016)))
                    AddValueSource(StringTable.Decode(-430505016), page, new Rect?(group.Bounds2), string.Join(StringTable.Decode(-430500446), state.OrderedLabels.Select(DelegateCache.Instance.TextOrEmptyCopy)), null);

                if (group.GetLeadingSkip() > 0 && !invoice.Sources.ContainsKey(StringTable.Decode(-430501038)))
                    AddValueSource(StringTable.Decode(-430501038), page, GetBoundingBox(group.Lines[0]), string.Join(StringTable.Decode(-430500446), state.OrderedLabels.Select(DelegateCache.Instance.TextOrEmptyFallback)), null);

                if (!invoice.TableHeaderFound)
                {
                    // Maps column index to role name; TryAdd keeps the first entry in array order
                    // when two roles share a column.
                    Dictionary<int, string> dictionary = new Dictionary<int, string>();
                    foreach (var (text, columnIndex) in new (string, int?)[]
                             {
                                 (StringTable.Decode(-430501246), posIndex),
                                 (StringTable.Decode(-430501255), nameIndex),
                                 (StringTable.Decode(-430503487), quantityIndex),
                                 (StringTable.Decode(-430503436), unitIndex),
                                 (StringTable.Decode(-430503477), unitPriceIndex),
                                 (StringTable.Decode(-430501285), discountIndex),
                                 (StringTable.Decode(-430501276), priceUnitIndex),
                                 (StringTable.Decode(-430501265), vatIndex),
                                 (StringTable.Decode(-430503460), lineTotalIndex)
                             })
                    {
                        if (columnIndex is int index)
                            dictionary.TryAdd(index, text);
                    }

                    // Header cells are rebuilt only for the first accepted header; blank labels
                    // are left out, so a cell's position in TableHeaderCells need not equal its
                    // column index.
                    invoice.TableHeaderCells.Clear();
                    for (int m = 0; m < state.OrderedLabels.Count; m++)
                    {
                        var label = state.OrderedLabels[m];
                        if (label != null && label.Trim().Length > 0)
                            invoice.TableHeaderCells.Add(new TableHeaderCell(label.Trim(), excludedColumns.Contains(m) ? StringTable.Decode(-430503813) : dictionary.GetValueOrDefault(m, string.Empty), NormalizeLabel(label), rules.Table.RoleOf(label) != null));
                    }

                    invoice.TableHeaderFound = true;
                }

                // Kept so that a repeated header on a later page can be compared cell by cell.
                prevCells = state.OrderedLabels;
            }

            // Updated for every processed group, header or continuation, so the same-page check
            // and continuation check look at the latest processed group.
            prevPage = page;
            isContin = group.IsHyphenated();

            // Header groups start after their leading skip, and continuation groups start at
            // GetPageNumber.
            for (var lineIndex = isTableRow ? group.GetLeadingSkip() : group.GetPageNumber(); lineIndex < group.Lines.Count; lineIndex++)
            {
                var scan = new ScanStateHolder();
                scan.State = group.Lines[lineIndex];
                // The full line text keeps only items with content after normalization, so empty
                // items add no extra separators.
                var lineText = string.Join(
                    StringTable.Decode(-430504252),
                    scan.State.Items
                        .Select(DelegateCache.Instance.BlockTextNormalized)
                        .Where(DelegateCache.Instance.HasContent));

                var pos = NullIfEmpty(GetWordText(posIndex, ref scan));
                var name = NullIfEmpty(GetWordText(nameIndex, ref scan));
                var quantity = NullIfEmpty(GetWordText(quantityIndex, ref scan));
                var unit = NullIfEmpty(GetWordText(unitIndex, ref scan));
                var unitPrice = NullIfEmpty(GetWordText(unitPriceIndex, ref scan));
                var lineTotal = NullIfEmpty(GetWordText(lineTotalIndex, ref scan));
                var vat = NullIfEmpty(GetWordText(vatIndex, ref scan));
                // The source label holds the page and a one-based line number, so line index 0 is
                // reported as 1.
                var sourceLabel = StringTable.Decode(-430502528) + page + StringTable.Decode(-430500428) + (lineIndex + 1);

                // list is never null here: reaching this point needs either a header, which
                // creates the list, or isContin, which is only set after an earlier processed
                // group.
                list.Add(new InvoiceFields(
                    pos,
                    name,
                    quantity,
                    unit,
                    unitPrice,
                    lineTotal,
                    vat,
                    lineText,
                    sourceLabel,
                    page,
                    GetBoundingBox(scan.State),
                    NullIfEmpty(GetWordText(discountIndex, ref scan)),
                    NullIfEmpty(GetWordText(priceUnitIndex, ref scan))));
            }
        }

        // Holds the items from all pages of the one table, in page and line order.
        return list;
    }
}
