/*
 * Turns text read from a PDF invoice into line allowances, unit codes and amounts.
 * ApplyLineAllowance checks an allowance against a line's list amount and total, and either stores
 * it or adds a note to invoice.Infos. ParseUnitCode maps unit text to a ZUGFeRD QuantityCodes
 * value, and falls back to C62 with a note when nothing matches. FindLabelOrRegion finds a field
 * either from a configured page region or by a label search. The two GetAmount helpers then use
 * the match's stored amount, or read the rightmost amount from the matched row.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using InvoiceCore;
using s2industries.ZUGFeRD;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    private void ApplyLineAllowance(InvoiceLine line, string allowanceText, string lineLabel)
    {
        decimal listAmount, lineTotal, allowance;
        // Percent parsing is tried first, and amount parsing only when it fails. Text that parses
        // to nothing or to zero leaves the line unchanged.
        decimal? percent = PageText.ParsePercent(allowanceText);
        bool isPercent;
        decimal? parsed = percent.HasValue ? percent : PageText.ParseAmount(allowanceText);
        if (!parsed.HasValue || parsed.GetValueOrDefault() == 0m)
        {
            return;
        }
        // The sign is dropped, so "-10" and "10" are handled the same way.
        allowance = Math.Abs(parsed.GetValueOrDefault());
        listAmount = line.ListAmount;
        lineTotal = line.LineTotal;
        // When list amount and total are equal, no reduction shows in the numbers, so the text is
        // only noted.
        if (listAmount == lineTotal)
        {
            invoice.Infos.Add(lineLabel + StringTable.Decode(-430499673) + allowanceText + StringTable.Decode(-430499658));
        }
        else if (listAmount > 0m && lineTotal >= 0m && lineTotal <= listAmount)
        {
            isPercent = allowanceText.Contains('%');
            // Both percent roundings are tried, even for text without '%'. Example: list 200,
            // allowance 10 gives 200 - 20 = 180; a total of 180 stores allowance 20 and percent
            // 10.
            if (allowance < 100m && (InvoiceModel.Round2(listAmount - InvoiceModel.Round2(listAmount * allowance / 100m)) == lineTotal || InvoiceModel.Round2(listAmount * (100m - allowance) / 100m) == lineTotal))
            {
                // The stored allowance is the actual difference, not a recomputed one, so it
                // always matches the line's figures.
                line.LineAllowance = listAmount - lineTotal;
                line.LineAllowancePercent = allowance;
            }
            else if (!isPercent && listAmount - InvoiceModel.Round2(allowance) == lineTotal)
            {
                line.LineAllowance = InvoiceModel.Round2(allowance);
            }
            else
            {
                invoice.Infos.Add(lineLabel + StringTable.Decode(-430499673) + allowanceText + StringTable.Decode(-430498939) + listAmount.ToString(StringTable.Decode(-430499804), formatCulture) + StringTable.Decode(-430498955) + lineTotal.ToString(StringTable.Decode(-430499804), formatCulture) + StringTable.Decode(-430500301));
            }
        }
        else
        {
            // This branch covers a list amount of zero or less, a negative total, or a total above
            // the list amount.
            invoice.Infos.Add(lineLabel + StringTable.Decode(-430499673) + allowanceText + StringTable.Decode(-430498995) + listAmount.ToString(StringTable.Decode(-430499804), formatCulture) + StringTable.Decode(-430498955) + lineTotal.ToString(StringTable.Decode(-430499804), formatCulture) + StringTable.Decode(-430500301));
        }
    }

    private static decimal? ExtractFirstNumber(string? text)
    {
        if (text == null)
        {
            return null;
        }
        // Only capture group 1 becomes the result.
        Match match = Regex.Match(text, StringTable.Decode(-430498892), RegexOptions.IgnoreCase);
        if (!match.Success)
        {
            return null;
        }
        // Parsing with invariant culture means the captured text must use a dot as the decimal
        // separator.
        return decimal.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    private QuantityCodes ParseUnitCode(string? unitText)
    {
        string normalized;
        // Null, empty or whitespace-only unit text means one unit (C62).
        string trimmed = (unitText ?? string.Empty).Trim();
        if (trimmed.Length == 0)
        {
            return QuantityCodes.C62;
        }
        // Configured units take priority over the built-in names. Trailing dots are ignored on
        // both sides, so "Std." matches a key "Std". An entry whose value is not a QuantityCodes
        // name is skipped.
        foreach (KeyValuePair<string, string> unit in rules.Units)
        {
            if (string.Equals(unit.Key.TrimEnd('.'), trimmed.TrimEnd('.'), StringComparison.OrdinalIgnoreCase) && Enum.TryParse<QuantityCodes>(unit.Value, out var result))
            {
                return result;
            }
        }
        // The built-in comparisons below use the normalized text with trailing dots removed.
        normalized = PageText.Norm(trimmed).TrimEnd('.');
        switch (normalized)
        {
            case "%":
                return QuantityCodes.C62;
            case "h":
                return QuantityCodes.HUR;
            case "l":
                return QuantityCodes.LTR;
            case "m":
                return QuantityCodes.MTR;
        }
        if (normalized == StringTable.Decode(-430498843)
            || normalized == StringTable.Decode(-430498823)
            || normalized == StringTable.Decode(-430499285)
            || normalized == StringTable.Decode(-430499222)
            || normalized == StringTable.Decode(-430499208))
        {
            return QuantityCodes.HUR;
        }
        if (normalized == StringTable.Decode(-430499325)
            || normalized == StringTable.Decode(-430499315)
            || normalized == StringTable.Decode(-430499160)
            || normalized == StringTable.Decode(-430499147)
            || normalized == StringTable.Decode(-430499116))
        {
            return QuantityCodes.DAY;
        }
        if (normalized == StringTable.Decode(-430499274)
            || normalized == StringTable.Decode(-430499138)
            || normalized == StringTable.Decode(-430499105)
            || normalized == StringTable.Decode(-430498532))
        {
            return QuantityCodes.LS;
        }
        if (normalized == StringTable.Decode(-430498833)
            || normalized == StringTable.Decode(-430499305)
            || normalized == StringTable.Decode(-430499196)
            || normalized == StringTable.Decode(-430499125)
            || normalized == StringTable.Decode(-430499098)
            || normalized == StringTable.Decode(-430499087))
        {
            return QuantityCodes.H87;
        }
        if (normalized == StringTable.Decode(-430499295)
            || normalized == StringTable.Decode(-430499233)
            || normalized == StringTable.Decode(-430498515))
        {
            return QuantityCodes.C62;
        }
        if (normalized == StringTable.Decode(-430499259)
            || normalized == StringTable.Decode(-430499184))
        {
            return QuantityCodes.LTR;
        }
        if (normalized == StringTable.Decode(-430499248)
            || normalized == StringTable.Decode(-430499172))
        {
            return QuantityCodes.MON;
        }
        if (normalized == StringTable.Decode(-430499080)
            || normalized == StringTable.Decode(-430498557))
        {
            return QuantityCodes.MTK;
        }
        if (normalized == StringTable.Decode(-430498550))
        {
            return QuantityCodes.KMT;
        }
        if (normalized == StringTable.Decode(-430498539))
        {
            return QuantityCodes.KGM;
        }
        // The unmatched text is recorded in its original, untrimmed form before the fallback to
        // C62.
        invoice.Infos.Add(StringTable.Decode(-430498502) + unitText + StringTable.Decode(-430498473));
        return QuantityCodes.C62;
    }

    private static bool IsNotCashDiscountRow(VisualRow row, int rowIndex, int labelIndex)
    {
        // The signature fits the rowFilter parameter of FindLabelOrRegion.
        return !CashDiscountTerms.Mentions(row.Text);
    }

    private LabelMatch? FindLabelOrRegion(string fieldName, List<string> labels, int lowerRowIndex, bool requireAmount, int searchDepth, Func<VisualRow, int, int, bool>? rowFilter)
    {
        // scope holds the region that TryGetValue fills, so its IsInRegion method can filter
        // words.
        RegionScope scope = new RegionScope();
        decimal? amount;
        (VisualRow, int, int)? found;
        // A configured region replaces the label search for this field.
        if (rules.Regions.TryGetValue(fieldName, out scope.region))
        {
            foreach (VisualRow row in RowsInRegion(scope.region))
            {
                amount = null;
                // Words are scanned right to left, so the rightmost parseable amount inside the
                // region wins. AsEnumerable selects the LINQ Reverse, which returns a reversed
                // sequence.
                foreach (PdfWord word in row.Words.Where(scope.IsInRegion).ToList().AsEnumerable().Reverse())
                {
                    amount = PageText.ParseAmount(word.Text);
                    if (amount.HasValue)
                    {
                        break;
                    }
                }
                // Without requireAmount, the first row in the region matches even without an
                // amount, and its Amount stays null.
                if (!amount.HasValue && requireAmount)
                {
                    continue;
                }
                AddRegionValue(fieldName, scope.region, row.Text);
                // The index -1 means no label word. GetAmountOrRightmostAfter then searches from
                // index 0, the whole row.
                return new LabelMatch(row, -1, amount);
            }
            // When the region yields no row, null is returned after the note; the label search is
            // not used as a fallback.
            invoice.Infos.Add(fieldName + StringTable.Decode(-430502513) + ResolvePage(scope.region) + StringTable.Decode(-430498433));
            return null;
        }
        found = pageText.FindLabel(labels, 0, lowerRowIndex, requireAmount, searchDepth, rowFilter);
        if (!found.HasValue)
        {
            return null;
        }
        AddValueSource(fieldName, found.Value.Item1, FirstMatchingLabel(labels, found.Value));
        // Amount is null here, so callers get the amount through the GetAmount helpers.
        return new LabelMatch(found.Value.Item1, found.Value.Item3, null);
    }

    private static bool IsPatternRow(VisualRow row)
    {
        return headerPattern.IsMatch(row.Text);
    }

    private static decimal? GetAmountOrRightmostAfter(LabelMatch match)
    {
        decimal? amount = match.Amount;
        if (!amount.HasValue)
        {
            // Only words after the matched label are searched, from index Index + 1.
            return PageText.RightmostAmount(match.Row, match.Index + 1);
        }
        return amount;
    }

    private static decimal? GetAmountOrRightmost(LabelMatch match)
    {
        decimal? amount = match.Amount;
        if (!amount.HasValue)
        {
            // The whole row is searched, including words before the label.
            return PageText.RightmostAmount(match.Row, 0);
        }
        return amount;
    }
}
