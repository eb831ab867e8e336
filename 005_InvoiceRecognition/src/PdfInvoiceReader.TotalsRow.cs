/*
 * Detects a totals block laid out as a row of labels followed directly by a row of amounts, and
 * records its net, VAT and gross figures on the invoice. FindTotalsRow checks each inner row that
 * qualifies as a label row and pairs it with the row after it. FindAmountForLabel picks, for each
 * label, the amount word lying horizontally under it. A candidate is accepted only when the three
 * amounts come from distinct words and add up. On success the amounts, their sources, the tax rate
 * and the totals page are written to the invoice state, and the value row is returned.
 */
using InvoiceCore;
using PdfParserLibrary;
using PdfParserLibrary.DocumentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    private VisualRow? FindTotalsRow()
    {
        // This layout is not searched when a region key is a summary keyword, or when FindLabel
        // already locates a net label or a gross label (the gross search passing the IsPostcodeRow
        // filter); null is returned in those cases.
        if (rules.Regions.Keys.Any(IsSummaryKeyword))
        {
            return null;
        }
        if (pageText.FindLabel(rules.Totals.Net, 0, StartPage).HasValue ||
            pageText.FindLabel(rules.Totals.Gross, 0, StartPage, true, int.MaxValue, IsPostcodeRow).HasValue)
        {
            return null;
        }
        foreach (VisualRow row in pageText.Rows.Where(IsInnerRow))
        {
            if (row.Words.Any(word => Regex.IsMatch(word.Text, StringTable.Decode(-429938044))) &&
                !rules.PreviousPayments.HeaderLabels.Any(label => Regex.IsMatch(row.Text, label, RegexOptions.IgnoreCase)))
            {
                // The value row is the next row by index. It must be on the same page and close
                // below: with a tallest word of 10 the centres may differ by up to 25; with a
                // tallest word of 4 the height floor of 6 gives 15.
                VisualRow nextRow = pageText.Rows[row.Index + 1];
                if (nextRow.Page == row.Page &&
                    nextRow.CenterY - row.CenterY <= 2.5 * Math.Max(6, row.Words.Max(word => word.Box.Height)))
                {
                    (decimal Amount, PdfWord Word, string Label)? net = FindAmountForLabel(row, nextRow, rules.Totals.Net);
                    (decimal Amount, PdfWord Word, string Label)? vat = FindAmountForLabel(row, nextRow, rules.Totals.VatLabels);
                    (decimal Amount, PdfWord Word, string Label)? gross = FindAmountForLabel(row, nextRow, rules.Totals.Gross.Concat(Vocabulary.ColumnGrossLabels));
                    // Requiring three different words stops one number from filling two roles. The
                    // sum check allows a cent of rounding: 100.00 + 19.00 against 119.01 passes,
                    // but against 119.02 it fails.
                    if (net.HasValue && vat.HasValue && gross.HasValue &&
                        !ReferenceEquals(net.Value.Word, vat.Value.Word) &&
                        !ReferenceEquals(vat.Value.Word, gross.Value.Word) &&
                        !ReferenceEquals(net.Value.Word, gross.Value.Word) &&
                        Math.Abs(net.Value.Amount + vat.Value.Amount - gross.Value.Amount) <= 0.01m)
                    {
                        invoice.DisplayedNet = net.Value.Amount;
                        AddValueSource(StringTable.Decode(-430505205), nextRow.Page, new[]
                        {
                            net.Value.Word
                        }, net.Value.Word.Text, net.Value.Label);
                        invoice.DisplayedVat = vat.Value.Amount;
                        AddValueSource(StringTable.Decode(-430505190), nextRow.Page, new[]
                        {
                            vat.Value.Word
                        }, vat.Value.Word.Text, vat.Value.Label);
                        invoice.DisplayedGross = gross.Value.Amount;
                        AddValueSource(StringTable.Decode(-430505171), nextRow.Page, new[]
                        {
                            gross.Value.Word
                        }, gross.Value.Word.Text, gross.Value.Label);
                        // A rate written in the value row is kept and also stored as a VAT row
                        // with the VAT amount. Without one, the default rate is used and an info
                        // note records the fallback.
                        decimal? taxRate = PageText.ParsePercent(nextRow.Text);
                        invoice.TaxRate = taxRate ?? rules.DefaultTaxRate;
                        if (taxRate.HasValue)
                        {
                            invoice.DisplayedVatRows.Add((taxRate.Value, vat.Value.Amount));
                        }
                        else
                        {
                            invoice.Infos.Add(StringTable.Decode(-430498413) + Shorten(nextRow.Text) + StringTable.Decode(-430498369) + rules.DefaultTaxRate + StringTable.Decode(-430498346));
                        }
                        invoice.TotalsPage = nextRow.Page;
                        invoice.Infos.Add($"{StringTable.Decode(-430498336)}{nextRow.Page}{StringTable.Decode(-430498805)}{row.Index}{StringTable.Decode(-430498786)}{nextRow.Index}{StringTable.Decode(-430498774)}{net.Value.Label}{StringTable.Decode(-430498748)}{vat.Value.Label}{StringTable.Decode(-430498748)}{gross.Value.Label}{StringTable.Decode(-430502837)}");
                        // The first qualifying row pair wins, and later rows are not examined.
                        return nextRow;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Labels are tried in order, and the first one that matches the label row decides the result.
    /// If no amount lies under that label, null is returned without trying the remaining labels.
    /// </summary>
    private static (decimal Amount, PdfWord Word, string Label)? FindAmountForLabel(VisualRow labelRow, VisualRow valueRow, IEnumerable<string> labels)
    {
        foreach (string label in labels)
        {
            if (PageText.TryMatchLabel(labelRow, label, out var firstIndex, out var lastIndex))
            {
                double left = labelRow.Words[firstIndex].Box.X;
                double right = labelRow.Words[lastIndex].Box.Right;
                double bestOverlap = 0.0;
                PdfWord? bestWord = null;
                foreach (PdfWord word in valueRow.Words)
                {
                    // Words with a percent sign are skipped so a rate such as a tax percentage is
                    // never taken as an amount.
                    if (word.Text.Contains('%'))
                    {
                        continue;
                    }
                    decimal? amount = PageText.ParseAmount(word.Text);
                    if (!amount.HasValue)
                    {
                        continue;
                    }
                    // Overlap is the shared horizontal extent of the label span and the word. A
                    // label spanning 100–160 and a word spanning 140–190 overlap by 20, while a
                    // word spanning 170–200 gives -10. Only a positive overlap can win, so a word
                    // entirely to one side is never chosen.
                    double overlap = Math.Min(right, word.Box.Right) - Math.Max(left, word.Box.X);
                    if (overlap > bestOverlap)
                    {
                        bestWord = word;
                        bestOverlap = overlap;
                    }
                }
                (decimal Amount, PdfWord Word, string Label)? result = (bestWord == null) ? null : new (decimal, PdfWord, string)?((PageText.ParseAmount(bestWord.Text)!.Value, bestWord, label));
                return result;
            }
        }
        return null;
    }
}
