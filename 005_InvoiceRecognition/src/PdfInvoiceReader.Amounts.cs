/*
 * Reads the printed invoice totals from the page rows into the invoice model: net, line sum,
 * document-level allowances and charges, VAT, gross, then payments and due data. The rows are
 * searched top to bottom. A searchStart row index moves down as each label is found, so later
 * labels are looked for below earlier ones. The rules object supplies the label lists and optional
 * named regions, and the regions choose which VAT lookup is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using InvoiceCore;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    /// <summary>
    /// When a totals row exists, everything else is skipped and payments are read with that row as
    /// both the start and the gross bound.
    /// </summary>
    private void ExtractAmounts()
    {
        VisualRow? totalsRow = FindTotalsRow();
        if (totalsRow != null)
        {
            ReadPaymentsAndDue(totalsRow.Index, totalsRow.Index);

            return;
        }

        // Row index from which the later labels are searched; after the net row sets it, each step
        // only raises it.
        int searchStart = 0;

        LabelMatch? net = FindLabelOrRegion(StringTable.Decode(-430505205), rules.Totals.Net, StartPage, true,
            int.MaxValue, null);

        if (net != null)
        {
            invoice.DisplayedNet = GetAmountOrRightmostAfter(net);
            searchStart = net.Row.Index;
        }

        if (rules.Totals.LineSum.Count > 0 || rules.Regions.ContainsKey("table"))
        {
            // The line sum is searched only above the net row (net index minus one), or with no
            // bound when no net was found.
            LabelMatch? lineSum = FindLabelOrRegion("table", rules.Totals.LineSum, StartPage, true,
                (net?.Row.Index ?? int.MaxValue) - 1, null);

            // A line sum on the same row as the net is the same printed amount, so it is dropped
            // along with its "table" source entry.
            if (lineSum != null && net != null &&
                lineSum.Row.Index == net.Row.Index)
            {
                invoice.Sources.Remove("table");
                lineSum = null;
            }

            if (lineSum != null)
            {
                invoice.DisplayedLineSum = GetAmountOrRightmostAfter(lineSum);

                int lineSumIndex = lineSum.Row.Index;
                int lineSumSearchBound = net?.Row.Index ?? int.MaxValue;

                // Allowances/charges between the line sum and the net total.
                foreach (VisualRow row in pageText.Rows.Where(candidate =>
                             candidate.Index > lineSumIndex && candidate.Index < lineSumSearchBound))
                {
                    // VAT rows and cash-discount rows are skipped even when they also contain an
                    // allowance or charge label.
                    if (rules.Totals.VatLabels.Any(label => row.Text.Contains(label)) ||
                        CashDiscountTerms.Mentions(row.Text)) continue;

                    // An allowance label wins over a charge label on the same row.
                    bool isAllowance = rules.Totals.Allowance.Any(label => row.Text.Contains(label));

                    bool isCharge = !isAllowance &&
                                    rules.Totals.Charge.Any(label => row.Text.Contains(label));

                    if (!isAllowance && !isCharge)
                        continue;

                    // Rows with a label but no readable amount are not recorded.
                    decimal? amount = PageText.RightmostAmount(row, 0);

                    if (amount == null)
                        continue;

                    // Checks for a leading "+" on the last word that contains a digit, so an
                    // allowance row printed as "+5,00" is stored as a charge.
                    bool signed = Regex.IsMatch(
                        row.Words.Last(word => word.Text.Any(char.IsDigit)).Text,
                        @"^\+");

                    // The amount is stored rounded and unsigned, with IsCharge carrying the
                    // direction. Reason joins the row's words with "; " and drops time-like words
                    // such as "12:30".
                    DocumentAllowanceCharge allowanceCharge = new()
                    {
                        IsCharge = isCharge || (isAllowance & signed),
                        Amount = Math.Abs(InvoiceModel.Round2(amount.Value)),
                        Reason = string.Join(
                                "; ",
                                row.Words.Select(word => word.Text)
                                    .Where(word => !Regex.IsMatch(word, @"^\d+:\d\d$"))).
                            Trim(),
                        Percent = PageText.ParsePercent(row.Text),
                        Origin = $"line p{row.Page}y{row.Index}"
                    };

                    invoice.AllowanceCharges.Add(allowanceCharge);

                    // Source keys are numbered by the list count after the add, so the second
                    // entry found becomes "charge 2" or "allowance 2".
                    AddValueSource(
                        (allowanceCharge.IsCharge ? "charge " : "allowance ") +
                        invoice.AllowanceCharges.Count, row, null);
                }
            }
        }

        // Gross is searched from the net row (or from 0), and rows that IsNotCashDiscountRow
        // rejects are passed over.
        LabelMatch? gross = FindLabelOrRegion(StringTable.Decode(-430505171), rules.Totals.Gross, searchStart,
            true, int.MaxValue, IsNotCashDiscountRow);

        // With no gross found, the VAT search below has no lower bound.
        int grossIndex = gross?.Row.Index ?? int.MaxValue;

        // The totals page comes from gross, else from net, else it is 0.
        invoice.TotalsPage = gross?.Row.Page ?? net?.Row.Page ?? 0;

        // With a header region the per-rate scan is skipped. Otherwise it keeps rows between
        // searchStart and gross that have both a VAT rate and an amount.
        List<VisualRow> vatRows = rules.Regions.ContainsKey("header")
            ? new List<VisualRow>()
            : pageText.Rows
                .Where(row => row.Index > searchStart && row.Index < grossIndex && ParseVatRate(row).HasValue)
                .Where(row => PageText.RightmostAmount(row, 0).HasValue)
                .ToList();

        if (rules.Regions.ContainsKey("header"))
        {
            LabelMatch? vat = FindLabelOrRegion("header", rules.Totals.VatLabels, searchStart, true, int.MaxValue, null);

            if (vat != null)
            {
                invoice.DisplayedVat = GetAmountOrRightmost(vat);
                decimal? rate = ParseVatRate(vat.Row);

                invoice.TaxRate = rate ?? rules.DefaultTaxRate;

                if (!rate.HasValue)
                {
                    invoice.Infos.Add(
                        $"Tax rate printed as '{Shorten(vat.Row.Text)}' could not be read, assuming {rules.DefaultTaxRate}%");
                }

                searchStart = Math.Max(searchStart, vat.Row.Index);
            }
            else
            {
                invoice.TaxRate = rules.DefaultTaxRate;

                invoice.Infos.Add(
                    $"DefaultTaxRate is {rules.DefaultTaxRate}%");
            }
        }
        else if (vatRows.Count > 0)
        {
            // Each rate row adds a (rate, amount) pair and moves searchStart below itself.
            foreach (VisualRow row in vatRows)
            {
                decimal rate = ParseVatRate(row)!.Value;
                decimal amount = PageText.RightmostAmount(row, 0)!.Value;

                invoice.DisplayedVatRows.Add((rate, amount));

                AddValueSource(
                    vatRows.Count == 1
                        ? "header"
                        : StringTable.Decode(-430498613) +
                          rate.ToString(StringTable.Decode(-430503857), CultureInfo.InvariantCulture),
                    row, null);

                searchStart = Math.Max(searchStart, row.Index);
            }

            // Rows of 7% 1.40 and 19% 3.80 give a VAT of 5.20. With two rows, TaxRate falls back
            // to the default.
            invoice.DisplayedVat = invoice.DisplayedVatRows.Sum(entry => entry.Item2);

            invoice.TaxRate = invoice.DisplayedVatRows.Count == 1
                ? invoice.DisplayedVatRows[0].Item1
                : rules.DefaultTaxRate;

            // A labelled VAT total below the last rate row and above gross replaces the summed
            // value.
            VisualRow? vatTotal = pageText.Rows.FirstOrDefault(row =>
                row.Index > searchStart && row.Index < grossIndex &&
                rules.Totals.VatLabels.Any(label => row.Text.Contains(label)) &&
                PageText.RightmostAmount(row, 0).HasValue);

            if (vatTotal != null)
            {
                invoice.DisplayedVat = PageText.RightmostAmount(vatTotal, 0);
                searchStart = Math.Max(searchStart, vatTotal.Index);
                AddValueSource("header", vatTotal, null);
            }
        }
        else
        {
            (VisualRow, int, int)? hit = pageText.FindLabel(rules.Totals.VatLabels, 0, searchStart,
                true, int.MaxValue, (row, _, _) => row.Words.Any());

            // The label hit only counts when it lies above the gross row. Without one, the default
            // rate is used and noted in Infos.
            if (hit.HasValue && hit.Value.Item1.Index < grossIndex)
            {
                VisualRow vatRow = hit.Value.Item1;

                invoice.DisplayedVat = PageText.RightmostAmount(vatRow, 0);
                AddValueSource("header", vatRow, null);

                // Here the rate is taken from any percent in the row text rather than from
                // ParseVatRate.
                decimal? rate = PageText.ParsePercent(vatRow.Text);

                if (rate.HasValue)
                {
                    invoice.TaxRate = rate.Value;
                }
                else
                {
                    invoice.TaxRate = rules.DefaultTaxRate;

                    invoice.Infos.Add(
                        $"{StringTable.Decode(-430498595)}{Shorten(vatRow.Text)}' could not be read, assuming {rules.DefaultTaxRate}%");
                }

                searchStart = Math.Max(searchStart, vatRow.Index);
            }
            else
            {
                invoice.TaxRate = rules.DefaultTaxRate;

                invoice.Infos.Add(
                    $"{StringTable.Decode(-430498566)}{rules.DefaultTaxRate}%");
            }
        }

        // Gross is read last, so it can move searchStart below any VAT row.
        if (gross != null)
        {
            invoice.DisplayedGross = GetAmountOrRightmostAfter(gross);
            searchStart = Math.Max(searchStart, gross.Row.Index);
        }

        // Payments are read from the lowest row reached, bounded by the gross row when one exists.
        ReadPaymentsAndDue(searchStart, gross?.Row.Index);
    }
}
