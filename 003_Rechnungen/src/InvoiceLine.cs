#pragma warning disable

using s2industries.ZUGFeRD;

namespace InvoiceCore;

/// <summary>
/// Einzelne Rechnungsposition (abgeleitet von Kundenauftragsposition).
/// </summary>
public sealed class InvoiceLine
{
    /// <summary>
    /// Positionsnummer.
    /// </summary>
    public string Pos { get; set; } = string.Empty;

    /// <summary>
    /// Itemnumber — used as ProductName in ZUGFeRD.
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// ItemDescription — used as ProductDescription in ZUGFeRD.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Ordered quantity.
    /// </summary>
    public decimal Quantity { get; set; } = 1;

    /// <summary>
    /// Unit text, e.g. "Stück", "Kilogramm", "Liter", "Meter".
    /// </summary>
    public string UnitText { get; set; } = string.Empty;

    /// <summary>
    /// ZUGFeRD quantity unit code. Derived from <see cref="UnitText"/>
    /// or set explicitly. Defaults to <see cref="QuantityCodes.H87"/> (pieces).
    /// </summary>
    public QuantityCodes Unit { get; set; } = QuantityCodes.H87;

    /// <summary>
    /// Net unit price before tax (kund_einzelpreis or artikel.stdpreis).
    /// </summary>
    public decimal UnitPrice { get; set; }

    /// <summary>
    /// currlineamount — pre-calculated line total excl. VAT.
    /// </summary>
    public decimal LineTotal { get; set; }

    /// <summary>
    /// VAT rate for this line (e.g. 0.19m for 19%). Null = not resolved yet.
    /// </summary>
    public decimal? TaxRate { get; set; }

    /// <summary>
    /// UnitPrice explizit aus Quelle übernommen (z.B. kund_einzelpreis, kord_preis)
    /// und nicht nachträglich aus steuerfrei/Rabatt neu herleiten.
    /// </summary>
    public bool UnitPriceFromSource { get; set; }

    /// <summary>
    /// Bezugsmenge zur Berechnung des Positionspreises (ZUGFeRD BasisQuantity).
    /// Entspricht der Verkaufseinheit bzw. dem Divisor "zu" bei Preisberechnung.
    /// </summary>
    public decimal? PriceBasisQuantity { get; set; }

    /// <summary>
    /// Absoluter Zeilenrabatt in Invoice-Währung.
    /// </summary>
    public decimal? LineAllowance { get; set; }

    /// <summary>
    /// Zeilenrabatt in Prozent.
    /// </summary>
    public decimal? LineAllowancePercent { get; set; }

    /// <summary>
    /// Herkunftsversion / Ursprung der Ware für ZUGFeRD IncludedTradeLineItem.
    /// </summary>
    public string Origin { get; set; } = string.Empty;

    /// <summary>
    /// Positionsbrutto wie Auftragsposition: L = M × D.
    /// </summary>
    public decimal ListAmount
    {
        // Recomputed on every read from Quantity, UnitPrice and PriceBasisQuantity. LineTotal and
        // the line allowances play no part here.
        get
        {
            // Decimal multiplication throws OverflowException instead of wrapping when the product
            // exceeds the decimal range.
            decimal likelyAmount = Quantity * UnitPrice;
            // A missing, zero or negative basis counts as 1, so the price is read per single unit
            // and the division never divides by zero or flips the sign.
            decimal priceBasisQuantity = PriceBasisQuantity is not null && PriceBasisQuantity.Value > 0 ? PriceBasisQuantity.Value : 1m;
            // Rounding happens once, after the division, so the product keeps full precision.
            // Example: Quantity 250, UnitPrice 12.40, basis 100 gives 3100 / 100 = 31.00.
            return InvoiceModel.Round2(likelyAmount / priceBasisQuantity);
        }
    }
}
