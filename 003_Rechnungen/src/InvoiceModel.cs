/*
 * Holds the data parsed from one source invoice: header, buyer, lines, document allowances and
 * charges, printed totals and payment terms. It also recomputes the money figures from the parsed
 * lines. Callers fill the public input properties first, then call Compute. Compute derives line
 * sum, net, per-rate VAT, gross, prepaid and due into private-set properties, and compares them
 * with the printed figures. Compute can also drop printed inputs and append to Warnings and Infos,
 * which it never clears, so a second call repeats every message. Dump renders the input and
 * computed state as a text report.
 */
using System.Globalization;
using System.Text;
using s2industries.ZUGFeRD;

namespace InvoiceCore;

public sealed class InvoiceModel
{
    /// <summary>
    /// Used for every amount in messages and in Dump, so "N2" always prints a dot decimal and comma
    /// grouping, e.g. 1234.5 becomes "1,234.50", whatever the machine's culture.
    /// </summary>
    private static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;

    public string SourceFile { get; set; } = string.Empty;
    public string TableSource { get; set; } = string.Empty;     // where the data table was found, e.g. "page 1, text (Patagames)"
    public int TotalsPage { get; set; }                          // 1-based page with the NET/gross totals block; 0 if unknown

    public string InvoiceNo { get; set; } = string.Empty;
    public DateTime? InvoiceDate { get; set; }
    public string TitleText { get; set; } = string.Empty;

    public InvoiceType Type { get; set; } = InvoiceType.Invoice;

    public List<string> BuyerLines { get; } = new();             // raw lines from the top-left address block
    public string BuyerName { get; set; } = string.Empty;
    public string BuyerStreet { get; set; } = string.Empty;
    public string? BuyerStreet2 { get; set; }
    public string BuyerPostcode { get; set; } = string.Empty;
    public string BuyerCity { get; set; } = string.Empty;
    public string BuyerCountryCode { get; set; } = string.Empty;
    public string? BuyerContactName { get; set; }

    public string? OrderText { get; set; }
    public string? OrderNo { get; set; }
    public DateTime? OrderDate { get; set; }
    public string? ContractText { get; set; }
    public string? ProjectText { get; set; }
    public string? PropertyText { get; set; }

    public string? LeitwegId { get; set; }
    public string? BuyerEmail { get; set; }
    public string? BuyerCustomerNo { get; set; }
    public string? BuyerVatId { get; set; }
    public DateTime? DeliveryDate { get; set; }

    public string? PeriodStartText { get; set; }
    public string? PeriodEndText { get; set; }
    public DateTime? PeriodStart { get; set; }
    public DateTime? PeriodEnd { get; set; }

    public List<InvoiceLine> Lines { get; } = new();
    public List<TableHeaderCell> TableHeaderCells { get; } = new();  // header cells of the line table (salvage if a line is short)
    public bool TableHeaderFound { get; set; }                       // header row seen on the first page

    public List<DocumentAllowanceCharge> AllowanceCharges { get; } = new();

    /// <summary>
    /// Fallback rate for lines without their own rate (see RateOf). It is also the VAT key used
    /// when there are no lines, and the rate that document allowances and charges are booked at
    /// when lines carry several rates.
    /// </summary>
    public decimal TaxRate { get; set; } = 19m;
    public string TaxCategory { get; set; } = InvoiceConstants.TaxCategoryStandard;
    public string? TaxExemptionReason { get; set; }
    public string? TaxExemptionReasonCode { get; set; }

    public decimal? DisplayedLineSum { get; set; }
    public decimal? DisplayedNet { get; set; }
    public decimal? DisplayedVat { get; set; }
    /// <summary>
    /// Printed per-rate VAT rows in reading order. A rate that appears twice makes the
    /// gross-rounding heuristic give up.
    /// </summary>
    public List<(decimal Rate, decimal Tax)> DisplayedVatRows { get; } = new();

    public decimal? DisplayedGross { get; set; }
    public decimal? DisplayedPrepaid { get; set; }
    public decimal? DisplayedDue { get; set; }
    public List<PreviousPayment> PreviousPayments { get; } = new();

