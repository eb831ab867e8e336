/*
 * Reads payment, prepaid, due and tax-treatment values from the recognized page rows into the
 * shared invoice model. Payment reading first walks a downpayment block and collects one entry per
 * amount row. It stops at the sum row and moves the search start there, so the prepaid and due
 * lookups only look below the list. Payment terms give a day count or a printed due date.
 * Configured and vocabulary tax cues are matched against rows to settle one tax category, and the
 * matched sentence becomes its reason.
 */
using System.Text.RegularExpressions;
using InvoiceCore;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
    /// <summary>
    /// gpFrom is the row index where label searches begin. It is advanced past the downpayment list
    /// before the due lookup. vatRowIndex lets a due label that shares the VAT row be rejected.
    /// </summary>
    private void ReadPaymentsAndDue(int gpFrom, int? vatRowIndex)
    {
        // Prepaid/Downpayment amounts of this document.
        var header = pageText.FindLabel(rules.PreviousPayments.HeaderLabels, 0, gpFrom, false, int.MaxValue, null);
        if (header.HasValue)
        {
            AddValueSource("prepaidLabel", header.Value.Item1, null);
            // Scans every row after the header until the first sum-label row. Without a sum row,
            // all later rows are read as possible downpayments.
            foreach (var row in pageText.Rows.Where(row => row.Index > header.Value.Item1.Index))
            {
                if (rules.PreviousPayments.SumLabels.Any(label => row.StartsWithCI(label)))
                {
                    // A configured prepaidSum region takes priority and is read further down, so
                    // the sum row here only ends the list.
                    if (!rules.Regions.ContainsKey("prepaidSum"))
                    {
                        var sum = PageText.RightmostAmount(row, 0);
                        invoice.DisplayedPrepaid = sum is null ? null : Math.Abs(sum.Value);
                        AddValueSource("prepaidSum", row, null);
                    }
                    // Later lookups start at the sum row, so amounts in the downpayment list are
                    // not taken as the due total.
                    gpFrom = row.Index;
                    break;
                }
                // Anzahlung row: first column: invoice no (not a date, just a number),
                // last column: the amount.
                if (row.Words.Count >= 3)
                {
                    // Rows with no amount or a zero amount are skipped. A rightmost amount of -500
                    // is stored as Gross 500.00, with the first word as the invoice number.
                    decimal? amount = PageText.RightmostAmount(row, 0);
                    if (amount is not null and not 0m)
                    {
                        invoice.PreviousPayments.Add(new PreviousPayment
                        {
                            InvoiceNo = row.Words[0].Text,
                            Date = PageText.ParseDate(row.Text),
                            Gross = Math.Abs(InvoiceModel.Round2(amount.Value)),
                            Origin = $"prepaid-row:page{row.Page}:row{row.Index}"
                        });
                        // Source keys are numbered by list size, so the first row becomes
                        // prepaidRow1 and the second prepaidRow2.
                        AddValueSource("prepaidRow" + invoice.PreviousPayments.Count, row, null);
                    }
                }
            }
        }

        // Either a region is configured, or no header was found but prepaid labels exist. In both
        // cases this value replaces any sum read from the list.
        if (rules.Regions.ContainsKey("prepaidSum") || (!header.HasValue && rules.Totals.Prepaid.Count > 0))
        {
            var due = FindLabelOrRegion("prepaidSum", rules.Totals.Prepaid, gpFrom, true, int.MaxValue, null);
            if (due is not null)
            {
                var prepaid = GetAmountOrRightmost(due);
                invoice.DisplayedPrepaid = prepaid is null ? null : Math.Abs(prepaid.Value);
            }
        }
        var total = FindLabelOrRegion("totalDue", rules.Totals.DueLabels, gpFrom, true, int.MaxValue, IsNotCashDiscountRow);
        // A due label on the VAT row is dropped together with its source entry, and DisplayedDue
        // stays unset.
        if (total is not null && vatRowIndex is not null && total.Row.Index == vatRowIndex.Value)
        {
            // due and VAT kept the same line
            invoice.Sources.Remove("totalDue"); total = null;
        }

        if (total is not null)
            invoice.DisplayedDue = GetAmountOrRightmostAfter(total);
    }

    /// <summary>
    /// Reads the VAT rate of a row: an explicit percentage, or on a VAT label row the
    /// second-to-last whole amount between 0 and 30.
    /// </summary>
    private decimal? ParseVatRate(VisualRow row)
    {
        // An explicit percentage in the text wins over the positional rule below.
        decimal? positional = PageText.ParsePercent(row.Text);
        if (positional is not null)
            return positional;

        if (!rules.Totals.VatLabels.Any(row.Contains))
            return null;
        var percents = row.Words.Select(AmountCells.Amount)
            .Where(a => a is not null).Select(a => a!.Value).ToList();
        // Needs at least three amounts. The second-to-last must be a whole number above 0 and at
        // most 30. For amounts 100, 19 and 119 this gives 19; with 100, 7.5 and 107.5 it gives
        // null.
        return percents.Count >= 3 && percents[^2] is > 0 and <= 30 && percents[^2] == decimal.Floor(percents[^2])
            ? percents[^2] : null;
    }

    private void ReadVatNotes()
    {
        // Without payment-term rules, the method only notes this and leaves DueDate untouched.
        if (rules.PaymentTerms is null)
        {
            invoice.Infos.Add("payment-terms-missing");
            return;
        }

        // The due date is the invoice date plus the number of days captured by the
        // pattern; otherwise a date printed in the terms is taken.
        string? paymentTermsText = ReadLabeledValue(rules.PaymentTerms, @"paymentterms");
        if (paymentTermsText is null)
        {
            invoice.Infos.Add("payment-terms-missing2");
            return;
        }
        invoice.PaymentTermsText = paymentTermsText;
        // Matches the German or the English phrasing, and the day count lands in group 1 or group
        // 2. "zahlbar ohne Abzug innerhalb 14 Tage" sets PaymentDays 14 and DueDate to the invoice
        // date plus 14. Without an invoice date, the date parsing below is tried instead.
        var m = Regex.Match(paymentTermsText, @"zahlbar\s+ohne\s+Abzug\s+innerhalb\s+(\d+)\s+Tage|due within\s+(\d+)\s+days", RegexOptions.IgnoreCase);
        if (m.Success && invoice.InvoiceDate is not null)
        {
            invoice.PaymentDays = int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
            invoice.DueDate = invoice.InvoiceDate.Value.AddDays(invoice.PaymentDays.Value);
            return;
        }
        var parsed = PageText.ParseDate(paymentTermsText);
        if (parsed is not null)
        {
            invoice.DueDate = parsed.GetValueOrDefault();
            return;
        }
        invoice.Infos.Add("payment-due:no-due-date-in-terms:" + Shorten(paymentTermsText) + "\"");
    }

    private void ExtractTaxCategory()
    {
        // Tax treatment notes, built from every printed notes.
        var notes = new List<(string Cue, string Category, string? Code, string? Reason)>();
        // The configured reason becomes an escaped pattern whose words may be separated by any
        // whitespace, so "Steuerfrei nach X" matches across line breaks. It is added before the
        // vocabulary notes, so its hit comes first.
        if (!string.IsNullOrWhiteSpace(rules.ZeroRateExemptionReason))
            notes.Add((string.Join("\\s+", rules.ZeroRateExemptionReason!.Trim().Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries).Select(Regex.Escape)), rules.ZeroRateCategory!, null, rules.ZeroRateExemptionReason!.Trim()));
        notes.AddRange(Vocabulary.TaxNotes);

        var hits = new List<(string Category, string? Code, string Reason, VisualRow Row)>();
        // Each note contributes at most one hit, taken from the first row that matches.
        foreach (var (cue, category, code, reason) in notes)
        {
            var pattern = new Regex(cue, RegexOptions.IgnoreCase);
            foreach (var row in pageText.Rows)
            {
                string text = row.Text;
                var match = pattern.Match(text);
                // A note wrapped onto the next row of the same page is matched on the joined text.
                // The next row is looked up by Index, so Index must equal the row's list position.
                if (!match.Success && pageText.Rows.Count > row.Index + 1)
                {
                    var next = pageText.Rows[row.Index + 1];
                    if (next is not null && next.Page == row.Page)
                    {
                        text = row.Text + " " + next.Text;
                        match = pattern.Match(text);
                        // A match lying wholly in the next row is skipped here, because that row
                        // will match on its own turn.
                        if (match.Success && match.Index >= row.Text.Length)
                            continue;   // the note is printed on the next row
                    }
                }
                if (match.Success)
                {
                    hits.Add((category, code, reason ?? BuildSnippet(text, match), row));
                    break;
                }
            }
        }
        // A reverse-charge hit overrides every other category.
        if (hits.Any(hit => hit.Category == DocumentTaxCategoryCodes.ReverseCharge))
            hits.RemoveAll(hit => hit.Category != DocumentTaxCategoryCodes.ReverseCharge);

        // Tax counts as read when the invoice rate is zero or any line has a positive rate.
        bool taxReadOk = invoice.TaxRate == 0m || invoice.Lines.Any(line => line.TaxRate > 0m);
        // Falls back to rate 0 only when a note was found and no VAT amount appears anywhere: no
        // displayed VAT, no VAT row tax and no line rate.
        if (!taxReadOk && hits.Count > 0 && (invoice.DisplayedVat ?? 0m) == 0m
                       && invoice.DisplayedVatRows.All(rated => rated.Tax == 0m)
                       && invoice.Lines.All(line => line.TaxRate == 0m))
        {
            invoice.Infos.Add("tax-read-fallback:" + Shorten(hits[0].Reason) + " (rate 0)");
            invoice.TaxRate = 0m;
            taxReadOk = true;
        }
        if (!taxReadOk)
        {
            if (hits.Count > 0)
                invoice.Infos.Add("tax-no-rate:" + Shorten(hits[0].Reason) + " (no rate)");
            return;
        }

        var categories = hits.Select(hit => hit.Category).Distinct().ToList();
        // Without any note, the category is Zero only if the configured zero-rate category is
        // Zero; otherwise it is Standard.
        if (categories.Count == 0)
        {
            invoice.TaxCategory = rules.ZeroRateCategory == DocumentTaxCategoryCodes.Zero
                ? DocumentTaxCategoryCodes.Zero
                : DocumentTaxCategoryCodes.Standard;
            return;
        }
        // Two or more distinct categories leave the category unset, with a warning listing each
        // hit.
        if (categories.Count > 1)
        {
            invoice.Warnings.Add("tax-category-conflict:" + string.Join(", ", hits.Select(hit => hit.Category + "=" + Shorten(hit.Reason))) + " - manual review");
            return;
        }

        var best = hits[0];
        AddValueSource("taxNote", best.Row, best.Reason);
        // A "review" category only raises a warning and sets no category.
        if (best.Category == "review")
        {
            invoice.Warnings.Add("tax-category-review:" + Shorten(best.Reason) + " - check");
            return;
        }
        invoice.TaxCategory = best.Category;
        // The Zero category carries no exemption reason or code.
        invoice.TaxExemptionReason = best.Category == DocumentTaxCategoryCodes.Zero ? null : best.Reason;
        invoice.TaxExemptionReasonCode = best.Category == DocumentTaxCategoryCodes.Zero ? null : best.Code;
        invoice.Infos.Add($"tax-treatment: rate={best.Category} from \"{Shorten(best.Reason)}\"");

        // Reverse charge EU and intra-community supply both expect a buyer VAT ID, so a missing
        // one raises a warning.
        if ((best.Category == DocumentTaxCategoryCodes.ReverseChargeEu || best.Category == DocumentTaxCategoryCodes.IntraCommunitySupply) && string.IsNullOrWhiteSpace(invoice.BuyerVatId))
            invoice.Warnings.Add((best.Category == DocumentTaxCategoryCodes.ReverseChargeEu ? "reverse-charge-no-customer-vat" : "intra-community-supply-no-customer-vat") + " - manual");
    }

    private static string BuildSnippet(string text, Match match)
    {
        // The sentence around the match, at most 200 characters.
        int start = text.LastIndexOf(". ", match.Index, StringComparison.Ordinal);
        start = start < 0 ? 0 : start + 2;
        int end = text.IndexOf(". ", match.Index + match.Length, StringComparison.Ordinal);
        // For "Total 100. Tax exempt per rule. Thanks" with the match on "exempt", the start moves
        // past "100. " and the end keeps the dot. The result is "Tax exempt per rule.".
        string snippet = end >= 0 ? text.Substring(start, end + 1 - start) : text.Substring(start);
        string trimmed = snippet.Trim();
        if (trimmed.Length > 200)
            return trimmed.Substring(0, 200).TrimEnd();
        return trimmed;
    }
}