    public List<string> Notes { get; } = new();
    public string? PaymentTermsText { get; set; }
    public int? PaymentDays { get; set; }
    public DateTime? DueDate { get; set; }            // explicit "or by ..." date
    public List<CashDiscount> CashDiscounts { get; } = new();

    /// <summary>
    /// Only read by Dump, which lists each key with its location, optional box and a shortened
    /// text.
    /// </summary>
    public Dictionary<string, ValueSource> Sources { get; } = new();
    /// <summary>
    /// Compute appends to both lists. Warnings are for mismatches or missing data, Infos for
    /// deviations that were explained and accepted.
    /// </summary>
    public List<string> Warnings { get; } = new();
    public List<string> Infos { get; } = new();

    // Accept a 1-cent deviation per rate in the VAT when the printed net, VAT and gross add up
    // ("VAT as per Gross" rounding: the gross has been re-rounded, which can shift the per-rate VAT by 1c).
    // Anything larger still stays a warning.
    public bool AcceptVatFromGrossRounding { get; set; }
    /// <summary>
    /// This and the following computed figures have private setters, so only Compute changes them.
    /// Until Compute runs they read as false or zero.
    /// </summary>
    public bool VatFromGrossRoundingDetected { get; private set; }
    private void SetVatFromGrossRoundingDetected(bool value) => VatFromGrossRoundingDetected = value;

    public decimal LineSum { get; private set; }
    private void SetLineSum(decimal value) => LineSum = value;

    public decimal AllowanceTotal { get; private set; }
    private void SetAllowanceTotal(decimal value) => AllowanceTotal = value;

    public decimal ChargeTotal { get; private set; }
    private void SetChargeTotal(decimal value) => ChargeTotal = value;

    public decimal Net { get; private set; }
    private void SetNet(decimal value) => Net = value;

    public decimal Vat { get; private set; }
    private void SetVat(decimal value) => Vat = value;

    public decimal Gross { get; private set; }
    private void SetGross(decimal value) => Gross = value;

    public decimal Prepaid { get; private set; }
    private void SetPrepaid(decimal value) => Prepaid = value;

    public decimal Due { get; private set; }
    private void SetDue(decimal value) => Due = value;

    /// <summary>
    /// Keyed and sorted by rate, each holding (net, tax). Compute clears and rebuilds it, so the
    /// tax parts are only valid after that call.
    /// </summary>
    public SortedDictionary<decimal, (decimal net, decimal tax)> VatByRate { get; } = new();

    /// <summary>
    /// Rounds half away from zero rather than to even, so 2.345 becomes 2.35 and -2.345 becomes
    /// -2.35. The default decimal rounding would give 2.34.
    /// </summary>
    public static decimal Round2(decimal value) => Math.Round(value, 2, MidpointRounding.AwayFromZero);

    public decimal RateOf(InvoiceLine l) => l.TaxRate ?? TaxRate;

    /// <summary>
    /// The order of steps matters. The net must exist before VAT is split by rate, and the rounding
    /// heuristic needs the per-rate VAT before the printed-versus-computed checks run.
    /// </summary>
    public void Compute()
    {
        // Left unrounded: it is the exact sum of the parsed line totals and is compared against
        // the rounded printed value.
        SetLineSum(Lines.Sum(l => l.LineTotal));

        // A disagreeing printed line sum discards both that printed value and all document
        // allowances and charges, so net then equals the plain line sum. The message counts the
        // allowances before they are cleared.
        if (DisplayedLineSum is not null && Round2(DisplayedLineSum.Value) != LineSum)
        {
            Infos.Add($"Sum of printed line totals {DisplayedLineSum.Value.ToString("N2", InvariantCulture)} differs from recomputed {LineSum.ToString("N2", InvariantCulture)} - likely rounding while reading the PDF{(AllowanceCharges.Count > 0 ? $" (adjusted by {AllowanceCharges.Count} document allowance/charge)" : "")}.");
            DisplayedLineSum = null;
            AllowanceCharges.Clear();
        }

        SetAllowanceTotal(Round2(AllowanceCharges.Where(a => !a.IsCharge).Sum(a => a.Amount)));
        SetChargeTotal(Round2(AllowanceCharges.Where(a => a.IsCharge).Sum(a => a.Amount)));
        SetNet(LineSum - AllowanceTotal + ChargeTotal);

        VatByRate.Clear();
        // Groups by effective rate, so lines without their own rate fall under TaxRate. The tax
        // part stays zero until the rounding loop below.
        foreach (var group in Lines.GroupBy(RateOf))
        {
            VatByRate[group.Key] = (group.Sum(l => l.LineTotal), 0m);
        }
        // Guarantees at least one VAT row even with no lines, so the allowance booking and the
        // zero-rate check below always find a key.
        if (VatByRate.Count == 0)
        {
            VatByRate[TaxRate] = (0m, 0m);
        }

        if (AllowanceTotal != 0 || ChargeTotal != 0)
        {
            // With a single rate the allowances go to that rate; with several they go to TaxRate.
            var doc = VatByRate.Count == 1 ? VatByRate.Keys.First() : TaxRate;
            if (VatByRate.Count > 1 && !Lines.Any(l => RateOf(l) == doc))
            {
                Warnings.Add("No lines at the standard rate - document allowances/charges assumed at the standard rate.");
            }
            // If no line carries that rate, the row starts from zero net. An allowance then
            // creates a row with negative net, e.g. a 5.00 allowance alone gives net -5.00.
            var net = VatByRate.TryGetValue(doc, out var current) ? current : (net: 0m, tax: 0m);
            VatByRate[doc] = (net.net - AllowanceTotal + ChargeTotal, 0m);
        }

        // The keys are copied first because the loop writes entries while iterating.
        foreach (var rate in VatByRate.Keys.ToList())
        {
            var (net, _) = VatByRate[rate];
            // Tax is rounded per rate, and Vat is the sum of the rounded figures. Example: net
            // 97.50 at 19% is 18.525, which becomes 18.53.
            VatByRate[rate] = (net, Round2(net * rate / 100m));
        }

        SetVat(VatByRate.Values.Sum(v => v.tax));
        SetGross(Net + Vat);
        // Due is gross minus the rounded sum of previous payments' gross amounts.
        SetPrepaid(Round2(PreviousPayments.Sum(p => p.Gross)));
        SetDue(Gross - Prepaid);

        // "VAT as per Gross" rounding: re-rounding the gross can shift the per-rate VAT by 1c.
        var adjusted = DetectGrossRoundedVatRows();
        // Recorded even when the adjustment is not accepted, so the checks below can skip the VAT
        // and gross comparisons and report the deviation once.
        SetVatFromGrossRoundingDetected(adjusted.Count > 0);
        if (VatFromGrossRoundingDetected && AcceptVatFromGrossRounding)
        {
            foreach (var (rate, tax) in adjusted)
            {
                var (net, oldTax) = VatByRate[rate];
                // The returned map also holds rates that did not deviate. Those are written back
                // unchanged, without a message.
                if (tax != oldTax)
                {
                    Infos.Add($"VAT as per Gross rounding: tax at {rate.ToString("0.##", InvariantCulture)}% adjusted to {tax.ToString("N2", InvariantCulture)} from {oldTax.ToString("N2", InvariantCulture)}.");
                }
                VatByRate[rate] = (net, tax);
            }
            // Net stays as computed. Only VAT, gross and due take the adopted per-rate figures.
            SetVat(VatByRate.Values.Sum(v => v.tax));
            SetGross(Net + Vat);
            SetDue(Gross - Prepaid);
        }

        if (string.IsNullOrWhiteSpace(InvoiceNo))
        {
            Warnings.Add("Invoice number not found.");
        }
        else if (!InvoiceNo.Any(char.IsDigit))
        {
            Warnings.Add($"Invoice number '{InvoiceNo}' contains no digits (ZUGFeRD requires at least one numeric character).");
        }

        if (InvoiceDate is null) { Warnings.Add("Invoice date not found."); }
        if (string.IsNullOrWhiteSpace(BuyerName)) { Warnings.Add("Buyer name not found."); }
        if (string.IsNullOrWhiteSpace(BuyerCity) || string.IsNullOrWhiteSpace(BuyerPostcode)) { Warnings.Add("Buyer city/postcode not found."); }
        if (Lines.Count == 0) { Warnings.Add("No data lines parsed."); }
        // Triggers for any zero-rate group, including a lone fallback row at rate 0, unless the
        // category is exempt or a reason was given.
        if (VatByRate.ContainsKey(0) && TaxCategory != InvoiceConstants.TaxCategoryExempt && string.IsNullOrWhiteSpace(TaxExemptionReason))
        {
            Warnings.Add("Zero-rated VAT group without an exemption reason - ZUGFeRD will require one.");
        }

        // Lines whose unit price was taken from the source: the printed quantity is kept when it
        // matches the line total within half a unit of the unit price's last decimal place per unit.
        foreach (var l in Lines.Where(l => l.UnitPriceFromSource))
        {
            // When the listed amount less any line allowance already equals the line total, the
            // printed quantity is consistent and nothing is reported.
            var expected = l.ListAmount - (l.LineAllowance ?? 0m);
            if (expected == l.LineTotal)
            {
                continue;
            }
            // A missing, zero or negative price basis counts as 1, which also avoids dividing by
            // zero.
            var basis = l.PriceBasisQuantity is > 0m ? l.PriceBasisQuantity.Value : 1m;
            // Bits 16 to 23 of the fourth GetBits element hold the decimal's scale. A price stored
            // as 0.123 has scale 3, one stored as 1.50 has scale 2, and the result is never below
            // 2.
            var decimals = Math.Max(2, decimal.GetBits(l.UnitPrice)[3] >> 16 & 0xFF);
            var halfUnit = 0.5m / (decimal)Math.Pow(10d, decimals);
            var quantityAdjusted = l.Quantity * l.UnitPrice / basis;
            // Tolerance is half a unit of the price's last place per priced unit, plus half a
            // cent. Example: 1000 x 0.123, basis 1: halfUnit 0.0005, tolerance 0.505. Against a
            // line total of 123.40 the gap is 0.40, so the quantity is kept with an info.
            if (Math.Abs(quantityAdjusted - (l.LineAllowance ?? 0m) - l.LineTotal) <= Math.Abs(l.Quantity) / basis * halfUnit + 0.005m)
            {
                Infos.Add($"Line {l.Pos}: printed quantity {expected.ToString("N2", InvariantCulture)} with a rounded unit price totals {l.LineTotal.ToString("N2", InvariantCulture)} - printed quantity used.");
                continue;
            }
            // Builds the printed calculation for the warning, e.g. "3.00 x 1.25 EUR / 100 - 0.50
            // EUR". The basis and allowance parts appear only when present.
            var printed = string.Concat(
                l.Quantity.ToString("N2", InvariantCulture), " x ",
                l.UnitPrice.ToString("N2", InvariantCulture), " EUR",
                l.PriceBasisQuantity is decimal b && b != 1m ? " / " + b.ToString("0.##", InvariantCulture) : string.Empty,
                l.LineAllowance is decimal a ? " - " + a.ToString("N2", InvariantCulture) + " EUR" : string.Empty);
            Warnings.Add($"Line {l.Pos}: printed quantity {expected.ToString("N2", InvariantCulture)} ({printed}) discarded - mapped as 1 x {l.LineTotal.ToString("N2", InvariantCulture)}.");
        }

        // Silent if the printed line sum was dropped above, since it is optional. A missing
        // printed net is always warned about.
        Check("Displayed line sum", DisplayedLineSum, LineSum, required: false);
        Check("Displayed net", DisplayedNet, Net, required: true);

        // False only when a 1-cent deviation was found but not accepted. In that case the per-rate
        // VAT, gross and due checks are skipped, and the single deviation warning below stands in
        // for them.
        bool consistent = !VatFromGrossRoundingDetected || AcceptVatFromGrossRounding;
        if (VatFromGrossRoundingDetected && !AcceptVatFromGrossRounding)
        {
            // Lists only the rates whose printed tax differs from the recomputed one.
            var offenders = string.Join(", ", adjusted.Where(a => VatByRate[a.Key].tax != a.Value)
                .Select(a => $"{a.Key.ToString("0.##", InvariantCulture)}%: totals line shows {a.Value.ToString("N2", InvariantCulture)}, recomputed {VatByRate[a.Key].tax.ToString("N2", InvariantCulture)} EUR"));
            Warnings.Add($"VAT as per Gross rounding deviation: {offenders} (recomputed from lines; re-run with -AcceptVatFromGrossRounding to accept).");
        }
        else
        {
            if (DisplayedVatRows.Count > 0)
            {
                foreach (var (rate, tax) in DisplayedVatRows)
                {
                    // A printed rate with no computed group cannot be compared and gets its own
                    // warning instead.
                    if (VatByRate.TryGetValue(rate, out var computed))
                    {
                        Check($"VAT rate {rate.ToString("0.##", InvariantCulture)}%", tax, computed.tax, required: true);
                    }
                    else
                    {
                        Warnings.Add($"Displayed VAT row at rate {rate.ToString("0.##", InvariantCulture)}% has no matching tax rate.");
                    }
                }
                // Prefers the printed VAT total. Without one, it falls back to the sum of the
                // printed rows, so the total check still runs.
                Check("Displayed VAT total", DisplayedVat ?? DisplayedVatRows.Sum(r => r.Tax), Vat, required: true);
            }
            else
            {
                Check("Displayed VAT", DisplayedVat, Vat, required: true);
            }

            Check("Displayed gross", DisplayedGross, Gross, required: true);
        }

        // A missing printed prepaid amount is only reported when previous payments were parsed.
        Check("Displayed prepaid", DisplayedPrepaid, Prepaid, required: PreviousPayments.Count > 0);

        if (consistent)
        {
            Check("Displayed due", DisplayedDue, Due, required: false);
        }
    }

    /// <summary>
    /// Returns the printed per-rate VAT, rounded, when it can explain a 1-cent rounding shift;
    /// otherwise an empty map. Example: net 100.00 at 19% computes 19.00. Printed VAT 19.01 and
    /// gross 119.01 add up with the net and differ by one cent, so the result is {19: 19.01}.
    /// </summary>
    private Dictionary<decimal, decimal> DetectGrossRoundedVatRows()
    {
        var result = new Dictionary<decimal, decimal>();
        // Only applies when the printed net matches the computed net exactly and a printed gross
        // exists.
        if (DisplayedNet is null || DisplayedGross is null || Round2(DisplayedNet.Value) != Net)
        {
            return result;
        }

        var adjusted = new Dictionary<decimal, decimal>();
        if (DisplayedVatRows.Count > 0)
        {
            foreach (var (rate, tax) in DisplayedVatRows)
            {
                // Any printed row the heuristic cannot map to exactly one computed rate rejects
                // the whole attempt.
                if (!VatByRate.ContainsKey(rate) || adjusted.ContainsKey(rate))
                {
                    return result;      // unknown rate or duplicate - give up on this heuristic
                }
                adjusted[rate] = Round2(tax);
            }
            if (adjusted.Count != VatByRate.Count)
            {
                return result;          // every computed rate needs an adjusted figure
            }
            // A printed VAT total must agree with the sum of the printed rows.
            if (DisplayedVat is not null && Round2(DisplayedVat.Value) != adjusted.Values.Sum())
            {
                return result;
            }
        }
        else if (VatByRate.Count == 1 && DisplayedVat is not null)
        {
            // Without printed rows, a single-rate invoice can use the printed VAT total as its one
            // row.
            adjusted[VatByRate.Keys.First()] = Round2(DisplayedVat.Value);
        }
        else
        {
            return result;
        }

        // The printed figures must be internally consistent, with net plus VAT equal to gross to
        // the cent.
        if (Round2(DisplayedNet.Value) + adjusted.Values.Sum() != Round2(DisplayedGross.Value))
        {
            return result;
        }

        // Each deviating rate may differ by exactly 1 cent; a zero rate may not deviate at all.
        bool deviated = false;
        foreach (var (rate, tax) in adjusted)
        {
            var delta = tax - VatByRate[rate].tax;
            if (delta == 0m)
            {
                continue;
            }
            if (rate == 0m || Math.Abs(delta) != 0.01m)
            {
                return result;
            }
            deviated = true;
        }
        // Returns nothing if every printed row equals the computed tax, since there is then no
        // shift to adopt.
        return deviated ? adjusted : result;
    }

    /// <summary>
    /// Only the printed value is rounded; the computed value is compared as it stands. Example:
    /// printed 118.995 rounds to 119.00 and matches a computed 119.00. The reported difference is
    /// computed minus the unrounded printed value.
    /// </summary>
    private void Check(string name, decimal? displayed, decimal computed, bool required)
    {
        if (displayed is null)
        {
            if (required)
            {
                Warnings.Add(name + " not found in the source invoice.");
            }
            return;
        }

        if (Round2(displayed.Value) != computed)
        {
            Warnings.Add($"{name}: printed {displayed.Value.ToString("N2", InvariantCulture)}, recomputed {computed.ToString("N2", InvariantCulture)} (difference {(computed - displayed.Value).ToString("N2", InvariantCulture)}).");
        }
    }

    /// <summary>
    /// Computed figures show as zero if Compute has not run. Missing text values appear as "-" and
    /// dates as yyyy-MM-dd.
    /// </summary>
    public string Dump()
    {
        var b = new StringBuilder();
        b.AppendLine($"Source: {SourceFile} - data source: {TableSource}");
        b.AppendLine($"Invoice No: {InvoiceNo}");
        b.AppendLine($"Invoice Date: {Date(InvoiceDate)}");
        b.AppendLine($"Type: {InvoiceTypeCodes.Code(Type)} {Type} - title: {TitleText}");
        b.AppendLine($"Buyer: {BuyerName}  {BuyerStreet}{(BuyerStreet2 is null ? string.Empty : "  " + BuyerStreet2)}  {BuyerPostcode} {BuyerCity}  {BuyerCountryCode}  contact: {string.Join(" / ", BuyerLines)}");
        b.AppendLine($"Order: {OrderNo ?? "-"}{(OrderDate is null ? string.Empty : " vom " + OrderDate.Value.ToString("yyyy-MM-dd"))}  {OrderText ?? "-"}");
        b.AppendLine($"Contract: {ContractText ?? "-"}  Project: {ProjectText ?? "-"}  Property: {PropertyText ?? "-"}");
        b.AppendLine($"LeitwegId: {LeitwegId ?? "-"}  Email: {BuyerEmail ?? "-"}  CustomerNo: {BuyerCustomerNo ?? "-"}  VatId: {BuyerVatId ?? "-"}  DeliveryDate: {Date(DeliveryDate)}");
        b.AppendLine($"Period: {PeriodStartText ?? "-"} - {PeriodEndText ?? "-"}  parsed {Date(PeriodStart)} - {Date(PeriodEnd)}");
        b.AppendLine($"Tax: {TaxRate.ToString("0.##", InvariantCulture)}% category {TaxCategory}{(TaxExemptionReason is null ? string.Empty : " reason: " + TaxExemptionReason)}{(TaxExemptionReasonCode is null ? string.Empty : " (" + TaxExemptionReasonCode + ")")} - rates in document: {string.Join(", ", VatByRate.Select(v => $"{v.Key.ToString("0.##", InvariantCulture)}%: {v.Value.net.ToString("N2", InvariantCulture)} / {v.Value.tax.ToString("N2", InvariantCulture)}"))}");
        b.AppendLine("Lines:");
        foreach (var l in Lines)
        {
            b.AppendLine($"  {l.Pos} {l.Name}{(l.Description is null ? string.Empty : " / " + l.Description)}  {l.Quantity.ToString("N3", InvariantCulture)} {l.UnitText} ({l.Unit})  @ {l.UnitPrice.ToString("N2", InvariantCulture)}  net {l.LineTotal.ToString("N2", InvariantCulture)}  {l.TaxRate?.ToString("0.##", InvariantCulture) ?? "-"}%  {l.Origin}");
        }
        // A second pass adds price-basis and allowance details, only for lines that have them.
        foreach (var l in Lines.Where(l => l.PriceBasisQuantity is not null || l.LineAllowance is not null))
        {
            b.AppendLine($"  {l.Pos}){(l.PriceBasisQuantity is decimal basis ? " per " + basis.ToString("0.##", InvariantCulture) : string.Empty)}{(l.LineAllowance is decimal allowance ? " - allowance " + allowance.ToString("N2", InvariantCulture) + (l.LineAllowancePercent is decimal percent ? " at " + percent.ToString("0.##", InvariantCulture) + "%" : string.Empty) : string.Empty)}");
        }
        foreach (var a in AllowanceCharges)
        {
            // Charges are labelled ZUSCHLAG and allowances RABATT.
            b.AppendLine($"  {(a.IsCharge ? "ZUSCHLAG" : "RABATT")}: {a.Reason}  {a.Amount.ToString("N2", InvariantCulture)}{(a.Percent is null ? string.Empty : "  " + a.Percent.Value.ToString("0.##", InvariantCulture) + "%")}  {a.Origin}");
        }
        b.AppendLine($"Computed: lines {LineSum.ToString("N2", InvariantCulture)} - allowances {AllowanceTotal.ToString("N2", InvariantCulture)} + charges {ChargeTotal.ToString("N2", InvariantCulture)}; net {Net.ToString("N2", InvariantCulture)}; vat {Vat.ToString("N2", InvariantCulture)}; gross {Gross.ToString("N2", InvariantCulture)}; prepaid {Prepaid.ToString("N2", InvariantCulture)}; due {Due.ToString("N2", InvariantCulture)}");
        b.AppendLine($"Printed:  lines {Money(DisplayedLineSum)}; net {Money(DisplayedNet)}; vat {Money(DisplayedVat)}{(DisplayedVatRows.Count > 0 ? " (" + string.Join(", ", DisplayedVatRows.Select(r => r.Rate.ToString("0.##", InvariantCulture) + "% -> " + r.Tax.ToString("N2", InvariantCulture))) + ")" : string.Empty)}; gross {Money(DisplayedGross)}; prepaid {Money(DisplayedPrepaid)}; due {Money(DisplayedDue)}");
        b.AppendLine($"Previous payments: {PreviousPayments.Count}");
        foreach (var p in PreviousPayments)
        {
            b.AppendLine($"  {p.InvoiceNo} vom {Date(p.Date)}  {p.Gross.ToString("N2", InvariantCulture)} ({p.Origin})");
        }
        b.AppendLine($"Payment: terms {PaymentTermsText ?? "-"}  days {PaymentDays?.ToString() ?? "-"}  due {Date(DueDate)}");
        foreach (var c in CashDiscounts)
        {
            b.AppendLine($"  discount {c.Percent.ToString("0.##", InvariantCulture)}% within {c.Days} days: \"{c.Text}\"");
        }
        foreach (var n in Notes)
        {
            b.AppendLine($"Note: {n}");
        }
        foreach (var w in Warnings)
        {
            b.AppendLine($"Warning: {w}");
        }
        foreach (var i in Infos)
        {
            b.AppendLine($"Info: {i}");
        }
        if (Sources.Count > 0)
        {
            b.AppendLine("Value sources:");
            foreach (var s in Sources)
            {
                // The box coordinates are shown only when the source has one. Texts longer than 60
                // characters are cut to 59 followed by an ellipsis.
                b.AppendLine($"  {s.Key}: {s.Value.Location}{(s.Value.HasBox ? $" @ ({s.Value.X:0.#},{s.Value.Y:0.#} {s.Value.Width:0.#}x{s.Value.Height:0.#})" : string.Empty)} \"{(s.Value.Text.Length <= 60 ? s.Value.Text : s.Value.Text[..59] + "…")}\"");
            }
        }
        return b.ToString();
    }

    /// <summary>
    /// Prints "-" for a missing printed amount, so absent values stay distinct from a printed zero.
    /// </summary>
    private static string Money(decimal? value) => value is null ? "-" : value.Value.ToString("N2", InvariantCulture);
    private static string Date(DateTime? value) => value is null ? "-" : value.Value.ToString("yyyy-MM-dd");
}
